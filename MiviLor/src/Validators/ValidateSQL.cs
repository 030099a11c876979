/*
 * Asks SqlHelper.SqlValidator whether a login passes its database check on a given SQL Server
 * instance. It logs both inputs and returns the result, with a message in errMsg for the caller to
 * show.
 */
using static CertificateHelper.Logger;

namespace MiviLor.Validators
{
    public static class ValidateSQL
    {
        /// <summary>
		/// check the sql databse users 
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="sqlInstance"></param>
		/// <returns></returns>
        public static bool ValidateDatabase(string userName, string sqlInstance, out string errMsg)
        {
            // Cleared first, so the string is empty unless the validator fills it through the ref
            // argument or the check fails.
            errMsg = string.Empty;

            SqlHelper.SqlValidator sqlValidator = new();
            bool ret;

            _ = WriteLogEntry("SQLServer User Name: '" + userName + "'");
            _ = WriteLogEntry("SQLServer Instance Name: '" + sqlInstance + "'");
            // Both strings are passed with their full lengths; 0 keeps the default connect timeout.
            if (sqlValidator.ValidateDatabase(userName, userName.Length, sqlInstance, sqlInstance.Length, 0, ref errMsg) == false)
            {
                _ = WriteLogEntry("Validating selected login failed ");
                // On failure, any text the validator wrote is replaced by this fixed permission
                // message, so the caller sees only this wording.
                errMsg = "The username specified does not appear to be configured as a 'sysadmin' or 'dbcreator' or 'db_datareader' and 'db_datawriter' in SQL. " +
                    "Please grant such permissions or select a different user account.";
                ret = false;
            }
            else
            {
                ret = true;
            }
            // On success, a message left by the validator is still logged and returned alongside
            // true.
            if (errMsg != string.Empty)
            {
                _ = WriteLogEntry(errMsg);
            }
            return ret;
        }

    }
}
