/*
 * Picks the UI culture code by reading the first line of a language file under the machine-wide
 * application data folder and matching it against a fixed list of supported cultures. The same
 * list supplies the fallback: a missing, unreadable, blank or unlisted value yields the code of
 * the list's first entry. Read errors are only logged, so the caller gets a code without handling
 * exceptions, as long as the list is not null and keeps at least one entry.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using static CertificateHelper.Logger;

namespace MiviLor.Managers
{
    public static class CultureManager
    {
        // Program Data location of TELTATRA Software
        private static readonly string Win911ProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\TELTATRA Software";

        // Program Data Localization folder for language preference
        private static readonly string Win911LocalizationPath = Win911ProgramData + "\\Localization";

        // Escape paths and file name
        private static readonly string Win911LanguageFile = "Language.txt";
        /// <summary>
        /// For example, "C:\ProgramData\TELTATRA Software\Localization\Language.txt" when the
        /// common application data folder is C:\ProgramData.
        /// </summary>
        private static readonly string Win911LanguagePath = Win911LocalizationPath + "\\" + Win911LanguageFile;

        /// <summary>
        /// The order matters, because GetCultureFromProgramData falls back to the first entry,
        /// which is currently "en-US". The setter is public, so replacing the collection also
        /// changes both the accepted codes and the fallback.
        /// </summary>
        public static ObservableCollection<Culture> Cultures { get; set; } = new ObservableCollection<Culture>()
        {
            new Culture() { LanguageName = "English", CultureCode = "en-US"},
            new Culture() { LanguageName = "العَرَبِيَّة", CultureCode = "ar"},
            new Culture() { LanguageName = "Deutsch", CultureCode = "de"},
            new Culture() { LanguageName = "Español", CultureCode = "es"},
            new Culture() { LanguageName = "Français", CultureCode = "fr"},
            new Culture() { LanguageName = "עִבְרִית", CultureCode = "he-IL"},
            new Culture() { LanguageName = "Italiano", CultureCode = "it-IT"},
            new Culture() { LanguageName = "Português", CultureCode = "pt"},
            new Culture() { LanguageName = "简体中文", CultureCode = "zh-Hans"}
        };

        public static string GetCultureFromProgramData()
        {
            WriteLogEntry("Getting culture code from ProgramData");

            // Starts empty so that a missing file or a failed read drops into the fallback check
            // below.
            string cultureCode = string.Empty;

            try
            {
                if (File.Exists(Win911LanguagePath))
                {
                    using (var sr = File.OpenText(Win911LanguagePath))
                    {
                        // Only the first line is read, and it is not trimmed. ReadLine gives null
                        // for an empty file, and a value such as "fr " will fail the exact match
                        // below.
                        cultureCode = sr.ReadLine();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An access or IO error is logged here and then ignored. cultureCode stays empty,
                // so the fallback below applies.
                WriteLogEntry(ex.Message);
            }

            // The match is ordinal and case-sensitive: "de" is accepted, while "DE" or "de-DE"
            // fall back.
            if (string.IsNullOrWhiteSpace(cultureCode) || !Cultures.Any(c => c.CultureCode.Equals(cultureCode)))
            {
                WriteLogEntry($"{Win911LanguageFile} does not exist, is empty, or has an unsupported culture code. Defaulting to 'en-US'");

                // Uses the first entry's code instead of a literal, so with the current list this
                // gives "en-US".
                cultureCode = Cultures.FirstOrDefault().CultureCode;
            }

            return cultureCode;
        }
    }

    /// <summary>
    /// Pairs a display name with a culture code; CultureManager matches the file's contents against
    /// CultureCode only.
    /// </summary>
    public class Culture
    {
        public string LanguageName { get; set; }
        public string CultureCode { get; set; }
    }
}
