/*
 * Decides whether a user name belongs to the local Administrators group by trying up to five
 * lookups in turn and accepting the first that succeeds. ValidateAdmin drives the chain. It tries
 * the local machine store using authorization groups, then the computer's domain, then local
 * direct group membership, then the local store bound with the supplied password, and finally a
 * WinNT provider listing of the local administrators group. Every lookup catches its own
 * exceptions, logs them and returns false, so a failure only moves the chain on to the next
 * method.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Collections.Generic;
using System.Security.Principal;

using static CertificateHelper.Logger;
using System.DirectoryServices;

namespace MiviLor.Validators
{
    public static class ValidateUserAdmin
    {
        /// <summary>
		/// PrincipalContext Local Machine - Auto handles the Domain.Name so only use username.xxxx
		/// </summary>
		/// <param name="userName"></param>
		/// <returns></returns>
		public static bool ValidateUserAdmin1(string username, int nameLength)
        {
            // The truncation sits outside both try blocks, so a null name or a length past the end
            // throws to the caller rather than returning false.
            username = username.Substring(0, nameLength);
            try
            {
                // ContextType.Machine with a null name binds to the local computer's own account
                // store.
                using (PrincipalContext principalContext = new(ContextType.Machine, null))
                {
                    try
                    {
                        // An unknown name gives null, which returns false without a log line,
                        // unlike the failed group check below.
                        UserPrincipal userPrincipal = UserPrincipal.FindByIdentity((principalContext), username);
                        if (userPrincipal == null)
                        {
                            return false;
                        }
                        // BuiltinAdministratorsSid is S-1-5-32-544, the local Administrators
                        // group. Builtin SIDs need no domain SID, so null is passed.
                        var adminsGroupSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
                        // GetAuthorizationGroups includes groups reached through nesting, so
                        // membership by way of another group also passes here.
                        if (!userPrincipal.GetAuthorizationGroups().Any<Principal>(gp => gp.Sid == adminsGroupSid))
                        {
                            _ = WriteLogEntry("'User Name' entered failed Admin Level1 check");
                            return false;
                        }
                        _ = WriteLogEntry("'User Name' entered passed Admin Level1 check");
                        return true;
                    }
                    catch (Exception ex)
                    {
                        _ = WriteLogEntry("Level1 Administrators Group UserPrincipal EXCEPTION:  " + ex.Message);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                _ = WriteLogEntry("Level1 Administrators Group PrincipalContext EXCEPTION:  " + ex.Message);
                return false;
            }
        }
        /// <summary>
		/// PrincipalContext Domain 
		/// </summary>
		/// <param name="userName"></param>
		/// <returns></returns>
		public static bool ValidateUserAdmin2(string username, int nameLength)
        {
            username = username.Substring(0, nameLength);
            try
            {
                // ContextType.Domain with a null name targets the domain of the current context.
                // On a machine without a reachable domain the constructor throws, and the outer
                // catch returns false.
                using (PrincipalContext principalContext = new(ContextType.Domain, null))
                {
                    try
                    {
                        UserPrincipal userPrincipal = UserPrincipal.FindByIdentity((principalContext), username);
                        if (userPrincipal == null)
                        {
                            return false;
                        }
                        var adminsGroupSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
                        // Compares against the same builtin Administrators SID as Level1, but this
                        // time through the domain account's groups.
                        if (!userPrincipal.GetAuthorizationGroups().Any<Principal>(gp => gp.Sid == adminsGroupSid))
                        {
                            _ = WriteLogEntry("'User Name' entered failed Admin Level2 check");
                            return false;
                        }
                        _ = WriteLogEntry("'User Name' entered passed Admin Level2 check");
                        return true;
                    }
                    catch (Exception ex)
                    {
                        _ = WriteLogEntry("Level2 Administrators Group UserPrincipal EXCEPTION:  " + ex.Message);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                _ = WriteLogEntry("Level2 Administrators Group PrincipalContext EXCEPTION:  " + ex.Message);
                return false;
            }
        }
        /// <summary>
		/// PrincipalContext Local Machine
		/// </summary>
		/// <param name="userName"></param>
		/// <returns></returns>
		public static bool ValidateUserAdmin3(string username, int nameLength)
        {
            // As in the other levels, the truncation happens outside the try blocks and can throw
            // to the caller.
            username = username.Substring(0, nameLength);

            try
            {
                using (PrincipalContext principalContext = new(ContextType.Machine, null))
                {
                    try
                    {
                        UserPrincipal userPrincipal = UserPrincipal.FindByIdentity((principalContext), username);
                        // Finds the group by its SID string rather than by its localized name.
                        GroupPrincipal gp = GroupPrincipal.FindByIdentity((principalContext), "S-1-5-32-544");   // Local Administrators group
                        // If either lookup returns null, neither branch runs and control falls
                        // through to the final return false, with nothing logged.
                        if ((gp != null) && (userPrincipal != null))
                        {
                            // Unlike Levels 1, 2 and 4, this tests membership with IsMemberOf
                            // against the group object instead of scanning authorization groups.
                            if (!userPrincipal.IsMemberOf(gp))
                            {
                                _ = WriteLogEntry("'User Name' entered failed Admin Level3 check");
                                return false;
                            }
                            else
                            {
                                _ = WriteLogEntry("'User Name' entered passed Admin Level3 check");
                                return true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _ = WriteLogEntry("Level3 Administrators Group UserPrincipal EXCEPTION:  " + ex.Message);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                _ = WriteLogEntry("Level3 Administrators Group PrincipalContext EXCEPTION:  " + ex.Message);
                return false;
            }

            return false;
        }

        /// <summary>
        /// PrincipalContext Local Machine Credentials
        /// 
        /// this version requires a valid local password
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static bool ValidateUserAdmin4(string username, int nameLength, string password, int passwordLength)
        {
            username = username.Substring(0, nameLength);
            // The password is truncated the same way as the name. Both calls sit outside the try
            // blocks, so a null password throws to the caller.
            password = password.Substring(0, passwordLength);

            try
            {
                // Binds the context with the entered name and password, so this lookup runs under
                // those credentials instead of the current process identity.
                using (PrincipalContext principalContext = new(ContextType.Machine, null, null, username, password))
                {
                    try
                    {
                        UserPrincipal userPrincipal = UserPrincipal.FindByIdentity((principalContext), username);
                        if (userPrincipal == null)
                        {
                            return false;
                        }
                        var adminsGroupSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
                        if (!userPrincipal.GetAuthorizationGroups().Any<Principal>(gp => gp.Sid == adminsGroupSid))
                        {
                            _ = WriteLogEntry("'User Name' entered failed Admin Level4 check");
                            return false;
                        }
                        _ = WriteLogEntry("'User Name' entered passed Admin Level4 check");
                        return true;
                    }
                    catch (Exception ex)
                    {
                        _ = WriteLogEntry("Level4 Administrators Group UserPrincipal EXCEPTION:  " + ex.Message);
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                _ = WriteLogEntry("Level4 Administrators Group PrincipalContext EXCEPTION:  " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// DirectoryEntry
        /// </summary>
        /// <param name="username"></param>
        /// <param name="nameLength"></param>
        /// <returns></returns>
        public static bool ValidateUserAdmin5(string username, int nameLength)
        {
            try
            { 
                // Here the truncation is inside the try block, so a bad length is logged and
                // returns false instead of throwing.
                username = username.Substring(0, nameLength);
                // Keeps the text after the first backslash. With no backslash, IndexOf gives -1
                // and the whole name is kept: "corp\bob" gives "bob", and "bob" stays "bob".
                string uName = username.Substring(username.IndexOf('\\') + 1);
                // Opens the local machine through the WinNT provider, finds the child named
                // "administrators" of class "group", and invokes its ADSI Members method. That
                // returns an enumerable of member objects, which are wrapped one by one below.
                var groupMembers = new DirectoryEntry("WinNT://" + Environment.MachineName)
                    .Children
                    .Find("administrators", "group")
                    .Invoke("members", null);
                var admins = new List<string>();
                foreach (var member in (System.Collections.IEnumerable)groupMembers)
                {
                    var directoryEntry = new DirectoryEntry(member);
                    // Collects only each member's bare name, without its domain. A domain account
                    // "corp\bob" therefore matches any member named "bob".
                    admins.Add(directoryEntry.Name);
                }
                // List.Contains compares strings ordinally and case-sensitively, so "Bob" does not
                // match a member named "bob".
                if (admins.Contains(uName) == false)
                {
                    _ = WriteLogEntry("'User Name' entered failed Admin Level5 check");
                    return false;
                }
                _ = WriteLogEntry("'User Name' entered passed Admin Level5 check");
                return true;

            }catch (Exception ex)
            {
                _ = WriteLogEntry("Level5 Administrators Group DirectoryEntry EXCEPTION:  " + ex.Message);
                return false;
            }    
        }
        /// <summary>
        /// Each level runs only when every earlier one returned false; for example, a domain
        /// administrator unknown locally fails Level1 and can pass Level2. Full string lengths are
        /// passed, so the truncation inside each level keeps the whole text. A null userName throws
        /// on the first call. userPassword.Length is read only if the first three levels fail, so a
        /// null password throws only then.
        /// </summary>
        public static bool ValidateAdmin(string userName, string userPassword)
        {
            bool success = ValidateUserAdmin1(userName, userName.Length);
            if (!success)
            {
                success = ValidateUserAdmin2(userName, userName.Length);
                if (!success)
                {
                    success = ValidateUserAdmin3(userName, userName.Length);
                    if (!success)
                    {
                        success = ValidateUserAdmin4(userName, userName.Length, userPassword, userPassword.Length);
                        if (!success)
                        {
                            success = ValidateUserAdmin5(userName, userName.Length);
                            if (!success)
                            {
                                // Logged only when all five levels fail; each level has already
                                // logged its own reason.
                                _ = WriteLogEntry("User name entered failed local 'Administrators' group check");
                            }
                        }
                    }
                }
            }
            return success;
        }
    }

}
