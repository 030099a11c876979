/*
 * Checks an account before services run under it. Authenticate splits a DOMAIN\USER name and asks
 * either the local machine or the named domain to validate the password, logging the outcome.
 * IsAdmin hands off to ValidateUserAdmin. IsUserAbleToRunService calls ServiceLogon.SetRight with
 * the log-on-as-service right and returns its result.
 */
using System;
using System.DirectoryServices.AccountManagement;
using MiviLor.ServiceHelper;
using MiviLor.Validators;

namespace MiviLor.Helpers
{
    /// <summary>
    /// The checks an account passes before the services run under it.
    /// </summary>
    public static class UpdateAccountHelper
    {
        /// <summary>
        /// The name must be DOMAIN\USER with supported characters, and Windows must accept the password.
        /// </summary>
        public static bool Authenticate(string userName, string password)
        {
            // Character validation runs before any split or lookup, and a name it rejects returns
            // false without writing to the log.
            if (!ValidateCharacters.Validate(userName, userName.Length)) return false;

            var separator = userName.IndexOf('\\');
            var domain = userName.Substring(0, separator);
            // A domain of "." or of the machine name means a local account, so on PC1 both ".\svc"
            // and "pc1\svc" validate against the machine.
            var isLocal = domain == "." || string.Equals(domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase);

            try
            {
                using var context = isLocal ? new PrincipalContext(ContextType.Machine) : new PrincipalContext(ContextType.Domain, domain);
                // Only the part after the first backslash is passed as the user name, so
                // "CORP\svc" sends "svc".
                var valid = context.ValidateCredentials(userName.Substring(separator + 1), password);
                Logger.WriteLogEntry($"Windows authentication of '{userName}' {(valid ? "succeeded" : "failed")}");
                return valid;
            }
            catch (Exception ex)
            {
                // Errors reaching the machine or the domain are logged and count as a failed
                // authentication.
                Logger.WriteLogEntry($"Windows authentication of '{userName}' caused an EXCEPTION: {ex.Message}");
                return false;
            }
        }

        public static bool IsAdmin(string userName, string password) => ValidateUserAdmin.ValidateAdmin(userName, password);

        public static bool IsUserAbleToRunService(string userName) =>
            new ServiceLogon().SetRight(userName, LocalSecurityAuthorityRights.LogonAsService);
    }
}
