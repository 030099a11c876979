using System;
using System.Data.SqlClient;

namespace MiviLor.SqlHelper
{
    /// <summary>
    /// Checks on a SQL Server instance, as the user running the utility, what a login may do there.
    /// </summary>
    public class SqlValidator
    {
        private const string RolesQuery =
            "SELECT IS_SRVROLEMEMBER('sysadmin', @login), IS_SRVROLEMEMBER('dbcreator', @login), " +
            "IS_ROLEMEMBER('db_datareader', @login), IS_ROLEMEMBER('db_datawriter', @login)";

        /// <summary>
        /// True when the login is sysadmin or dbcreator, or both db_datareader and db_datawriter.
        /// connectTimeout is in seconds, 0 for the default.
        /// </summary>
        public bool ValidateDatabase(string userName, int userNameLength, string sqlInstance, int sqlInstanceLength,
            int connectTimeout, ref string errMsg)
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = sqlInstance.Substring(0, sqlInstanceLength),
                IntegratedSecurity = true
            };
            if (connectTimeout > 0) builder.ConnectTimeout = connectTimeout;

            try
            {
                using var connection = new SqlConnection(builder.ConnectionString);
                using var command = new SqlCommand(RolesQuery, connection);
                command.Parameters.AddWithValue("@login", userName.Substring(0, userNameLength));
                connection.Open();

                using var reader = command.ExecuteReader();
                if (!reader.Read()) return false;

                bool IsMember(int column) => !reader.IsDBNull(column) && reader.GetInt32(column) == 1;
                return IsMember(0) || IsMember(1) || (IsMember(2) && IsMember(3));
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
        }
    }
}
