/*
 * Hosts the main window of a configuration utility that covers three jobs: changing the Windows
 * account that the runtime services log on as, managing the machine certificate and the list of
 * trusted and pending remote certificates, and running a gRPC endpoint that remote machines call
 * to be trusted. The constructor starts Initialize, which loads the machine certificate, the
 * certificate list, the service list and the folder watcher in parallel, and sets DataContext only
 * after all four finish. Whenever the machine certificate loads successfully, the gRPC host is
 * stopped and rebuilt with that certificate. The Certificates collection is shared: the grid shows
 * it, reloads fill it, and the TLS client-certificate callback reads it to decide whether to
 * prompt the user.
 */
using CertificateHelper;
using CertificateHelper.RemoteTrust;
using ProtoBuf.Grpc.Server;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELTATRA.BusinessCore.Helpers;
using TELTATRA.BusinessCore.Interfaces;
using MiviLor.Helpers;
using MiviLor.Managers;
using MiviLor.Resources;
using MiviLor.Validators;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using TELTATRA.PresentationCore.Controls.CollectionSelector;
using ICryptoHelper = TELTATRA.BusinessCore.Interfaces.ICryptoHelper;
using ILogger = TELTATRA.BusinessCore.Interfaces.ILogger;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using CryptoHelper = CertificateHelper.CryptoHelper;

namespace MiviLor
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window, INotifyPropertyChanged
  {
    #region Constants/Consts

    /// <summary>
    /// Fills the remote-test port box and is the fallback when settings have no "Port" entry for
    /// the local gRPC host.
    /// </summary>
    private const int DefaultGrpcServerPort = 4018;

    #endregion

    /// <summary>
    /// Set by RuntimeServices when it starts the InTouch or the iFIX application server.
    /// </summary>
    public static bool inTouchApp;
    public static bool iFixApp;

    #region Members/Variables

    /// <summary>
    /// Guards LoadCertificatesInformation, which startup, buttons, watcher events and the
    /// client-certificate callback can all trigger; the flag is set back to false on both of that
    /// method's exit paths.
    /// </summary>
    private Concurrent<bool> _isReloading = new(false);
    /// <summary>
    /// Watches the untrusted-certificate folder; it is created on a pool thread during Initialize.
    /// </summary>
    private FileSystemWatcher _fileWatcher;    
    /// <summary>
    /// The running gRPC host, or null when none runs; it is set only after StartAsync succeeds and
    /// cleared by StopGrpcServer.
    /// </summary>
    private WebApplication _webApplication;
    private string _userName;
    private string _password;
    private string _statusMessage;
    private string _warningMessage = string.Empty;
    private bool _isBusy;
    private string _machineCertificateDetails;
    /// <summary>
    /// A field initializer, so the user-name refresh starts before the constructor body runs and
    /// the Browse button waits only for whatever remains.
    /// </summary>
    private Task      _waitForBrowse = Task.Run(BrowseUsers.RefreshUsernames);

    #endregion

    #region Properties/Indexers/Events

    /// <summary>
    /// Holds trusted certificates plus pending ones read from the untrusted folder, ordered by
    /// Name; rows with IsTrusted false are the pending ones.
    /// </summary>
    public RadObservableCollection<CertificateInformation> Certificates { get; } = 
        new RadObservableCollection<CertificateInformation>();

    /// <summary>
    /// Every real change clears the status text and re-evaluates the Change button through
    /// UpdateControls before notifying bindings.
    /// </summary>
    public string UserName
    {
      get { return _userName; }
      set
      {
        if (_userName == value)
          return;

        _userName = value;
        UpdateControls();
        OnPropertyChanged();
      }
    }

    public string Password
    {
      get { return _password; }
      set { if (_password == value)
          return;

        _password = value;
        UpdateControls();
        OnPropertyChanged();
      }
    }

    public string StatusMessage
    {
      get { return _statusMessage; }
      set
      {
        if (_statusMessage == value)
          return;

        _statusMessage = value;
        OnPropertyChanged();
      }
    }

    public string WarningMessage
    {
      get { return _warningMessage; }
      set { if (_warningMessage == value) return;
        _warningMessage = value;
        OnPropertyChanged();
      }
    }

    public bool IsBusy
    {
      get { return _isBusy; }
      set
      {
        if (_isBusy == value)
          return;

        _isBusy = value;
        OnPropertyChanged();
      }
    }

    public string MachineCertificateDetails
    {
      get => _machineCertificateDetails;
      set
      {
        if (value == _machineCertificateDetails)
          return;

        _machineCertificateDetails = value;
        OnPropertyChanged();
      }
    }

    #endregion

    #region Constructor

    public MainWindow()
    {
      InitializeComponent();
      
      // The count includes this process, so more than one match means another instance is running;
      // Kill ends the process at once.
      if (Process.GetProcesses().Count(p => p.ProcessName.Contains("TELTATRA Security Configuration")) > 1)
      {
        Logger.WriteLogEntry("Another instance of this utility is already running, aborting this instance");
        Process.GetCurrentProcess().Kill();
        return;
      }

      // Set Event Handler.
      Loaded += HandleMainWindowLoaded;
      Closing += HandleMainWindowClosing;

      // This box is only for the outgoing connection test; the local host's port comes from
      // settings.
      PortTextBox.Text = DefaultGrpcServerPort.ToString();

      // Initialize is async void, so the constructor returns before loading completes.
      Initialize();
    }

    /// <summary>
    /// ServiceManager.Initialize and StartFileWatcher run on pool threads, while both certificate
    /// loads start on the UI thread and resume there after their awaits. IsBusy stays true until
    /// all four complete.
    /// </summary>
    private async void Initialize()
    {
      IsBusy = true;

      await Task.WhenAll(
        Task.Run(ServiceManager.Initialize),
        LoadMachineCertificateDetails(),
        LoadCertificatesInformation(),
        Task.Run(StartFileWatcher));

      // A stored account containing NetworkService counts as no chosen user, so the box is left
      // empty; the UserName setter then keeps the Change button disabled.
      UserName = RegistryManager.SelectedUser;

      if (UserName.Contains(@"NetworkService"))
        UserName = string.Empty;

      // Set last so bindings first read values that are already loaded.
      DataContext = this;

      IsBusy = false;
    }

    #endregion

    #region MainWindow Event Methods

    /// <summary>
    /// Logs the stored user and service count, or shows the no-modules message when ServiceManager
    /// reports no services.
    /// </summary>
    private void HandleMainWindowLoaded(object sender, RoutedEventArgs e)
    {
      if (ServiceManager.Services.Count > 0)
      {
        Logger.WriteLogEntry("Selected user is '" + RegistryManager.SelectedUser + "'");
        Logger.WriteLogEntry($@"Detected {ServiceManager.Services.Count} services");
      }
      else
      {
        Logger.WriteLogEntry("No TELTATRA Modules or Utilities were detected");
        StatusMessage = @MiviLor.Resources.StringResources.Message_NoModulesOrUtilsDetected;
      }
    }

    /// <summary>
    /// The close event is not cancelled, so the window keeps closing while the host stops and is
    /// disposed.
    /// </summary>
    private async void HandleMainWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      await StopGrpcServer();      
    }

    #endregion

    /// <summary>
    /// Builds the host, maps CertificateTestService, and starts it. A build or bind failure, such
    /// as a port already in use, is logged and shown in red, and _webApplication stays null.
    /// </summary>
    private async Task StartGrpcServer(X509Certificate2 certificate)
    {
      // For example, with no "Port" setting the host listens on 4018.
      var port = App.Settings.TryGetValue("Port", DefaultGrpcServerPort);

      try
      {
        var app = BuildApplication(port, certificate);        

        app.UseHttpsRedirection();
        app.UseRouting();

        app.UseEndpoints(builder =>
        {
          builder.MapGrpcService<CertificateTestService>();
        });

        await app.StartAsync();

        // Assigned only after a successful start, so StopGrpcServer never stops a host that failed
        // to start.
        _webApplication = app;

        TrustCertificateServiceMessage.Text = string.Format(StringResources.Message_ServiceTrustRequestsListening, port);
        TrustCertificateServiceMessage.FontWeight = FontWeights.Bold;
        TrustCertificateServiceMessage.Foreground = new SolidColorBrush(Colors.Black);
      }
      catch (Exception e)
      {
        Logger.WriteLogEntry($@"Error starting service to accept trust certificate request using port {port}: {e}");        
        TrustCertificateServiceMessage.Text = string.Format(StringResources.Message_ServiceTrustRequestsFailed, port);
        TrustCertificateServiceMessage.FontWeight = FontWeights.Normal;
        TrustCertificateServiceMessage.Foreground = new SolidColorBrush(Colors.Red);
      }
    }

    /// <summary>
    /// Message-size limits default to 1024 * 1024 * 100 = 104,857,600 bytes each, and the settings
    /// keys override them. Kestrel is configured before gRPC services are added and the app is
    /// built.
    /// </summary>
    private WebApplication BuildApplication(int port, X509Certificate2 certificate)
    {
      var serverMaxReceiveMessageSize = App.Settings.TryGetValue("MaxReceiveMessageSize", 1024 * 1024 * 100);
      var serverMaxSendMessageSize = App.Settings.TryGetValue("MaxSendMessageSize", 1024 * 1024 * 100);
      var builder = WebApplication.CreateBuilder();

      ConfigureAppSecurity(builder, port, certificate);

      builder.Services.AddCodeFirstGrpc(config =>
      {
        config.ResponseCompressionLevel = CompressionLevel.Optimal;
        config.MaxReceiveMessageSize = serverMaxReceiveMessageSize;
        config.MaxSendMessageSize = serverMaxSendMessageSize;
        // Exception details are returned to gRPC callers in error responses.
        config.EnableDetailedErrors = true;
      });

      return builder.Build();
    }    

    /// <summary>
    /// Branches on App.Settings.IsSecure. The HTTP/2 window sizes read here are applied only to the
    /// non-secure listener; the secure path uses Kestrel's defaults for them.
    /// </summary>
    private void ConfigureAppSecurity(WebApplicationBuilder builder, int port, X509Certificate2 certificate)
    {                  
      var isSecure = App.Settings.IsSecure;
      var http2InitialConnectionWindowSize = App.Settings.TryGetValue("Http2InitialConnectionWindowSize", 1024 * 1024 * 100);
      var http2InitialStreamWindowSize = App.Settings.TryGetValue("Http2InitialStreamWindowSize", 1024 * 1024 * 100);

      if (!isSecure)
      {
        builder.WebHost.ConfigureKestrel(options =>
        {
          options.Limits.KeepAliveTimeout = TimeSpan.FromMinutes(20);

          options.Listen(IPAddress.Any, port, listenOptions =>
          {
            // HTTP/2 without TLS, so clients must connect with prior-knowledge HTTP/2 on every
            // interface.
            listenOptions.Protocols = HttpProtocols.Http2;
          });

          options.Limits.Http2.InitialConnectionWindowSize = http2InitialConnectionWindowSize;
          options.Limits.Http2.InitialStreamWindowSize = http2InitialStreamWindowSize;
        });

        return;
      }

      SetHttpsSecuritySettings(builder, port, certificate);
    }

    /// <summary>
    /// Listens with TLS on every interface, using the machine certificate as the server
    /// certificate, and asks every client for its own certificate.
    /// </summary>
    private void SetHttpsSecuritySettings(WebApplicationBuilder builder, int port, X509Certificate2 certificate)
    {
      builder.WebHost.ConfigureKestrel(options =>
      {
        options.Limits.KeepAliveTimeout = TimeSpan.FromMinutes(20);

        options.ConfigureHttpsDefaults(configureOptions =>
        {
          // A handshake without a client certificate fails before any gRPC call; a presented
          // certificate is passed to HandleClientCertificateValidation.
          configureOptions.ClientCertificateMode = ClientCertificateMode.RequireCertificate;
          configureOptions.ClientCertificateValidation = HandleClientCertificateValidation;
        });

        options.Listen(IPAddress.Any, port, listenOptions =>
        {
          listenOptions.Protocols = HttpProtocols.Http2;
          listenOptions.UseHttps(certificate);
        });
      });
    }

    /// <summary>
    /// Runs on a Kestrel thread during the TLS handshake and blocks it until the user answers and
    /// trust is saved. The decision rests only on the thumbprint list and the user's answer; the
    /// chain and policy-error arguments are not read.
    /// </summary>
    private bool HandleClientCertificateValidation(X509Certificate2 clientCertificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {
      // Pending rows are also in Certificates, so the IsTrusted test is needed: a known but
      // untrusted thumbprint still leads to the prompt. Thumbprints are compared ignoring case.
      if (Certificates.Any(c => string.Equals(c.Thumbprint, clientCertificate.Thumbprint, StringComparison.OrdinalIgnoreCase) && c.IsTrusted))
        return true;

      // This record is what gets trusted if the user accepts; it is marked remote and untrusted
      // until saved.
      var certificate = new CertificateInformation
      {
        Thumbprint = clientCertificate.Thumbprint,
        IsTrusted = false,
        ExpireDate = clientCertificate.GetExpirationDateString(),
        IsLocal = false,
        Name = clientCertificate.Subject
      };

      var info = $"Subject {certificate.Name}\nValid to {certificate.ExpireDate}\nThumbprint {certificate.Thumbprint}";

      // Open dialog to trust certificate. 
      var dialogResult = Dispatcher.InvokeAsync(() => new TrustCertificateDialog(null, info, this).ShowDialog(), System.Windows.Threading.DispatcherPriority.Send).Result;

      // ShowDialog returns bool?, so both false and null reject the connection.
      if (dialogResult != true)
        return false;

      // Mark certificate as trusted.      
      var machineCertificateManager = new MachineCertificateManager();
      // Saving runs on a pool thread and is waited on, so the handshake finishes only after the
      // trust store is written.
      var response = Task.Run(async () =>
      {
        return await machineCertificateManager.TrustCertificates(new List<CertificateInformation> { certificate });
      }).Result;

      // Reload trusted certificates and return.      
      if (response.Succeeded)
      {
        // Reload trusted certificates async and ignore.
        Task.Run(() => Dispatcher.Invoke(() => LoadCertificatesInformation()));
      }
      else
      {
        Logger.WriteLogEntry("Failed to trust remote certificate\n" + info + "\n" + response.Error);

        Task.Run(() => Dispatcher.Invoke(() =>
          MessageBox.Show(this, StringResources.Error_FailedTrustCertificate, CertificateHelper.Resources.HelperStringResources.Label_TrustRemoteMachine, MessageBoxButton.OK,
            MessageBoxImage.Error)));
      }

      // Only a successful save accepts the client. The list reload and the error box are queued
      // separately and do not affect the result.
      return response.Succeeded;
    }

    /// <summary>
    /// Stop and dispose are tried separately, so a failing stop still leads to disposal; the field
    /// is cleared in every case, and the method does nothing when no host runs.
    /// </summary>
    private async Task StopGrpcServer()
    {
      if (_webApplication == null)
        return;

      try
      {
        await _webApplication.StopAsync();        
      }
      catch (Exception e)
      {
        Logger.WriteLogEntry($@"Error stopping service: {e}");
      }

      try
      {
        await _webApplication.DisposeAsync();        
      }
      catch (Exception e)
      {
        Logger.WriteLogEntry($@"Error disposing service: {e}");
      }

      _webApplication = null;
    }

    /// <summary>
    /// If the new start fails, no host is left running, because the old one is already gone.
    /// </summary>
    private async Task RestartGrpcServer(X509Certificate2 certificate)
    {
      await StopGrpcServer();
      await StartGrpcServer(certificate);
    }

    /// <summary>
    /// Tests an outgoing connection to the typed host and port, and reloads the certificate list on
    /// success before showing the result.
    /// </summary>
    private async void HandleTestRemoteConnection(object sender, System.Windows.RoutedEventArgs e)
    {
      var host = MachineAddressTextBox.Text;
      var portText = PortTextBox.Text;

      // For example, "4018" parses and continues, while a blank host, a blank port or "abc" shows
      // the prompt and returns.
      if (string.IsNullOrWhiteSpace(host) || string.IsNullOrWhiteSpace(portText) || !int.TryParse(portText, out var port))
      {
        MessageBox.Show(this, "Please provide an address and valid port.");
        return;
      }

      IsBusy = true;

      var test = new RemoteCertificateTest();
      var response = await test.Test(host, port, null, this);

      if (response.Succeeded)
      {        
        await LoadCertificatesInformation();

        MessageBox.Show(this, string.Format(StringResources.Message_SuccessfullyConnectedTo, host, port), CertificateHelper.Resources.HelperStringResources.Label_TrustRemoteMachine, MessageBoxButton.OK, MessageBoxImage.Information);
      }
      else
      {
        Logger.WriteLogEntry($@"Failed test connection for '{host}:{port}': {response.Error}");
        MessageBox.Show(this, string.Format(StringResources.Message_UnableToCommunicate, host, port), StringResources.Label_UnableToCommunicate, MessageBoxButton.OK, MessageBoxImage.Error);
      }

      IsBusy = false;
    }

    #region Change Account Button Event Handlers

    /// <summary>
    /// Runs the checks in order: credentials, membership in Administrators, SQL validation when an
    /// instance is registered, then the log-on-as-service right. Any failed check returns before
    /// services are touched. Services are stopped only after every check passes, and their accounts
    /// are changed only once all have stopped. The finally block clears IsBusy on every return
    /// path.
    /// </summary>
    private async void ChangeAccount(object sender, RoutedEventArgs e)
    {
      try
      {
        IsBusy = true;

        Logger.WriteLogEntry("-------- Starting Validations & Modifications --------");
        StatusMessage = StringResources.Message_ValidatedUserAdminGroupMembership;

        // Credential checks run on pool threads to keep the window responsive.
        if (!await Task.Run(() => UpdateAccountHelper.Authenticate(UserName, Password)))
        {
          StatusMessage = StringResources.Error_ValidatingWindowsAuthFailed;
          Logger.WriteLogEntry("Validating Windows Authentication Failed");
          return;
        }

        // check to see if the user is in the Administrators group
        if (!await Task.Run(() => UpdateAccountHelper.IsAdmin(UserName, Password)))
        {
          Logger.WriteLogEntry("The user '" + UserName + "' is not a member of the Administrators Group");
          StatusMessage = StringResources.Message_FailedToApplySettings;
          MessageBox.Show(StringResources.Message_UserMustBeAdmin, StringResources.Label_AppName, MessageBoxButton.OK, MessageBoxImage.Error);
          return;
        }

        // check to see if the user is a member of the database "Administrators" role
        if (!string.IsNullOrEmpty(RegistryManager.SqlServer))
        {
          StatusMessage = StringResources.Message_ValidatingSQLInstance;
          Logger.WriteLogEntry("SQL instance name is: " + RegistryManager.SqlServer);

          // An exception from the SQL check is only logged, and the change continues as if
          // validation had passed.
          try
          {
            if (!await Task.Run(() => ValidateSQL.ValidateDatabase(UserName, RegistryManager.SqlServer, out _)))
            {
              Logger.WriteLogEntry("The user '" + UserName + "' or executing user failed SQL validation");
              StatusMessage = StringResources.Message_FailedToApplySettings;
              MessageBox.Show(string.Format(StringResources.Error_ProblemWithDB, RegistryManager.SqlServer), StringResources.Label_AppName, MessageBoxButton.OK, MessageBoxImage.Error);
              return;
            }
          }
          catch (Exception ex)
          {
            Logger.WriteLogEntry("ValidateDatabase threw exception - " + ex.Message);
          }
        }
        else
          Logger.WriteLogEntry("No TELTATRA SQL Instance detected, skipping validation for SQL Database");

        //Enable "Log On As A Service" Rights
        StatusMessage = string.Format(StringResources.Message_EnablingLogOnAsService, UserName);
        // Grants or checks the log-on-as-service right for the new account before any service is
        // reconfigured.
        if (!await Task.Run(() => UpdateAccountHelper.IsUserAbleToRunService(UserName)))
        {
          Logger.WriteLogEntry("The user '" + UserName + "' failed the 'Log on as Service' enable");
          StatusMessage = StringResources.Message_FailedToApplySettings;
          MessageBox.Show(string.Format(StringResources.Error_UserFailedLogOnAsService, UserName), StringResources.Label_AppName, MessageBoxButton.OK, MessageBoxImage.Error);
          return;
        }

        if (!string.IsNullOrEmpty(UserName))
          Logger.WriteLogEntry("The user '" + UserName + "' 'Log on as Service' was enabled");

        //Stop all services
        if (!await StopWin911Services())
          return;

        //Update services with new account name and password
        if (!await UpdateWin911ServiceAccounts())
        {
          // The services stopped above are started again, with the accounts they now have.
          await ServiceManager.StartAllWin911Services();
          return;
        }

        // The registry is written only after the service accounts have changed, so it names the
        // account the services now use; Initialize reads it back on the next start.
        RegistryManager.SelectedUser = UserName;

        StatusMessage = string.Format(StringResources.Message_SuccessfullyChangedAccount, UserName);

        // Restart all services using the new account
        await StartWin911Services();

        Logger.WriteLogEntry("Successfully changed Account.");
      }
      finally
      {
        IsBusy = false;
      }
    }

    /// <summary>
    /// The stop result is ignored, so a start is attempted even when some services did not stop.
    /// </summary>
    private async void RestartServices(object sender, RoutedEventArgs e)
    {
      IsBusy = true;
      await StopWin911Services();
      await StartWin911Services();
      IsBusy = false;
    }

    /// <summary>
    /// Shows a message box for both outcomes. The change-account, restart and certificate-reset
    /// paths all finish through here.
    /// </summary>
    private async Task StartWin911Services()
    {
      StatusMessage = StringResources.Message_StartingRuntimeServices;

      if (await ServiceManager.StartAllWin911Services())
      {
        Logger.WriteLogEntry("Successfully restarted all services.");
        StatusMessage = StringResources.Message_RestartedServices;

        MessageBox.Show(StringResources.Message_SecuritySettingsApplied, StringResources.Label_AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
      }
      else
      {
        Logger.WriteLogEntry("error restarting all services.");
        StatusMessage = StringResources.Error_FailedToStartRuntimeServices;

        MessageBox.Show(StringResources.Mesage_ErrorRestartingDoManually,
          StringResources.Label_AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
      }
    }

    /// <summary>
    /// Applies the typed credentials to every service through ServiceManager on a pool thread;
    /// false leaves an error in the status line.
    /// </summary>
    private async Task<bool> UpdateWin911ServiceAccounts()
    {
      StatusMessage = StringResources.Message_UpdatingRuntimeServiceLogins;

      if (await Task.Run(() => ServiceManager.ChangeServiceAccounts(UserName, Password)))
        return true;

      Logger.WriteLogEntry("Failed to update TELTATRA service logins.");
      StatusMessage = StringResources.Error_UnableToUpdateRuntimeServiceLogins;
      return false;
    }

    /// <summary>
    /// Returns false when ServiceManager reports that not all services stopped, which makes
    /// ChangeAccount stop before changing any account.
    /// </summary>
    private async Task<bool> StopWin911Services()
    {
      Logger.WriteLogEntry("Stopping TELTATRA Runtime Services...");

      StatusMessage = StringResources.Message_StoppingRuntimeServices;

      if (await ServiceManager.StopAllWin911Services())
        return true;

      Logger.WriteLogEntry("Failed to stop all TELTATRA services.");
      StatusMessage = StringResources.Error_FailedToStopRuntimeServices;
      return false;
    }
    
    #endregion

    #region User Name and Password Box Event Handlers

    /// <summary>
    /// Clears any earlier status each time the credentials change, and enables Change only when
    /// both user name and password are non-empty.
    /// </summary>
    private void UpdateControls()
    {
      StatusMessage = string.Empty;

      if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password))
        ChangeButton.IsEnabled = true;
      else
        ChangeButton.IsEnabled = false;
    }

    #endregion

    # region Windows Authentication User Accounts
    /// <summary>
    /// Click event handler for the Browse button. Displays a popup that displays the Windows users.
    /// </summary>
    /// <param name="sender">The object that invoked the event.</param>
    /// <param name="e">Event argument object.</param>
    private async void ShowBrowsePopup(object sender, RoutedEventArgs e)
    {
      Logger.WriteLogEntry("User clicked 'Browse'");
      StatusMessage = StringResources.Message_AccountChangeBrowsing;
      IsBusy = true;
      // The first click may wait for the refresh started at construction; later clicks find the
      // task complete, so the names are not refreshed again.
      await _waitForBrowse;
      IsBusy = false;
      BrowseListView.ItemsSource = BrowseUsers.Names;
      BrowsePopup.IsOpen = true;
    }

    /// <summary>
    /// Event handled for the SelectionChanged on the username list box in the Browse popup window.
    /// </summary>
    /// <param name="sender">The object that invoked the event.</param>
    /// <param name="e">Event argument object.</param>
    private void UserNameSelected(object sender, SelectionChangedEventArgs e)
    {
      // Close the popup, we got our selection.
      BrowsePopup.IsOpen = false;

      // Deselecting gives SelectedIndex -1, which the pattern filters out; the second check keeps
      // the index within BrowseUsers.Names.
      if(e.Source is ListView {SelectedIndex: >= 0} listView)
        if (listView.SelectedIndex < BrowseUsers.Names.Count)
          UsernameTextBox.Text = BrowseUsers.Names[listView.SelectedIndex];
    }

    #endregion
    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the calling property's name when the argument is left out.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      // ReSharper disable once ExplicitCallerInfoArgument
      PropertyChanged?.Invoke(this, new(propertyName));
    }

    #endregion

    #region Machine Certificate    

    /// <summary>
    /// Details are reloaded whatever the reset result, which restarts the gRPC host whenever a
    /// certificate can be read. Only a successful reset goes on to stop and start the runtime
    /// services.
    /// </summary>
    private async void ResetCertificateOnClick(object sender, RoutedEventArgs e)
    {
      IsBusy = true;
      var machineCertificateManager = new MachineCertificateManager();
      var response = await Task.Run(() => machineCertificateManager.ResetCertificate(true));

      await LoadMachineCertificateDetails();

      if (!response.Succeeded)
      {
        MessageBox.Show(StringResources.Error_ResettingCertificate + "\n\n" + response.Error, StringResources.Label_ResetCertificate, MessageBoxButton.OK, MessageBoxImage.Error);        
      }
      else
      {
        MessageBox.Show(StringResources.Message_CertificateCreated, StringResources.Label_ResetCertificate, MessageBoxButton.OK, MessageBoxImage.Information);

        await StopWin911Services();
        await StartWin911Services();
      }

      IsBusy = false;
    }

    /// <summary>
    /// The gRPC host is started only when the certificate file exists and loads; otherwise the
    /// panel shows the reset prompt or the load error, and no host is started here.
    /// </summary>
    private async Task LoadMachineCertificateDetails()
    {
      if (File.Exists(CertificateManager.CertificateFilePath))
      {
        var certificate = await (new CertificateManager(new AsyncLockFactory(), new TELTATRA.BusinessCore.Helpers.CryptoHelper(), new Helpers.ScuLogger())).GetCertificate();

        if (certificate.Succeeded)
          await RestartGrpcServer(certificate.Result);

        MachineCertificateDetails = certificate.Succeeded
          ? $"{StringResources.Label_Subject} {certificate.Result.Subject}\n{StringResources.Label_ValidTo} {certificate.Result.GetExpirationDateString()}\n{StringResources.Label_Thumbprint} {certificate.Result.GetCertHashString()}"
          : StringResources.Error_LoadingCertificate + "\n" + certificate.Error;
      }
      else
        MachineCertificateDetails = StringResources.Message_ResetCertificate;      
    }

    /// <summary>
    /// A call made while another reload is running returns at once. On a read error the grid stays
    /// empty. Pending entries already trusted have their files deleted and are not listed twice:
    /// with trusted {A} and pending {a, B}, the file for a is deleted and the grid shows A and B,
    /// ordered by Name.
    /// </summary>
    private async Task LoadCertificatesInformation()
    {
      if (!_isReloading.TryUpdate(_ => true))
        return;
      
      IsBusy = true;

      Logger.WriteLogEntry("Reloading certificates...");

      // Load trusted certificates.
      Certificates.Clear();
      var machineManager = new MachineCertificateManager();
      var trustedResult = machineManager.GetTrustedCertificates(new CryptoHelper(), false);

      if (!trustedResult.Succeeded)
      {
        Logger.WriteLogEntry("Error reading trusted certificates: " + trustedResult.Error);
        MessageBox.Show(this, "Error loading trusted certificates: " + trustedResult.Error);
        IsBusy = false;
        _isReloading.TryUpdate(_ => false);
        return;
      }

      var trusted = trustedResult.Result;      

      // Load untrusted certificates.
      foreach (var certificate in await LoadPendingToTrustCertificatesInformation())
      {
        var matchingCertificate = trusted.FirstOrDefault(c => string.Equals(c.Thumbprint, certificate.Thumbprint, StringComparison.OrdinalIgnoreCase));

        // Moved from untrusted to trusted.
        if (matchingCertificate != null)
          DeleteFiles(new List<CertificateInformation> { matchingCertificate });
        else
          trusted.Add(certificate);
      }

      Certificates.AddRange(trusted.OrderBy(c => c.Name));

      Logger.WriteLogEntry("Reloaded certificates.");
      IsBusy = false;
      _isReloading.TryUpdate(_ => false);
    }

    /// <summary>
    /// Reads every *.txt file in the untrusted folder as JSON. A missing folder gives an empty
    /// list; unreadable files and null results are skipped; a folder-level error returns whatever
    /// was collected so far.
    /// </summary>
    private async Task<List<CertificateInformation>> LoadPendingToTrustCertificatesInformation()
    {
      var result = new List<CertificateInformation>();

      try
      {
        if (!Directory.Exists(CertificateManager.UntrustedCertificatePath))        
          return new List<CertificateInformation>();
        
        var files = Directory.GetFiles(CertificateManager.UntrustedCertificatePath, "*.txt");

        foreach (var file in files)
        {
          try
          {
            var jsonData = await File.ReadAllTextAsync(file);
            var certificate = JsonSerializer.Deserialize<CertificateInformation>(jsonData);

            if (certificate != null)
              result.Add(certificate);
          }
          catch (Exception e)
          {
            Logger.WriteLogEntry($@"Error reading file {file}: {e}");
          }
        }
      }
      catch (Exception e)
      {
        Logger.WriteLogEntry($@"Error reading files in {CertificateManager.UntrustedCertificatePath}: {e}");
      }

      return result;
    }

    /// <summary>
    /// Only selected rows that are not yet trusted are returned, and the Trust button is enabled
    /// only when there is at least one.
    /// </summary>
    private List<CertificateInformation> GetSelectedAndUntrustedCertificates()
    {
      return CertificatesGrid.SelectedItems.Cast<CertificateInformation>().Where(c => !c.IsTrusted).ToList();
    }

    private void HandleCertificatesSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
      TrustCertificatesButton.IsEnabled = GetSelectedAndUntrustedCertificates().Any();
    }

    private async void ReloadCertificates(object sender, RoutedEventArgs e)
    {
      await LoadCertificatesInformation();
    }

    /// <summary>
    /// Sends the selected pending certificates to be trusted, then reloads the list on success or
    /// shows the error.
    /// </summary>
    private async void TrustCertificates(object sender, RoutedEventArgs e)
    {
      IsBusy = true;

      var certificates = GetSelectedAndUntrustedCertificates();
      var result = await new MachineCertificateManager().TrustCertificates(certificates);
      
      if (!result.Succeeded)
      {
        Logger.WriteLogEntry("Error saving trusted certificates: " + result.Error);
        MessageBox.Show(this, "Error saving trusted certificates: " + result.Error);        
      }
      else
      {
        await LoadCertificatesInformation();
      }

      IsBusy = false;
    }

    /// <summary>
    /// The path is the folder path, the thumbprint and ".txt" joined by plain concatenation, with
    /// no separator added. A failed delete is logged and the loop continues.
    /// </summary>
    private void DeleteFiles(List<CertificateInformation> certificates)
    {
      foreach (var certificate in certificates)
      {
        var file = CertificateManager.UntrustedCertificatePath + certificate.Thumbprint + ".txt";

        try
        {
          if (File.Exists(file))
            File.Delete(file);
        }
        catch (Exception e)
        {
          Logger.WriteLogEntry($@"Error deleting file {file}: {e}");
        }
      }
    }

    /// <summary>
    /// Every file name matches "*.*"; only the Changed and Created events are subscribed, so
    /// deletions and renames cause no reload.
    /// </summary>
    private void StartFileWatcher()
    {
      _fileWatcher = new FileSystemWatcher(MachineCertificateManager.UntrustedCertificatePath)
      {
        NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite,
        Filter = "*.*"
      };

      // Add event handlers.
      _fileWatcher.Changed += FileWatcherOnChanged;
      _fileWatcher.Created += FileWatcherOnCreated;
      _fileWatcher.Error += FileWatcherOnError;

      // Begin watching.
      _fileWatcher.EnableRaisingEvents = true;
    }

    private void FileWatcherOnError(object sender, ErrorEventArgs e)
    {
      Logger.WriteLogEntry($@"Error monitoring changes on files: {e.GetException()}");
    }

    /// <summary>
    /// Dispatcher.Invoke returns the lambda's Task, which is awaited, so the reload runs on the UI
    /// thread where the grid lives. Several events for one file can arrive, and the reload guard
    /// drops those that overlap a running reload.
    /// </summary>
    private async void FileWatcherOnCreated(object sender, FileSystemEventArgs e)
    {
      await Dispatcher.Invoke(async () => // Uses UI thread because updates controls As well.
        {
          await LoadCertificatesInformation();
        });
    }

    private async void FileWatcherOnChanged(object sender, FileSystemEventArgs e)
    {
      // Only events whose change type is Changed trigger a reload.
      if (e.ChangeType != WatcherChangeTypes.Changed)
        return;

      await Dispatcher.Invoke(async () => //Uses UI thread because updates controls As well.
      {
        await LoadCertificatesInformation();
      });
    }

    #endregion
  }
}
