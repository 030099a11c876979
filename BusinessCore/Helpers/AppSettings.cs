using System;
using System.Collections.Specialized;
using System.Configuration;

namespace TELTATRA.BusinessCore.Helpers
{
    /// <summary>
    /// Reads the appSettings of a configuration file: the program's own one when no file is given.
    /// </summary>
    public class AppSettings
    {
        private readonly NameValueCollection _settings;

        public AppSettings(string configurationFile, string sectionName)
        {
            if (string.IsNullOrEmpty(configurationFile))
            {
                _settings = ConfigurationManager.AppSettings;
                return;
            }

            var configuration = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = configurationFile }, ConfigurationUserLevel.None);
            var section = (AppSettingsSection)configuration.GetSection(sectionName ?? "appSettings");
            _settings = new NameValueCollection();
            foreach (var key in section.Settings.AllKeys) _settings[key] = section.Settings[key].Value;
        }

        public bool IsSecure => TryGetValue("IsSecure", false);

        /// <summary>
        /// The setting converted to T, or the default when it is missing or does not convert.
        /// </summary>
        public T TryGetValue<T>(string key, T defaultValue)
        {
            var value = _settings[key];
            if (value == null) return defaultValue;

            try
            {
                return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
