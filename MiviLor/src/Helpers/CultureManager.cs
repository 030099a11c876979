/*
 * Keeps the chosen UI language in a one-line text file under the common application data folder.
 * GetCultureFromProgramData reads the first line and accepts it only when it matches a code in
 * Cultures, otherwise falling back to the first entry. SaveCultureToProgramData creates the folder
 * with an access rule and overwrites the file. Both methods log exceptions instead of throwing
 * them.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace MiviLor.Helpers
{
    public static class CultureManager
    {
        private static readonly string Win911ProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\TELTATRA Software";
        private static readonly string Win911LocalizationPath = Win911ProgramData + @"\Localization";

        private static readonly string Win911LanguageFile = "Language.txt";
        private static readonly string Win911LanguagePath = Win911LocalizationPath + @"\" + Win911LanguageFile;

        /// <summary>
        /// Order matters, because the first entry is the fallback culture. The CultureCode values
        /// are the exact strings the language file must hold.
        /// </summary>
        public static ObservableCollection<Culture> Cultures { get; set; } = new ObservableCollection<Culture>
        {
            new Culture() {LanguageName = "English", CultureCode = "en-US"},
            new Culture() {LanguageName = "العَرَبِيَّة", CultureCode = "ar"},
            new Culture() {LanguageName = "Deutsch", CultureCode = "de"},
            new Culture() {LanguageName = "Español", CultureCode = "es"},
            new Culture() {LanguageName = "Français", CultureCode = "fr"},
            new Culture() {LanguageName = "עִבְרִית", CultureCode = "he-IL"},
            new Culture() {LanguageName = "Italiano", CultureCode = "it-IT"},
            new Culture() {LanguageName = "Português", CultureCode = "pt"},
            new Culture() {LanguageName = "简体中文", CultureCode = "zh-Hans"}
        };

        public static string GetCultureFromProgramData()
        {
            Logger.WriteLogEntry("Getting culture code from ProgramData");
            var cultureCode = string.Empty;
            try
            {
                if (File.Exists(Win911LanguagePath))
                {
                    using var sr = File.OpenText(Win911LanguagePath);
                    // Only the first line is read. ReadLine gives null for an empty file, and the
                    // check below treats that like a missing code.
                    cultureCode = sr.ReadLine();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLogEntry(ex.Message);
            }
            // The comparison is ordinal and case-sensitive, so a file holding en-us instead of
            // en-US falls back to the default.
            if (string.IsNullOrWhiteSpace(cultureCode) || !Cultures.Any(c => c.CultureCode.Equals(cultureCode)))
            {
                Logger.WriteLogEntry(Win911LanguageFile + " does not exist, is empty, or has an unsupported culture code. Defaulting to 'en-US'");
                cultureCode = Cultures.FirstOrDefault().CultureCode;
            }
            return cultureCode;
        }

        public static void SaveCultureToProgramData(string cultureCode)
        {
            Logger.WriteLogEntry("Writing culture code to ProgramData");
            try
            {
                // Grants Builtin Users Modify on the folder and, by inheritance, on the files in it,
                // so that non-admin accounts can later rewrite the language file.
                var writeAllowUsers = new DirectorySecurity();
                var usersAllow = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                    FileSystemRights.Modify, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None, AccessControlType.Allow);

                writeAllowUsers.AddAccessRule(usersAllow);

                // File.CreateText then replaces any existing language file, so the file holds only
                // the last saved code, written without a line break.
                writeAllowUsers.CreateDirectory(Win911LocalizationPath);
                using var sw = File.CreateText(Win911LanguagePath);
                sw.Write(cultureCode);
            }
            catch (Exception ex)
            {
                Logger.WriteLogEntry(ex.Message);
            }
        }
    }

    public class Culture
    {
        public string LanguageName { get; set; }
        public string CultureCode { get; set; }
    }
}
