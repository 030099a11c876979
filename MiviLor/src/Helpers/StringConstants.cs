/*
 * Holds the registry locations, module keys and relative config paths shared by the registry and
 * config helpers. EditAppConfigs appends AdditionalModules to the initializer's key list, looks
 * each key up in ModulePathMap, and prefixes the path with a root folder read from the registry or
 * derived from Win911Directory.
 */
using System;
using System.Collections.Generic;

namespace MiviLor.Helpers
{
    public static class StringConstants
    {
        /// <summary>
        /// BASE_KEY is relative to HKEY_LOCAL_MACHINE and is used with OpenSubKey. FULL_KEY names
        /// the same key including its hive, for Registry.GetValue and SetValue, so the two must
        /// change together.
        /// </summary>
        public const string BASE_KEY = "SOFTWARE\\Wow6432Node\\Classes\\CLSID\\{28348216-4658-427C-AD63-EBADD20F1ED2}";
        public const string FULL_KEY = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Classes\\CLSID\\{28348216-4658-427C-AD63-EBADD20F1ED2}";
        /// <summary>
        /// The AppKey values serve only as keys into ModulePathMap and AdditionalModules. Each must
        /// stay unique and match a map entry, or EditAppConfigs skips that module.
        /// </summary>
        public const string AppKeyAnnouncer = "ANNOUNCER";
        public const string AppKeyRemoteWorkspace = "REMOTEWORKSPACE";
        public const string AppKeyOperatorWS = "OPERATORWORKSPACE";
        public const string AppKeyMobileHub = "MOBILEHUB";
        public const string AppKeyConfigMobileHub = "CONFIGMOBILEHUB";
        public const string AppKeyLogViewer = "LOGVIEWER";
        public const string AppKeyRoleUtil = "ROLEUTILITY";
        public const string AppKeySchedUtil = "SCHEDULEUTILITY";
        public const string AppKeyNavWpf = "NAVWPF";
        public const string AppKeyInTouchWPF = "INTOUCHWPF";
        public const string AppKeyIFixWPF = "IFIXWPF";
        public const string AppKeyMapper = "MAPPER";
        public const string AppKeyActivate = "ACTIVATE";
        public const string AppKeyIsActive = "ISACTIVE";
        public const string AppKeyStandby = "STANDBY";
        public const string AppKeyV7Importer = "V7IMPORTER";

        /// <summary>
        /// This is the fallback when the INS value is missing or lacks the product folder.
        /// EditAppConfigs appends \TELTATRA to it and then cuts at that last segment, so the parent
        /// folder becomes this value and the product folder becomes this value plus \TELTATRA.
        /// </summary>
        public static string Win911Directory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\TELTATRA Software";

        /// <summary>
        /// Every key in this list has a ModulePathMap entry, so none of them is skipped in
        /// EditAppConfigs.
        /// </summary>
        public static readonly List<string> AdditionalModules = new List<string>()
        {
            AppKeyLogViewer,
            AppKeyRoleUtil,
            AppKeySchedUtil,
            AppKeyNavWpf,
            AppKeyInTouchWPF,
            AppKeyIFixWPF,
            AppKeyMapper,
            AppKeyActivate,
            AppKeyIsActive,
            AppKeyStandby,
            AppKeyV7Importer,
            AppKeyAnnouncer,
            AppKeyRemoteWorkspace,
            AppKeyOperatorWS,
            AppKeyMobileHub,
            AppKeyConfigMobileHub
        };

        /// <summary>
        /// Paths are appended to a root with no separator added, so most begin with a backslash.
        /// The two mobile hub entries do not, so the HUB registry folder they join to is expected
        /// to end with one. EditAppConfigs decides which root each key uses. A duplicate key would
        /// make this initializer throw when the class is first used.
        /// </summary>
        public static readonly Dictionary<string, string> ModulePathMap = new Dictionary<string, string>()
        {
            { "EEDIS", @"\Dispatcher\TELTATRA.Dispatcher.Runtime.exe.config" },
            { "EENAV", @"\Navigation\TELTATRA.Navigation.Runtime.exe.config" },
            { "EEREPORT", @"\Reporting\TELTATRA.Reporting.Runtime.exe.config" },
            { "EEFTAE", @"\FTAE\TELTATRA.Source.FTAE.Runtime.exe.config" },
            { "EEOPCDA", @"\OpcDa\TELTATRA.Source.OpcDa.Runtime.exe.config" },
            { "EEUA", @"\OpcUA\TELTATRA.Source.OpcUa.Runtime.exe.config" },
            { "EECIM", @"\CIMPLICITY\TELTATRA.Source.Cimplicity.Runtime.exe.config" },
            { "EEIFIX", @"\iFIX\TELTATRA.Source.iFIX.AppServer.exe.config" },
            { "EEINTOUCH", @"\InTouch\TELTATRA.Source.InTouch.AppServer.exe.config" },
            { "EEWS", @"\WebStudio\TELTATRA.Source.WebStudio.Runtime.exe.config" },
            { "EESP", @"\ArchestrA\TELTATRA.Source.ArchestrA.Runtime.exe.config" },
            { "EEEMAIL", @"\Email\TELTATRA.Notifier.Email.Runtime.exe.config" },
            { "EEMOB", @"\Mobile\TELTATRA.Notifier.Mobile.Runtime.exe.config" },
            { "EESMS", @"\SMS\TELTATRA.Notifier.SMS.Runtime.exe.config" },
            { "EEVOICE", @"\Voice\TELTATRA.Notifier.Voice.Runtime.exe.config" },
            { AppKeyLogViewer, @"\Dispatcher\TELTATRA.Log.Viewer.exe.config" },
            { AppKeyRoleUtil, @"\Dispatcher\roleutility.exe.config" },
            { AppKeySchedUtil, @"\Dispatcher\scheduleutility.exe.config" },
            { AppKeyNavWpf, @"\Navigation\WPF\TELTATRA.Navigation.UI.WPF.exe.config" },
            { AppKeyInTouchWPF, @"\InTouch\TELTATRA.Source.InTouch.Runtime.WPFHost.exe.config" },
            { AppKeyIFixWPF, @"\iFIX\TELTATRA_Source_iFIX_Runtime_WPFHost.exe.config" },
            { AppKeyMapper, @"\Module Mapper\Module Mapper.exe.config" },
            { AppKeyActivate, @"\Standby Activate\Activate.exe.config" },
            { AppKeyIsActive, @"\Standby Activate\IsActive.exe.config" },
            { AppKeyStandby, @"\Standby Activate\Standby.exe.config" },
            { AppKeyV7Importer, @"\V7 Importer\V7 Importer.exe.config" },
            { AppKeyRemoteWorkspace, @"\TELTATRA Workspace\TELTATRA.Navigation.UI.WPF.exe.config" },
            { AppKeyAnnouncer, @"\Announcer\Announcer.exe.config" },
            { AppKeyOperatorWS, @"\Operator Workspace\TELTATRA.OperatorWorkspace.exe.config" },
            { AppKeyMobileHub, @"MobileHub.exe.config" },
            { AppKeyConfigMobileHub, @"ConfigureMobileHub.exe.config" }
        };
    }
}
