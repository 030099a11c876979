using System.Collections.Generic;
using System.Threading.Tasks;
using MiviLor.ServiceHelper;

namespace MiviLor.Managers
{
    /// <summary>
    /// The product's installed Windows services: stopping and starting them all, and changing the
    /// account they run under.
    /// </summary>
    public static class ServiceManager
    {
        public static List<string> Services { get; private set; } = new List<string>();

        /// <summary>
        /// Finds the installed modules and the configuration files of the product.
        /// </summary>
        public static void Initialize()
        {
            Services = Initializer.WIN911ServicesInstalled();
            ConfigManager.Initialize();
        }

        public static Task<bool> StopAllWin911Services() => Task.Run(() => RuntimeServices.StopServices(Services));

        public static Task<bool> StartAllWin911Services() => Task.Run(() => RuntimeServices.StartServices(Services));

        /// <summary>
        /// Sets the services' log-on account, then the WCF security of the configuration files.
        /// </summary>
        public static async Task<bool> ChangeServiceAccounts(string userName, string password)
        {
            if (!RuntimeServices.ChangeAccount(userName, password, Services, Initializer.GetLocalSystem()))
                return false;

            return await ConfigManager.EditAppConfigsAsync(userName, Initializer.GetWCFSecure());
        }
    }
}
