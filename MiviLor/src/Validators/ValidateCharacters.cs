using System;

using static CertificateHelper.Logger;

using System.Windows;

namespace MiviLor.Validators
{
    public static class ValidateCharacters
    {
        // We really want to make sure we eliminate any wrong syntax if possible
        // This will prevent future error dialogs.
        public static bool Validate(string szUsername, int length)
        {
            // This runs before the try block. A null name, or a length that is negative or longer
            // than the string, throws to the caller instead of returning false.
            szUsername = szUsername.Substring(0, length);
            // The set includes the backslash and the space. It is applied only after the first
            // backslash has been removed.
            char[] invalidCharsinUser = { '\\', '/', '"', '[', ']', ':', '|', '<', '>',
                                       '+', '=', ';', ',', '?', '*', '@', '#', '$', '%', ' '
                                     };

            try
            {
                // Lowercasing makes the "localhost" test case-insensitive, so "LocalHost\bob" is
                // rejected. It also means the later log lines record the lowercased text.
                szUsername = szUsername.ToLower();
                if (szUsername.Contains("localhost"))
                {
                    _ = MessageBox.Show("User credentials cannot contain 'localhost' for system name syntax.",
                                     "TELTATRA Account Editor",
                                     MessageBoxButton.OK,
                                     MessageBoxImage.Error
                                     );
                    _ = WriteLogEntry("Attempted user credentials contained 'localhost' - invalid system name syntax");
                    return false;
                }
                if (szUsername.Contains("\\"))
                {
                    // For example, "\bob" and "corp\" stop here, while "corp\bob" goes on to the
                    // character check.
                    if (szUsername.StartsWith("\\") || szUsername.EndsWith("\\"))
                    {
                        _ = MessageBox.Show("The user credentials entered failed validation. Check your back-slash ('\\') syntax and try again.",
                                     "TELTATRA Account Editor",
                                     MessageBoxButton.OK,
                                     MessageBoxImage.Error
                                     );
                        _ = WriteLogEntry("The user credentials for '" + szUsername + "' contained a back-slash ('\\') with invalid syntax.");

                        return false;
                    }
                }
                else
                {
                    _ = MessageBox.Show("The user credentials must contain a back-slash ('\\') and valid syntax.",
                                     "TELTATRA Account Editor",
                                     MessageBoxButton.OK,
                                     MessageBoxImage.Error
                                     );
                    _ = WriteLogEntry("The user credentials for '" + szUsername + "' did not contain a back-slash ('\\')");

                    return false;
                }

                // Removes only the first backslash, so "corp\bob" becomes "corpbob" and the domain
                // part is checked too. In "a\b\c" the second backslash remains and fails the
                // blocked set.
                string userNameOnly = szUsername.Remove(szUsername.IndexOf('\\'), 1);
                if (userNameOnly.IndexOfAny(invalidCharsinUser) == -1)
                {
                    _ = WriteLogEntry("User entered valid character(s) for 'User name'");
                    return true;
                }
                _ = WriteLogEntry("User entered unsupported character(s) for 'User name'");
                // A space gets its own message. When a name holds both a space and another blocked
                // character, only the space message is shown.
                if (userNameOnly.Contains(" "))
                {
                    _ = MessageBox.Show("The User name entered contains an unsupported 'space' character. Check your syntax and try again.\n"
                        + "TELTATRA cannot support a 'space' in a user name.",
                                     "TELTATRA Account Editor",
                                     MessageBoxButton.OK,
                                     MessageBoxImage.Error
                                     );
                    _ = WriteLogEntry("The user name for '" + szUsername + "' contained at least one 'space' character");

                }
                else
                {
                    _ = MessageBox.Show("User name entered contains one or more unsupported characters. Check your syntax and try again. Unsupported characters include:\n\n" +
                        "    \\ / \" [ ] : | < > + = ; , ? * @ # $ % and space",
                                     "TELTATRA Account Editor",
                                     MessageBoxButton.OK,
                                     MessageBoxImage.Error
                                     );
                    _ = WriteLogEntry("The user name for '" + szUsername + "' contained unsupported character(s)");

                }

                // Reached after either message; both paths have already logged and shown an error.
                return false;
            }
            catch (Exception ex)
            {
                _ = WriteLogEntry("Validating characters caused an EXCEPTION:  " + ex.Message);
                return false;
            }

        }

    }
}
