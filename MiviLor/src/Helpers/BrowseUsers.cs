/*
 * Gathers user account names from the local machine, and also from the user's domain when that
 * differs from the machine name. Each name is formatted as prefix\account, and the sorted list is
 * stored in Names. A failure in either lookup is logged and adds no names, so Names can end up
 * partial or empty.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;

namespace MiviLor.Helpers
{
    /// <summary>
    /// The user accounts of this machine, and of its domain where it is joined to one.
    /// </summary>
    public static class BrowseUsers
    {
        public static List<string> Names { get; private set; } = new List<string>();

        public static void RefreshUsernames()
        {
            var names = ReadUsers(ContextType.Machine, Environment.MachineName);
            // A logon domain equal to the machine name, compared case-insensitively, means a local
            // logon, so the domain query is skipped.
            if (!string.Equals(Environment.UserDomainName, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                names.AddRange(ReadUsers(ContextType.Domain, Environment.UserDomainName));

            // Names is replaced as a whole new sorted list rather than changed in place.
            Names = names.OrderBy(n => n).ToList();
        }

        private static List<string> ReadUsers(ContextType contextType, string name)
        {
            try
            {
                // For the machine context the name argument is null, so PrincipalContext uses the
                // local machine.
                using var context = new PrincipalContext(contextType, contextType == ContextType.Domain ? name : null);
                using var searcher = new PrincipalSearcher(new UserPrincipal(context));
                // Each entry is prefixed with the name passed in, so machine PC1 and account bob
                // give PC1\bob.
                return searcher.FindAll().Select(user => $@"{name}\{user.SamAccountName}").ToList();
            }
            catch (Exception ex)
            {
                Logger.WriteLogEntry($"Error reading the user accounts of {name}: {ex.Message}");
                return new List<string>();
            }
        }
    }
}
