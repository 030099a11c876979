using Microsoft.Win32;
using MiviLor.Helpers;

namespace MiviLor.Managers
{
    /// <summary>
    /// The product's settings in the registry that the window shows and changes.
    /// </summary>
    public static class RegistryManager
    {
        public static string SelectedUser
        {
            get => Initializer.GetSelectedUser();
            set => Initializer.SetSelectedUser(value);
        }

        public static string SqlServer => Initializer.GetSqlInstance();

        /// <summary>
        /// The install folder of the Mobile Hub.
        /// </summary>
        public static string MobileHubPath => Registry.GetValue(StringConstants.FULL_KEY, "HUB", "")?.ToString();
    }
}
