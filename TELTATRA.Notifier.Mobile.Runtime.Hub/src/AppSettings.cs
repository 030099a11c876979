using System;
using System.Configuration;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub;

/// <summary>
/// The hub's settings, read from its configuration file each time, so that a start uses the port
/// that UpdatePort last wrote.
/// </summary>
public static class AppSettings
{
    public static int Port => ReadInt("Port", 59111);

    public static int HubConfigurationServerPort => ReadInt("HubConfigurationServerPort", 59112);

    public static bool TryReadIsSecure()
    {
        return bool.TryParse(OpenConfiguration().AppSettings.Settings["IsSecure"]?.Value, out var isSecure) && isSecure;
    }

    /// <summary>
    /// Writes the runtime port into the configuration file.
    /// </summary>
    public static void UpdatePort(int port)
    {
        var configuration = OpenConfiguration();
        configuration.AppSettings.Settings.Remove("Port");
        configuration.AppSettings.Settings.Add("Port", port.ToString());
        configuration.Save(ConfigurationSaveMode.Modified);
    }

    private static int ReadInt(string key, int defaultValue)
    {
        return int.TryParse(OpenConfiguration().AppSettings.Settings[key]?.Value, out var value) ? value : defaultValue;
    }

    private static Configuration OpenConfiguration()
    {
        return ConfigurationManager.OpenMappedExeConfiguration(
            new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile },
            ConfigurationUserLevel.None);
    }
}
