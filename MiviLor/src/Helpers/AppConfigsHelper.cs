/*
 * Switches the product's .exe.config files between secure and non-secure WCF settings.
 * EditAppConfigs builds the list of module keys, resolves each key through ModulePathMap against
 * one of three root folders taken from the registry, and hands each existing file to
 * EnableWCFSecure. That method loads the XML once and runs a services pass and a clients pass over
 * it in memory. It saves the file only if either pass reports true. SetBindingConfiguration swaps
 * the binding names, and SetIdentity chooses TurnSecurityOn or TurnSecurityOff for each client
 * endpoint's identity and lockItem attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;
using static MiviLor.Helpers.StringConstants;

namespace MiviLor.Helpers
{
    public class AppConfigsHelper
    {
        /// <summary>
        /// Returns 0 when numFiles ends above zero. Otherwise it returns a tally: one point for
        /// each existing file whose path contains one of seven module paths (remote workspace,
        /// mapper, announcer, operator workspace, log viewer, V7 importer, mobile hub
        /// configurator), plus one point once every key has been counted down. For example, if
        /// every key is handled and three files match, the result is 4.
        /// </summary>
        public static int EditAppConfigs(string targetUserName, bool wcfSecure)
        {
            var returnResult = 0;
            var targetFilelist = Initializer.WIN911AppConfigList();
            targetFilelist.AddRange(AdditionalModules); // add additional TELTATRA modules
            // numFiles starts at the combined count and drops once for each key that resolves to a
            // path, whether or not the file exists. Keys missing from ModulePathMap, and keys
            // whose edit throws, keep it above zero.
            var numFiles = targetFilelist.Count;

            Logger.WriteLogEntry("Targeting '" + numFiles + "' config files for edits");

            // Registry.GetValue gives null when the key is absent and the empty-string default
            // when only the value is absent. The HUB path is joined directly to a bare file name,
            // so it is expected to end with a separator.
            var mobileHubPath = Microsoft.Win32.Registry.GetValue(FULL_KEY, "HUB", "")?.ToString();
            var win911PathWow = Microsoft.Win32.Registry.GetValue(FULL_KEY, "INS", "")?.ToString();
            // Falls back to the default install folder when "INS" is missing or lacks "\TELTATRA",
            // so the LastIndexOf below always finds a match and never returns -1.
            if (string.IsNullOrWhiteSpace(win911PathWow) || !win911PathWow.Contains(@"\TELTATRA"))
            {
                win911PathWow = Win911Directory + @"\TELTATRA";
            }

            // Cuts the path just before the last "\TELTATRA". For example, "C:\Apps\TELTATRA
            // Software" becomes "C:\Apps", the folder that holds the workspace and announcer
            // modules.
            var lastSlashIndex = win911PathWow.LastIndexOf(@"\TELTATRA");
            var win911ParentPath = win911PathWow.Substring(0, lastSlashIndex);

            if (!string.IsNullOrEmpty(win911PathWow) || !string.IsNullOrEmpty(mobileHubPath))
            {
                foreach (var targetFile in targetFilelist)
                {
                    try
                    {
                        // A skipped key is never counted down, so later it counts the same as a
                        // file that could not be edited.
                        if (!ModulePathMap.ContainsKey(targetFile)) continue;

                        string targetConfigFile;

                        // Workspace, announcer and operator workspace modules sit in the parent of
                        // the product folder. The mobile hub pair sit under the HUB folder, and
                        // every other module sits under the product folder itself. For example,
                        // AppKeyAnnouncer with parent C:\Apps gives
                        // C:\Apps\Announcer\Announcer.exe.config.
                        switch (targetFile)
                        {
                            case AppKeyRemoteWorkspace:
                            case AppKeyAnnouncer:
                            case AppKeyOperatorWS:
                                targetConfigFile = win911ParentPath + ModulePathMap[targetFile];
                                break;
                            case AppKeyConfigMobileHub:
                            case AppKeyMobileHub:
                                targetConfigFile = mobileHubPath + ModulePathMap[targetFile];
                                break;
                            default:
                                targetConfigFile = win911PathWow + ModulePathMap[targetFile];
                                break;
                        }

                        if (System.IO.File.Exists(targetConfigFile))
                        {
                            // These checks run before the edit, so a matching file earns its point
                            // even if EnableWCFSecure then throws. In that case numFiles stays
                            // above zero and the result is reset to 0 anyway.
                            if (targetConfigFile.Contains(ModulePathMap[AppKeyRemoteWorkspace]))
                            {
                                returnResult++;
                            }
                            if (targetConfigFile.Contains(ModulePathMap[AppKeyMapper]))
                            {
                                returnResult++;
                            }
                            if (targetConfigFile.Contains(ModulePathMap[AppKeyAnnouncer]))
                            {
                                returnResult++;
                            }
                            if (targetConfigFile.Contains(ModulePathMap[AppKeyOperatorWS]))
                            {
                                returnResult++;
                            }
                            if (targetConfigFile.Contains(ModulePathMap[AppKeyLogViewer]))
                            {
                                returnResult++;
                            }
                            if (targetConfigFile.Contains(ModulePathMap[AppKeyV7Importer]))
                            {
                                returnResult++;
                            }
                            if (targetConfigFile.Contains(ModulePathMap[AppKeyConfigMobileHub]))
                            {
                                returnResult++;
                            }

                            // A false result only means neither pass changed anything; the file is
                            // counted down either way.
                            if (EnableWCFSecure(targetConfigFile, wcfSecure, targetUserName))
                            {
                                Logger.WriteLogEntry("Edits were made to file  '" + targetConfigFile + "'");
                            }
                            else // nothing was edited
                            {
                                Logger.WriteLogEntry("No edits were made to file  '" + targetConfigFile + "'");
                            }
                            
                            numFiles--;
                        }
                        else
                        {
                            // A missing file is logged and counted down just like an edited one,
                            // so on its own it does not trigger the failure messages below.
                            numFiles--;
                            Logger.WriteLogEntry("Target file  '" + targetConfigFile + "' does not exist.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception such as malformed XML from XDocument.Load or a denied save
                        // skips the decrement. This file then keeps numFiles above zero and forces
                        // a result of 0.
                        MessageBox.Show("Error making changes to settings.\n\n" + ex.Message, "TELTATRA Account Editor", MessageBoxButton.OK, MessageBoxImage.Error);
                        Logger.WriteLogEntry(ex.ToString());
                    }
                }

                Logger.WriteLogEntry("Target file counted down to: '" + numFiles + "'");

                if (numFiles == 0)
                {
                    returnResult++;
                }

                // Equality means no key was counted down at all. For example, a list of 20 keys
                // that are all skipped or failing leaves numFiles at 20.
                if (targetFilelist.Count == numFiles)
                {
                    MessageBox.Show("The account change did not complete as expected.  No TELTATRA application config files could be edited. Contact TELTATRA Support for assistance.", "TELTATRA Account Editor", MessageBoxButton.OK, MessageBoxImage.Error);
                    Logger.WriteLogEntry("Account change failed - no TELTATRA application config files could be edited");
                    returnResult = 0;
                }
                else if (numFiles > 0)
                {
                    // Reached when some keys were counted down but not all. For example, 20 keys
                    // with 18 counted down leave 2, and the result is again reset to 0.
                    MessageBox.Show("The account change did not complete as expected. One or more TELTATRA application config files could not be edited. Contact TELTATRA Support for assistance.", "TELTATRA Account Editor", MessageBoxButton.OK, MessageBoxImage.Error);
                    Logger.WriteLogEntry("Account change failed - one or more TELTATRA application config files could not be edited");
                    returnResult = 0;
                }
                return returnResult;
            }

            MessageBox.Show("The account change did not complete as expected. " +
                            "No TELTATRA application files were found! Contact TELTATRA Support for assistance.",
                            "TELTATRA Account Editor", MessageBoxButton.OK, MessageBoxImage.Error);
            Logger.WriteLogEntry("Account change failed - No TELTATRA application files were found");
            return returnResult;
        }

        /// <summary>
        /// Both passes edit the same document. If one pass changes some endpoints and then returns
        /// false while the other returns true, those partial changes are saved as well. Only the
        /// clients pass uses targetUserName.
        /// </summary>
        public static bool EnableWCFSecure(string configFileName, bool wcfSecure, string targetUserName = "")
        {
            // XDocument.Load throws for a missing or malformed file, so the error reaches the
            // caller.
            var configFile = XDocument.Load(configFileName);

            var servicesUpdated = EnableWCFSecureServices(configFile, wcfSecure);
            if (servicesUpdated)
            {
                Logger.WriteLogEntry("Edited WCF Security for '" + configFileName + "' for services");
            }

            var clientsUpdated = EnableWCFSecureClients(configFile, wcfSecure, targetUserName);
            if (clientsUpdated)
            {
                Logger.WriteLogEntry("Edited WCF Security for '" + configFileName + "' for clients");
            }

            // Returning here leaves the file on disk untouched, even if a pass changed some
            // endpoints before it returned false.
            if (!clientsUpdated && !servicesUpdated) return false;

            configFile.Save(configFileName);
            return true;
        }

        /// <summary>
        /// Only the first endpoint of each service element is switched. The pass returns false at
        /// the first service whose endpoint is missing or has an unsupported binding, and later
        /// services are left unchanged. A services element with no service children returns true
        /// without any change.
        /// </summary>
        private static bool EnableWCFSecureServices(XDocument configFile, bool wcfSecure)
        {
            var services = configFile.XPathSelectElement("configuration/system.serviceModel/services");
            if (services == null) return false;
            
            foreach (var service in services.Elements("service"))
            {
                if (!SetBindingConfiguration(service?.Element("endpoint"), wcfSecure))
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Each client endpoint has its binding switched first and its identity set second. The
        /// first endpoint that fails stops the loop with false, so earlier endpoints stay edited in
        /// the document and later ones keep their old settings.
        /// </summary>
        private static bool EnableWCFSecureClients(XDocument configFile, bool wcfSecure, string targetUserName = "")
        {
            var client = configFile.XPathSelectElement("configuration/system.serviceModel/client");
            if (client == null) return false;
            
            foreach (var endpoint in client.Elements("endpoint"))
            {
                if (!SetBindingConfiguration(endpoint, wcfSecure))
                {
                    return false;
                }

                if (!SetIdentity(endpoint, wcfSecure, targetUserName))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Picks one of six fixed names from the binding type and wcfSecure. For example,
        /// netTcpBinding with wcfSecure false becomes NetTcpBinding_NonSecure. Matching uses
        /// case-sensitive Contains. The attribute is never added, so an endpoint without a
        /// bindingConfiguration, or with any other binding type, returns false and is left
        /// unchanged.
        /// </summary>
        private static bool SetBindingConfiguration(XElement endpoint, bool wcfSecure)
        {
            var binding = endpoint?.Attribute("binding")?.Value;
            if (string.IsNullOrEmpty(binding)) return false;
            
            var bindingConfiguration = endpoint?.Attribute("bindingConfiguration");
            if (string.IsNullOrEmpty(bindingConfiguration?.Value)) return false;
            
            if (binding.Contains("wsHttpBinding"))
            {
                bindingConfiguration.SetValue(wcfSecure ? "WsHttpBinding_Secure" : "WsHttpBinding_NonSecure");
            }
            else if (binding.Contains("wsDualHttpBinding"))
            {
                bindingConfiguration.SetValue(wcfSecure ? "WsDualHttpBinding_Secure" : "WsDualHttpBinding_NonSecure");
            }
            else if (binding.Contains("netTcpBinding"))
            {
                bindingConfiguration.SetValue(wcfSecure ? "NetTcpBinding_Secure" : "NetTcpBinding_NonSecure");
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// For any non-null endpoint this returns true, so in the clients pass only the binding
        /// step can stop the loop.
        /// </summary>
        private static bool SetIdentity(XElement endpoint, bool wcfSecure, string targetUserName = "")
        {
            if (endpoint == null) return false;
            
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

        /// <summary>
        /// Removes lockItem and makes sure the endpoint ends with an identity element whose
        /// userPrincipalName child carries a value attribute equal to targetUserName. Each missing
        /// level is created, and an existing value is overwritten.
        /// </summary>
        private static void TurnSecurityOn(XElement endpoint, string targetUserName, XElement identity, XAttribute lockItem)
        {
            lockItem?.Remove();
                
            if (identity == null)
            {
                endpoint.Add(new XElement("identity",
                    new XElement("userPrincipalName",
                        new XAttribute("value", targetUserName))));
            }
            else
            {
                var userPrincipalName = identity.Element("userPrincipalName");
                if (userPrincipalName == null)
                {
                    identity.Add(new XElement("userPrincipalName",
                        new XAttribute("value", targetUserName)));
                }
                else
                {
                    var userNameValue = userPrincipalName.Attribute("value");
                    if (userNameValue == null)
                    {
                        userPrincipalName.Add(new XAttribute("value", targetUserName));
                    }
                    else
                    {
                        userNameValue.SetValue(targetUserName);
                    }
                }
            }
        }

        /// <summary>
        /// Does the reverse of TurnSecurityOn: lockItem is added or set to the string false, and
        /// the whole identity element, user principal name included, is removed.
        /// </summary>
        private static void TurnSecurityOff(XElement endpoint, XElement identity, XAttribute lockItem)
        {
            if (lockItem == null)
            {
                endpoint.Add(new XAttribute("lockItem", "false"));
            }
            else
            {
                lockItem.SetValue("false");
            }

            identity?.Remove();
        }
    }
}
