/*
 * Starts the WPF application and picks its run mode. The constructor builds the shared settings,
 * starts logging, writes a session banner, sets the culture of both string resource sets, and
 * applies the theme before any window exists. OnStartup hooks three unhandled-exception handlers
 * and then reads the command line. With "CreateCertificate" it resets the machine certificate
 * without a window and exits with its result code. Any other argument exits with E_BAD_PARAM, and
 * no argument shows the main window.
 */
using CertificateHelper;
using CertificateHelper.RemoteTrust;
using CertificateHelper.Resources;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using MiviLor.Managers;
using MiviLor.Resources;
using TELTATRA.BusinessCore.Helpers;
using TELTATRA.PresentationCore.Resources;
using Logger = CertificateHelper.Logger;

namespace MiviLor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set once in the constructor and handed to the logger and theme manager, so it must exist
        /// before either is initialized.
        /// </summary>
        public static AppSettings Settings { get; private set; }
        internal const int E_SUCCESS = 0;
        internal const int E_EXCEPTION = 1;
        internal const int E_BAD_PARAM = 2;
        private MainWindow _mainWindow;

        public App()
        {
            Settings = new AppSettings(null!, null!);
            TELTATRA.BusinessCore.Helpers.Logger.InitializeLogger(Settings);
            Logger.WriteLogEntry($"***************      TELTATRA Security Configuration {Assembly.GetExecutingAssembly().GetName().Version} session started      ***************");
            StringResources.Culture = new System.Globalization.CultureInfo(CultureManager.GetCultureFromProgramData());
            // Copies the culture just set above, so this line has to follow it.
            HelperStringResources.Culture = StringResources.Culture;
            Win911ThemeManager.Singleton.InitializeTheme(Settings, false, false);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            SetupExceptionHandling();
            // args[0] is the executable path, so Length > 1 means at least one user argument; only
            // args[1] is read.
            var args = Environment.GetCommandLineArgs();
            if (args.Length > 1)
            {
                if (args[1] == "CreateCertificate")
                {
                    var machineCertificateManager = new MachineCertificateManager();
                    // Waits on a thread-pool task so the reset's continuations do not need the UI
                    // dispatcher this call is blocking.
                    var result = Task.Run(() => machineCertificateManager.ResetCertificate(false)).GetAwaiter().GetResult();
                    // A result that did not succeed gives exit code 1; no window is ever created
                    // on this path.
                    Current.Shutdown(result.Succeeded ? E_SUCCESS : E_EXCEPTION);
                }
                else
                {
                    Current.Shutdown(E_BAD_PARAM);
                }
            }
            else
            {
                _mainWindow = new MainWindow();
                _mainWindow.Show();
            }
        }

        private void SetupExceptionHandling()
        {
            // Each subscription binds to the ShowErrorMessage overload that matches its event-args
            // type.
            AppDomain.CurrentDomain.UnhandledException += (s, e) => ShowErrorMessage(s, e);

            DispatcherUnhandledException += (s, e) => ShowErrorMessage(s, e);

            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (s, e) => ShowErrorMessage(s, e);
        }

        private void ShowErrorMessage(object s, UnobservedTaskExceptionEventArgs e)
        {
            Logger.WriteLogEntry(e.Exception.ToString());
            MessageBox.Show(e.Exception.ToString());
            // Exit codes 2 and 3 tell the two handlers apart; code 2 matches E_BAD_PARAM. This
            // event comes on the finalizer thread, so the shutdown goes to the UI thread.
            Current?.Dispatcher.InvokeAsync(() => Current.Shutdown(2));
        }

        private void ShowErrorMessage(object s, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.WriteLogEntry(e.Exception.ToString());
            MessageBox.Show(e.Exception.ToString());
            // Handled, so the exception ends the app here with code 3 instead of going on as
            // an unhandled one.
            e.Handled = true;
            Current?.Shutdown(3);
        }

        /// <summary>
        /// Only reports; unlike the other two handlers it neither marks anything handled nor calls
        /// Shutdown.
        /// </summary>
        private void ShowErrorMessage(object s, UnhandledExceptionEventArgs e)
        {
            Logger.WriteLogEntry(e.ExceptionObject.ToString());
            MessageBox.Show(e.ExceptionObject.ToString());
        }
    }
}
