using System;
using System.Linq;
using System.Threading;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Host;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Interfaces;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub;

/// <summary>
/// Starts the hub as a Windows service, or with "--console" in this console until Enter or Ctrl+C.
/// </summary>
public class Program : IProgram
{
    public const string ConsoleArgument = "--console";

    private readonly ManualResetEventSlim _stopRequested = new(false);

    public Program()
    {
        CreateServiceManagerDelegate = () => new WindowsServiceManager();
        CreateDebugServiceManagerDelegate = () => new ServiceManager(_stopRequested.Set);
    }

    public Func<IServiceManager> CreateServiceManagerDelegate { get; set; }
    public Func<IServiceManager> CreateDebugServiceManagerDelegate { get; set; }

    public static void Main(string[] args)
    {
        new Program().StartServiceManager(args);
    }

    public void StartServiceManager(string[] args)
    {
        if (!args.Contains(ConsoleArgument))
        {
            CreateServiceManagerDelegate().Start();
            return;
        }

        var serviceManager = CreateDebugServiceManagerDelegate();
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            _stopRequested.Set();
        };
        new Thread(() =>
        {
            // Without a console (end of input) only Ctrl+C or a failed start stops the hub.
            if (Console.ReadLine() != null) _stopRequested.Set();
        }) { IsBackground = true }.Start();

        serviceManager.Start();
        Console.WriteLine("Mobile Hub is running. Press Enter or Ctrl+C to stop.");
        _stopRequested.Wait();
        serviceManager.Stop();
    }
}
