/*
 * Hosts the hub manager as a Windows service. Each OnStart creates a new ServiceManager and passes
 * it ServiceBase.Stop, so a server that fails to start stops the whole service. OnStop and Dispose
 * stop the manager and release it.
 */
using System.ComponentModel;
using System.ServiceProcess;
using TELTATRA.BusinessCore.Helpers;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Interfaces;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub.Host;

public class WindowsServiceManager : ServiceBase, IServiceManager
{
    private ServiceManager _serviceManager;
    private IContainer components;

    public WindowsServiceManager()
    {
        InitializeComponent();
    }

    protected override void OnStart(string[] args)
    {
        _serviceManager = new ServiceManager(Stop);
        _serviceManager.Start();
    }

    protected override void OnStop()
    {
        _serviceManager?.Stop();
        _serviceManager = null;
    }

    public void Start()
    {
        // Hands this instance to the Service Control Manager through ServiceBase.Run.
        Run(this);
    }

    protected override void Dispose(bool disposing)
    {
        Logger.LogTrace();

        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
                components = null;
            }

            if (_serviceManager != null)
            {
                _serviceManager.Stop();
                _serviceManager = null;
            }
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ServiceName = "TELTATRA Mobile Hub";
    }
}
