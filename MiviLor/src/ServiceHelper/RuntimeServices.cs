/*
 * Stops, starts or changes the logon account of the Windows services behind a list of module
 * codes, such as the EE codes and MOBHUB that Initializer builds from registry value names. Each
 * of the three batch methods maps every code to a service name through the same switch, skips
 * codes it does not know, and counts down a per-batch tally as services are handled. After the
 * loop the tally decides the result: zero means success, while an unchanged tally or any remainder
 * shows an error dialog, writes a log line and returns false. StartServices also sets static flags
 * on MainWindow for the EEINTOUCH and EEIFIX codes. ChangeAccount hands Network Service requests
 * to SetNetworkService, which writes the service's registry entry directly.
 */
using System.Collections.Generic;
using System.Windows;
using System.Management;
using Microsoft.Win32;

namespace MiviLor.ServiceHelper
{
    public class RuntimeServices
    {
        #region Attempt to Start/Stop/Logon/Verify Services
        public static bool StopServices(List<string> moduleList)
    {
      // Result is only provisional: the checks after the loop can overwrite it with false.
      bool Result = false;
      // ServiceCount starts at the number of codes and drops by one for each service that ends up
      // stopped or is treated as not running; codes the switch does not know never lower it.
      int ServiceCount = moduleList.Count;
      foreach (var module in moduleList)
      {
        string TargetModuleName;
        // This code-to-service mapping is repeated entry for entry in StartServices and
        // ChangeAccount; a code with no case falls to the empty name and is skipped, yet still
        // counts against success.
        switch (module)
        {
          case "EEDIS": TargetModuleName = "TELTATRA Dispatcher Runtime";
            break;
          case "EENAV":
            TargetModuleName = "TELTATRA Navigation Runtime";
            break;
          case "EEREPORT":
            TargetModuleName = "TELTATRA Reporting Runtime";
            break;
          case "EEFTAE":
            TargetModuleName = "TELTATRA FTAE Runtime";
            break;
          case "EEOPCDA":
            TargetModuleName = "TELTATRA OPC DA Runtime";
            break;
          case "EEUA":
            TargetModuleName = "TELTATRA OPC UA Runtime";
            break;
          case "EECIM":
            TargetModuleName = "TELTATRA Cimplicity Runtime";
            break;
          case "EEWS":
            TargetModuleName = "TELTATRA AVEVA Edge Runtime";
            break;
          case "EESP":
            TargetModuleName = "TELTATRA System Platform Runtime";
            break;
          case "EEEMAIL":
            TargetModuleName = "TELTATRA Email Runtime";
            break;
          case "EEMOB":
            TargetModuleName = "TELTATRA Mobile Runtime";
            break;
          case "EESMS":
            TargetModuleName = "TELTATRA SMS Runtime";
            break;
          case "EEVOICE":
            TargetModuleName = "TELTATRA Voice Runtime";
            break;
          case "EEINTOUCH":
            TargetModuleName = "TELTATRA InTouch AppServer";
            break;
          case "EEIFIX":
            TargetModuleName = "TELTATRA iFIX AppServer";
            break;
          case "MOBHUB":
            TargetModuleName = "TELTATRA Mobile Hub";
            break;
          default:
            TargetModuleName = "";
            break;
        }
        // Only a mapped name reaches the service calls; an unmapped code is passed over without a
        // log line.
        if (string.IsNullOrEmpty(TargetModuleName) == false)
        {
          // The using declaration disposes the controller at the end of each loop pass.
          using var serviceController = new System.ServiceProcess.ServiceController(TargetModuleName);
          try
          {
            // Reading Status throws when no service has this name; the outer catch then logs it as
            // not running and counts it as handled, so an absent service does not block success
            // here, unlike in StartServices.
            if (serviceController.Status == System.ServiceProcess.ServiceControllerStatus.Running)
            {
              try
              {
                // Stop returns at once; the wait below makes the tally reflect a service that
                // actually reached Stopped.
                serviceController.Stop();
                System.TimeSpan Delay = new System.TimeSpan(0, 0, 90);
                // WaitForStatus throws a timeout after 90 seconds; the service is then not counted
                // as handled.
                serviceController.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, Delay);
                Logger.WriteLogEntry("Stopping runtime service '" + TargetModuleName + "'");
                ServiceCount -= 1;
              }
              catch (System.Exception)
              {
                // A failed stop or a timeout leaves the service in the tally, which leads to the
                // warning after the loop.
                Logger.WriteLogEntry("Runtime service '" + TargetModuleName + "' failed to stop!");
              }
            }
            else
            {
              // Any state other than Running, such as StopPending or Paused, is taken as already
              // stopped and counted.
              Logger.WriteLogEntry("Runtime service '" + TargetModuleName + "' was not running");
              ServiceCount -= 1;
            }
          }
          catch (System.Exception)
          {
            Logger.WriteLogEntry("Runtime service '" + TargetModuleName + "' was not running");
            ServiceCount -= 1;
          }
        }
      }

      // Example: codes EEDIS and EEXYZ with EEDIS stopped take the tally from 2 to 1, which is
      // neither 0 nor 2, so the warning branch returns false. An empty list gives 0 == 0, so true
      // is set here and then overwritten by the next branch.
      if (ServiceCount == 0)
      {
        Result = true;
      }
      // The tally equals the list size only when no code was handled at all, and that includes an
      // empty list.
      if (moduleList.Count == ServiceCount)
      {
        MessageBox.Show("The account change did not complete as expected. No TELTATRA Windows services could be found. Contact TELTATRA Support for assistance.", "TELTATRA Account Editor", MessageBoxButton.OK, MessageBoxImage.Error);
        Logger.WriteLogEntry("Account change failed - no runtime services were found.");
        Result = false;
      }
      // Show warning if not all services stopped
      else if (ServiceCount > 0)
      {
        MessageBox.Show("The account change did not complete as expected. One or more runtime services did not stop! Contact TELTATRA Support for assistance.", "TELTATRA Account Editor", MessageBoxButton.OK, MessageBoxImage.Error);
        Logger.WriteLogEntry("Account change failed - one or more runtime services did not stop.");
        Result = false;
      }
      return Result;
    }
    public static bool StartServices(List<string> moduleList)
    {
      bool Result = false;
      // The tally drops only for services found Running, either before or after a start; absent
      // services and unknown codes keep it above zero, so either one makes the batch fail.
      int ServiceCount = moduleList.Count;
      foreach (var module in moduleList)
      {
        string TargetModuleName;
        switch (module)
        {
          case "EEDIS": TargetModuleName = "TELTATRA Dispatcher Runtime";
            break;
          case "EENAV":
            TargetModuleName = "TELTATRA Navigation Runtime";
            break;
          case "EEREPORT":
            TargetModuleName = "TELTATRA Reporting Runtime";
            break;
          case "EEFTAE":
            TargetModuleName = "TELTATRA FTAE Runtime";
            break;
          case "EEOPCDA":
            TargetModuleName = "TELTATRA OPC DA Runtime";
            break;
          case "EEUA":
            TargetModuleName = "TELTATRA OPC UA Runtime";
            break;
          case "EECIM":
            TargetModuleName = "TELTATRA Cimplicity Runtime";
            break;
          case "EEWS":
            TargetModuleName = "TELTATRA AVEVA Edge Runtime";
            break;
          case "EESP":
            TargetModuleName = "TELTATRA System Platform Runtime";
            break;
          case "EEEMAIL":
            TargetModuleName = "TELTATRA Email Runtime";
            break;
          case "EEMOB":
            TargetModuleName = "TELTATRA Mobile Runtime";
            break;
          case "EESMS":
            TargetModuleName = "TELTATRA SMS Runtime";
            break;
          case "EEVOICE":
            TargetModuleName = "TELTATRA Voice Runtime";
            break;
          case "EEINTOUCH":
            TargetModuleName = "TELTATRA InTouch AppServer";
            // The MainWindow flag is set as soon as the code is seen, before and regardless of
            // whether its service starts; the other batches leave the flags alone.
            MainWindow.inTouchApp = true;
            break;
          case "EEIFIX":
            TargetModuleName = "TELTATRA iFIX AppServer";
            MainWindow.iFixApp = true;
            break;
          case "MOBHUB":
            TargetModuleName = "TELTATRA Mobile Hub";
            break;
          default:
            TargetModuleName = "";
            break;
        }
        if (string.IsNullOrEmpty(TargetModuleName) == false)
        {
          using var serviceController = new System.ServiceProcess.ServiceController(TargetModuleName);
          // Reading Status throws when the service does not exist; the outer catch logs it as not
          // started and the batch goes on with the next module.
          try
          {
            // A service that is already Running is counted here, then fails the Stopped test below
            // and gets the "already running" log line.
            if (serviceController.Status == System.ServiceProcess.ServiceControllerStatus.Running)
            {
              ServiceCount -= 1;
            }
            // Status is read again; a service in any other state, such as StartPending or Paused,
            // is neither started nor counted and also gets the "already running" log line.
            if (serviceController.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
            {
              try
              {
                serviceController.Start();
                System.TimeSpan Delay = new System.TimeSpan(0,0,90);
                // WaitForStatus throws if Running is not reached within 90 seconds, which sends
                // control to the catch below.
                serviceController.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, Delay);
                Logger.WriteLogEntry("Starting runtime service '" + TargetModuleName + "'");
                // Only a service that reached Running counts toward success.
                ServiceCount -= 1;
              }
              catch (System.Exception)
              {
                // A failed start or a timeout leaves the service in the tally, so the batch
                // returns false.
                Logger.WriteLogEntry("Runtime service '"+TargetModuleName+"' failed to start!");
            }
            }
            else
            {
              Logger.WriteLogEntry("Runtime service '" + TargetModuleName + "' appears to already be running");
            }
          }
          catch (System.Exception)
          {
            Logger.WriteLogEntry("Runtime service '"+TargetModuleName+"' failed to start!");
          }
        }
      }

      // Same result rules as StopServices: nothing left means success, an unchanged tally shows
      // the "no services" dialog, and any other remainder shows the "did not start" dialog.
      if (ServiceCount == 0)
      {
        Result = true;
      }
      if(moduleList.Count == ServiceCount)
      {
        MessageBox.Show("The account change did not complete as expected. No TELTATRA Windows services could be found. Contact TELTATRA Support for assistance.", "TELTATRA Account Editor", MessageBoxButton.OK, MessageBoxImage.Error);
        Logger.WriteLogEntry("Account change failed - no runtime services were found.");
        Result = false;
      }
      // Show warning if not all services started
      else if (ServiceCount > 0)
      {
        MessageBox.Show("The account change did not complete as expected. One or more runtime services did not start! Contact TELTATRA Support for assistance.", "TELTATRA Account Editor", MessageBoxButton.OK, MessageBoxImage.Error);
        Logger.WriteLogEntry("Account change failed - one or more runtime services did not start.");
        Result = false;
      }
      return Result;
    }

    public static bool ChangeAccount(string userName, string userPassword, List<string> moduleList, bool localSystem)
    {
      bool Result = false;
      // Each code counts down when its service's account is changed; codes without a mapping, or
      // whose change fails, stay in the tally.
      int ServiceCount = moduleList.Count;
      foreach (var module in moduleList)
      {
        string TargetModuleName;
        switch (module)
        {
          case "EEDIS": TargetModuleName = "TELTATRA Dispatcher Runtime";
            break;
          case "EENAV":
            TargetModuleName = "TELTATRA Navigation Runtime";
            break;
          case "EEREPORT":
            TargetModuleName = "TELTATRA Reporting Runtime";
            break;
          case "EEFTAE":
            TargetModuleName = "TELTATRA FTAE Runtime";
            break;
          case "EEOPCDA":
            TargetModuleName = "TELTATRA OPC DA Runtime";
            break;
          case "EEUA":
            TargetModuleName = "TELTATRA OPC UA Runtime";
            break;
          case "EECIM":
            TargetModuleName = "TELTATRA Cimplicity Runtime";
            break;
          case "EEWS":
            TargetModuleName = "TELTATRA AVEVA Edge Runtime";
            break;
          case "EESP":
            TargetModuleName = "TELTATRA System Platform Runtime";
            break;
          case "EEEMAIL":
            TargetModuleName = "TELTATRA Email Runtime";
            break;
          case "EEMOB":
            TargetModuleName = "TELTATRA Mobile Runtime";
            break;
          case "EESMS":
            TargetModuleName = "TELTATRA SMS Runtime";
            break;
          case "EEVOICE":
            TargetModuleName = "TELTATRA Voice Runtime";
            break;
          case "EEINTOUCH":
            TargetModuleName = "TELTATRA InTouch AppServer";
            break;
          case "EEIFIX":
            TargetModuleName = "TELTATRA iFIX AppServer";
            break;
          case "MOBHUB":
            TargetModuleName = "TELTATRA Mobile Hub";
            break;
          default:
            TargetModuleName = "";
            break;
        }
        if (string.IsNullOrEmpty(TargetModuleName) == false)
        {
          // The Network Service path needs both a matching account name and localSystem set to
          // true, and userPassword is not used on it; Contains is case-sensitive, so a lower-case
          // "nt authority\network service" goes to the WMI path instead.
          if ((userName.Contains("NT AUTHORITY\\NETWORK SERVICE") || userName.Contains("\\NetworkService")) && localSystem)
          {
            // Special case for network service
            if (SetNetworkService(TargetModuleName) == false)
            {
              // SetNetworkService returns false only for an empty name or a failed registry write.
              Logger.WriteLogEntry("Failed to change 'Identity' for runtime service '" + TargetModuleName + "' to 'Network Service'");
            }
            else
            {
              Logger.WriteLogEntry("Changing 'Identity' for runtime service '" + TargetModuleName + "' to 'Network Service'");
              ServiceCount -= 1;
            }
          }
          else
          {
            // Standard
            using (ManagementObject service = new ManagementObject(new ManagementPath("Win32_Service.Name='" + TargetModuleName + "'")))
            {
              // Win32_Service.Change takes these eleven arguments in this order, and a null leaves
              // that setting unchanged, so only the logon account and its password are changed.
              object[] changeArguments = new object[] { /*displayName*/ null, /*pathName*/ null, /*serviceType*/ null, /*errorControl*/ null, /*startMode*/ null, /*desktopInteract*/ null
                                             , /*startName*/userName, /*startPassword*/userPassword, /*loadOrderGroup*/null, /*loadOrderGroupDependencies*/ null, /*serviceDependencies*/ null };
              try
              {
                // InvokeMethod returns the WMI status code rather than throwing for many failures,
                // so only a return value of 0 counts the change as done.
                if (System.Convert.ToUInt32(service.InvokeMethod("Change", changeArguments)) == 0)
                {
                  Logger.WriteLogEntry("Changing 'Identity' for runtime service '" + TargetModuleName + "'");
                  ServiceCount -= 1;
                }
                else
                {
                  Logger.WriteLogEntry("Failed to change 'Identity' for runtime service '" + TargetModuleName + "'");
                }
              }
              catch (System.Exception)
              {
                // A service that WMI cannot find surfaces as an exception from InvokeMethod and is
                // logged the same way as a nonzero status.
                Logger.WriteLogEntry("Failed to change 'Identity' for runtime service '" + TargetModuleName + "'");
              }
            }
          }
        }
      }

      // A new logon account takes effect the next time a service starts, so a running service
      // keeps its old identity until it is restarted.
      if (ServiceCount == 0)
      {
        Result = true;
      }
      // As in the other batches, an empty list ends here with the error dialog and false.
      if (moduleList.Count == ServiceCount)
      {
        MessageBox.Show("The account change did not complete as expected. No TELTATRA runtime service could be configured with the target account! Contact TELTATRA Support for assistance.", "TELTATRA Account Editor", MessageBoxButton.OK, MessageBoxImage.Error);
        Logger.WriteLogEntry("Account change failed - no runtime services were found.");
        Result = false;
      }
      // Show warning if not all services were configured
      else if (ServiceCount > 0)
      {
        MessageBox.Show("The account change did not complete as expected. One or more runtime services could not be configured with the target account! Contact TELTATRA Support for assistance.", "TELTATRA Account Editor", MessageBoxButton.OK, MessageBoxImage.Error);
        Logger.WriteLogEntry("Account change failed - one or more runtime services did not start.");
        Result = false;
      }
      return Result;
    }

    #region SetUser (special)
    /// <summary>
    /// Sets the service's ObjectName directly in the registry to the Network Service account
    /// </summary>
    public static bool SetNetworkService(string targetService)
    {
      string servicePath = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\";
      string serviceKeyName = "ObjectName";
      // A null or empty name returns false before any registry access.
      if (string.IsNullOrEmpty(targetService))
      {
        return false;
      }
      // The service's key under CurrentControlSet\Services has the service's name, so the name is
      // appended to the base path.
      servicePath += targetService;
      try
      {
        // The ObjectName value is written straight into the service's key, without going through
        // the service control manager; Registry.SetValue creates the key when it is absent, so
        // true only means the value was written.
        Registry.SetValue(servicePath, serviceKeyName, @"NT AUTHORITY\NetworkService", RegistryValueKind.String);
      }
      catch(System.Exception)
      {
        return false;
      }
      return true;
    }
    #endregion
    #endregion
  }
}
