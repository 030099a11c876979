/*
 * Finds application .exe.config files and rewrites the WCF endpoint settings in them to a secure
 * or non-secure form. Initialize must run first. It climbs from the running executable's folder to
 * the nearest ancestor whose path ends with the working-directory name and gathers the
 * *.exe.config files beneath it. It then merges in those under RegistryManager's hub path and
 * drops paths containing "InitializeDatabase". EditAppConfigsAsync then edits each collected path
 * on its own task: service and client endpoints get their bindingConfiguration switched, and
 * client endpoints also get their identity and lockItem adjusted. ConfigPaths is the only state
 * shared between the two phases.
 */
namespace MiviLor.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using System.Xml.XPath;

    using MiviLor.Helpers;

    public static class ConfigManager
    {
        /// <summary>
        /// Filled by GetConfigFiles. It stays empty if Initialize is never called or neither root
        /// is found.
        /// </summary>
        public static List<string> ConfigPaths { get; set; } = new List<string>();

        private const string WorkingDirectory = "TELTATRA Software";

        public static void Initialize()
        {
            GetConfigFiles();
        }

        private static void GetConfigFiles()
        {
            try
            {
                var currentDirectory = Process.GetCurrentProcess().MainModule.FileName;
                currentDirectory = Path.GetFullPath(Path.GetDirectoryName(currentDirectory));

                // Climbs one parent at a time. For example, an executable in
                // "...\<WorkingDirectory>\bin" stops at "...\<WorkingDirectory>".
                // Directory.GetParent returns null above the root, so with no matching ancestor
                // the loop ends with null and the first scan is skipped.
                while (currentDirectory != null && !currentDirectory.EndsWith(WorkingDirectory))
                {
                    currentDirectory = Directory.GetParent(currentDirectory)?.FullName;
                }

                if (!string.IsNullOrWhiteSpace(currentDirectory) && Directory.Exists(currentDirectory))
                {
                    // This assigns the list rather than merging into it, so calling Initialize
                    // again replaces the earlier results from this root.
                    ConfigPaths = TryGetFiles(currentDirectory, "*.exe.config", SearchOption.AllDirectories);
                }

                var hubPath = RegistryManager.MobileHubPath;
                if (!string.IsNullOrWhiteSpace(hubPath) && Directory.Exists(hubPath))
                {
                    var files = TryGetFiles(hubPath, "*.exe.config", SearchOption.AllDirectories);
                    // Union drops duplicate strings, so a file found under both roots is edited
                    // only once.
                    ConfigPaths = ConfigPaths.Union(files).ToList();
                }

                // Remove Initialize Database
                ConfigPaths.RemoveAll(c => c.Contains("InitializeDatabase"));
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown. ConfigPaths keeps whatever was
                // assigned before the failure.
                Logger.WriteLogEntry($"Error trying to get all config files: {e}");
            }
        }

        /// <summary>
        /// Any exception, for example one unreadable subfolder during the recursive search,
        /// discards that whole root and returns an empty list. One failing root therefore does not
        /// stop the other.
        /// </summary>
        private static List<string> TryGetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            try
            {
                return Directory.GetFiles(path, searchPattern, searchOption).ToList();
            }
            catch (Exception e)
            {
                Logger.WriteLogEntry($"Error getting config files: {e}");
                return new List<string>();
            }
        }

        public static async Task<bool> EditAppConfigsAsync(string targetUserName, bool wcfSecure)
        {
            // Each file is processed on a thread-pool task, and all tasks are awaited together.
            var taskResults = await Task.WhenAll(ConfigPaths.Select(c => Task.Run(() => UpdateConfigSecurity(c, wcfSecure, targetUserName))));

            // The result is true only if no file threw while loading, editing or saving. An empty
            // ConfigPaths also gives true, because All over no items is true.
            return taskResults.All(c => c);
        }

        private static bool UpdateConfigSecurity(string configFilePath, bool wcfSecure, string targetUserName = "")
        {
            try
            {
                var configFile = XDocument.Load(configFilePath);

                // Both edits are computed into variables before the || test, so client endpoints
                // are processed even when services already changed.
                var servicesChanged = EnableWcfSecureServices(configFile, wcfSecure);
                var clientsChanged = EnableWcfSecureClients(configFile, wcfSecure, targetUserName);

                // The binding methods report a change whenever they write a value, even the same
                // one. So a file is saved whenever any endpoint has a recognised binding.
                if (clientsChanged || servicesChanged)
                {
                    Logger.WriteLogEntry($"Edited WCF Security in file '{configFilePath}' for: " +
                                                    $"{(clientsChanged ? "clients " : "")}" +
                                                    $"{(servicesChanged ? "services" : "")}");
                    configFile.Save(configFilePath);
                }
                else
                {
                    Logger.WriteLogEntry($"No changes made for file    '{configFilePath}'");                       
                }

                // True means no exception, not that anything was edited.
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLogEntry($"Error updating configuration file '{configFilePath}' {e}");
                return false;
            }
        }

        private static bool EnableWcfSecureServices(XDocument configFile, bool wcfSecure)
        {
            // XPathSelectElement returns only the first match, so only the first services section
            // is examined. A file without one reports no change.
            var services = configFile.XPathSelectElement("configuration/system.serviceModel/services");
            if (services == null)
            {
                return false;
            }

            var changed = false;
            foreach (var service in services.Elements("service"))
            {
                // Only the first endpoint of each service is rewritten. A service whose endpoint
                // has another binding is skipped, and the section reports a change if any service
                // was rewritten.
                if (!SetBindingConfiguration(service.Element("endpoint"), wcfSecure))
                {
                    continue;
                }

                changed = true;
            }

            return changed;
        }

        private static bool EnableWcfSecureClients(XDocument configFile, bool wcfSecure, string targetUserName = "")
        {
            // As with services, only the first client section is edited.
            var client = configFile.XPathSelectElement("configuration/system.serviceModel/client");
            if (client == null)
            {
                return false;
            }

            var changed = false;
            foreach (var endpoint in client.Elements("endpoint"))
            {
                // The binding is switched before the identity, so an endpoint with an unknown
                // binding is skipped with its identity untouched.
                if (!SetBindingConfiguration(endpoint, wcfSecure))
                {
                    continue;
                }

                // SetIdentity returns false only for a null endpoint. The enumerated endpoint is
                // never null, so reaching this point marks the endpoint as changed.
                if (!SetIdentity(endpoint, wcfSecure, targetUserName))
                {
                    continue;
                }

                changed = true;
            }

            return changed;
        }

        private static bool SetBindingConfiguration(XElement endpoint, bool wcfSecure)
        {
            // Both attributes must already exist with non-empty values. This method never creates
            // bindingConfiguration.
            var bindingType = endpoint?.Attribute("binding")?.Value;
            if (string.IsNullOrEmpty(bindingType))
            {
                return false;
            }

            var bindingConfiguration = endpoint.Attribute("bindingConfiguration");
            if (string.IsNullOrEmpty(bindingConfiguration?.Value))
            {
                return false;
            }
            
            // Matching is a case-sensitive substring test. For example, binding="netTcpBinding"
            // with wcfSecure true sets bindingConfiguration="NetTcpBinding_Secure".
            // "wsDualHttpBinding" does not contain "wsHttpBinding", so the order of these tests
            // does not misroute dual bindings.
            if (bindingType.Contains("wsHttpBinding"))
            {
                bindingConfiguration.SetValue(wcfSecure ? "WsHttpBinding_Secure" : "WsHttpBinding_NonSecure");
            }
            else if (bindingType.Contains("wsDualHttpBinding"))
            {
                bindingConfiguration.SetValue(wcfSecure ? "WsDualHttpBinding_Secure" : "WsDualHttpBinding_NonSecure");
            }
            else if (bindingType.Contains("netTcpBinding"))
            {
                bindingConfiguration.SetValue(wcfSecure ? "NetTcpBinding_Secure" : "NetTcpBinding_NonSecure");
            }
            else
            {
                return false;
            }

            return true;
        }

        private static bool SetIdentity(XElement endpoint, bool wcfSecure, string targetUserName = "")
        {
            if (endpoint == null)
            {
                return false;
            }

            // Both are read once here and passed to whichever branch runs, so each branch works on
            // the endpoint's original state.
            var identity = endpoint.Element("identity");
            var lockItem = endpoint.Attribute("lockItem");

            if (!wcfSecure)
            {
                TurnSecurityOff(endpoint, identity, lockItem);
            }
            else
            {
                TurnSecurityOn(endpoint, targetUserName, identity, lockItem);
            }

            return true;
        }

        private static void TurnSecurityOn(XElement endpoint, string targetUserName, XElement identity, XAttribute lockItem)
        {
            // Remove lockItem attribute
            lockItem?.Remove();

            // Add identity element if missing
            if (identity == null)
            {
                endpoint.Add(new XElement("identity",
                    new XElement("userPrincipalName", new XAttribute("value", targetUserName))));
                return;
            }

            // userPrincipalName -> value
            var userPrincipalName = identity.Element("userPrincipalName");
            if (userPrincipalName == null)
            {
                identity.Add(new XElement("userPrincipalName", new XAttribute("value", targetUserName)));
                return;
            }

            var value = userPrincipalName.Attribute("value");
            if (value == null)
            {
                userPrincipalName.Add(new XAttribute("value", targetUserName));
                return;
            }

            value.SetValue(targetUserName);
        }

        /// <summary>
        /// Does the reverse of TurnSecurityOn. lockItem ends as "false", whether it was added or
        /// overwritten, and the whole identity element, including any userPrincipalName, is
        /// removed.
        /// </summary>
        private static void TurnSecurityOff(XElement endpoint, XElement identity, XAttribute lockItem)
        {
            // Add/Edit lockItem attribute
            if (lockItem == null)
            {
                endpoint.Add(new XAttribute("lockItem", "false"));
            }
            else
            {
                lockItem.SetValue("false");
            }

            // Delete identity element if exists
            identity?.Remove();
        }
    }
}
