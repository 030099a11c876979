/*
 * Reads and writes settings stored as string values under one HKLM CLSID key in the 32-bit
 * registry view, and checks the disk for optional utility folders, so pages can learn what is
 * installed and how it is set up. The getters turn a missing key, a missing value or a read error
 * into an empty string or a fixed default instead of throwing. The setters first open the key
 * read-only to confirm it exists, then write through the static Registry.SetValue. The module
 * lists come from the key's value names filtered to an EE prefix, and those codes are the ones
 * RuntimeServices maps to Windows service names.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiviLor.Helpers;

namespace MiviLor
{
  public static class Initializer
  {
    /// <summary>
    /// The same key in two spellings: this full form, with its hive prefix, is what the static
    /// Registry.GetValue and SetValue calls need.
    /// </summary>
    private const string RegistryPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Classes\CLSID\{28348216-4658-427C-AD63-EBADD20F1ED2}";
    /// <summary>
    /// Form relative to HKLM for Registry.LocalMachine.OpenSubKey, used to test that the key exists
    /// and to list its value names.
    /// </summary>
    private const string RegistryProgIdPath = @"SOFTWARE\Wow6432Node\Classes\CLSID\{28348216-4658-427C-AD63-EBADD20F1ED2}";

    #region Page Initialization
    public static bool HasMobileHub()
    {
      // GetValue returns null when the key itself is missing, and a missing value yields the
      // empty default; both read as no hub.
      if (!string.IsNullOrEmpty(Registry.GetValue(RegistryPath, "HUB", "")?.ToString()))
      {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Each utility probe only tests that a subfolder of StringConstants.Win911Directory exists; no
    /// registry entry is read and the folder's contents are not checked.
    /// </summary>
    public static bool HasOperatorWorkspace()
    {
      return Directory.Exists(StringConstants.Win911Directory + @"\Operator Workspace");
    }
    public static bool HasAnnouncer()
    {
      return Directory.Exists(StringConstants.Win911Directory + @"\Announcer");
    }
    public static bool HasRemoteWorkspace()
    {
      return Directory.Exists(StringConstants.Win911Directory + @"\TELTATRA Workspace");
    }
    public static string GetSelectedUser()
    {
      try
      {
        // When the key is absent, GetValue returns null and ToString throws; the catch turns that
        // into "", as happens for a missing value, so callers only ever see a user name or "".
        string UserName = Registry.GetValue(RegistryPath, "SelectedUser", "").ToString();
        if (!string.IsNullOrEmpty(UserName))
        {
          return UserName;
        }
        return "";
      }
      catch (System.Exception)
      {
        return "";
      }
    }
    public static bool SetSelectedUser(string UserName)
    {
      using RegistryKey Key = Registry.LocalMachine.OpenSubKey(RegistryProgIdPath);
      // The key is opened only to confirm it exists, because Registry.SetValue would otherwise
      // create it; any failure to write returns false instead of throwing.
      if (Key != null)
      {
        try
        {
          Registry.SetValue(RegistryPath, "SelectedUser", UserName, RegistryValueKind.String);
          return true;
        }
        catch(System.Exception)
        {
          return false;
        }

      }
      return false;
    }
    public static bool GetLocalSystem()
    {
      using RegistryKey Key = Registry.LocalMachine.OpenSubKey(RegistryProgIdPath);
      // With no key, and on any read error below, this reports true, which is the opposite default
      // from GetWCFSecure.
      if(Key != null)
      {
        try
        {
          // Only the exact, case-sensitive string "TRUE" matches: "true", or a missing value read
          // as "", gives false.
          return Registry.GetValue(RegistryPath, "LocalSystem", "").ToString() == "TRUE";
        }
        catch (System.Exception)
        {
          return true;
        }
      }
      return true;
    }
    public static bool SetLocalSystem(string Value)
    {
      using RegistryKey Key = Registry.LocalMachine.OpenSubKey(RegistryProgIdPath);
      if (Key != null)
      {
        try
        {
          // Value is stored verbatim, so it must be "TRUE" to read back as true from
          // GetLocalSystem.
          Registry.SetValue(RegistryPath, "LocalSystem", Value, RegistryValueKind.String);
          return true;
        }
        catch (System.Exception)
        {
          return false;
        }
      }
      return false;
    }
    public static bool GetWCFSecure()
    {
      using RegistryKey Key = Registry.LocalMachine.OpenSubKey(RegistryProgIdPath);
      if (Key != null)
      {
        try
        {
          // Same exact "TRUE" test as GetLocalSystem, but here a missing key or a read error gives
          // false.
          return Registry.GetValue(RegistryPath, "WCFSecure", "").ToString() == "TRUE";
        }
        catch (System.Exception)
        {
          return false;
        }
      }
      return false;
    }
    public static bool SetWCFSecure(string Value)
    {
      using RegistryKey Key = Registry.LocalMachine.OpenSubKey(RegistryProgIdPath);
      if (Key != null)
      {
        try
        {
          Registry.SetValue(RegistryPath, "WCFSecure", Value, RegistryValueKind.String);
          return true;
        }
        catch (System.Exception)
        {
          return false;
        }
      }
      return false;
    }
    public static string GetSqlInstance()
    {
      try
      {
        // Same null-to-empty handling as GetSelectedUser: a missing key throws on ToString and
        // ends in the catch.
        string SqlServer = Registry.GetValue(RegistryPath, "SQLServer", "").ToString();
        if (!string.IsNullOrEmpty(SqlServer))
        {
          return SqlServer;
        }
        return "";
      }
      catch (System.Exception)
      {
        return "";
      }
    }
    public static List<string> WIN911ServicesInstalled()
    {
      List<string> ModuleList = new List<string>();
      // The null-conditional leaves the list null when the key is missing; that case and a key
      // with no values both return the empty list before the hub check.
      List<string> ModuleListValue = Registry.LocalMachine.OpenSubKey(RegistryProgIdPath)?.GetValueNames().ToList();
      if(ModuleListValue == null || ModuleListValue.Count == 0)
      {
        return ModuleList;
      }
      else
      {
        ModuleList = ModuleListValue;
      }
      // Example: value names HUB, SelectedUser, EEDIS, EECOM and EESMS filter down to EEDIS and
      // EESMS; StartsWith is case-sensitive, so a name such as eeDIS is dropped.
      ModuleList.RemoveAll(o => o.StartsWith("EE") == false);
      // EECOM is taken out, and RuntimeServices has no service name for it; Remove drops only its
      // first occurrence.
      ModuleList.Remove("EECOM");
      if (HasMobileHub())
      {
        // MOBHUB is not a registry value name; it is added when the HUB value is non-empty, and
        // RuntimeServices maps it to a service like the EE codes.
        ModuleList.Add("MOBHUB");
      }
      return ModuleList;
    }
    public static List<string> WIN911UtilitiesInstalled()
    {
      List<string> ModuleList = new List<string>();
      // Codes are added in a fixed order: announcer, operator workspace, then remote workspace.
      if (HasAnnouncer()) 
      {
        ModuleList.Add("ANNOUNCER");
      }
      if (HasOperatorWorkspace())
      {
        ModuleList.Add("OPERATORWORKSPACE");
      }
      if (HasRemoteWorkspace())
      {
        ModuleList.Add("REMOTEWORKSPACE");
      }
      return ModuleList;
    }
    public static List<string> WIN911AppConfigList()
    {
      // Same EE filter as WIN911ServicesInstalled but without adding MOBHUB, so the hub never
      // appears in this list.
      string[] ModuleList = Registry.LocalMachine.OpenSubKey(RegistryProgIdPath)?.GetValueNames();
      List<string> ModuleListValue;
      if (ModuleList == null || ModuleList.Length == 0)
      {
        ModuleListValue = new List<string>();
      }
      else
      {
        ModuleListValue = ModuleList.ToList();
        ModuleListValue.RemoveAll(o => o.StartsWith("EE") == false);
        ModuleListValue.Remove("EECOM");
      }
      return ModuleListValue;
    }
    #endregion
  }
}
