/*
 * Exposes the certificate helper's localized strings by looking each one up by property name in
 * one shared resource manager. Each read uses whatever Culture holds at that moment.
 */
using System.Globalization;
using System.Resources;

namespace CertificateHelper.Resources
{
    /// <summary>
    /// The certificate helper's strings, in the culture the utility shows.
    /// </summary>
    public class HelperStringResources
    {
        /// <summary>
        /// Every property below reads through this single manager, which is built from the embedded
        /// resources of this assembly.
        /// </summary>
        private static readonly ResourceManager ResourceManager =
            new ResourceManager("CertificateHelper.Resources.HelperStringResources", typeof(HelperStringResources).Assembly);

        /// <summary>
        /// When Culture is null, ResourceManager falls back to the current UI culture for lookups.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// nameof ties each property to a resource key of the same name, so renaming a property
        /// changes the key it reads.
        /// </summary>
        public static string Label_TrustRemoteMachine => ResourceManager.GetString(nameof(Label_TrustRemoteMachine), Culture);
        public static string Label_Trust => ResourceManager.GetString(nameof(Label_Trust), Culture);
        public static string Label_Cancel => ResourceManager.GetString(nameof(Label_Cancel), Culture);
        public static string Message_TrustCertificate => ResourceManager.GetString(nameof(Message_TrustCertificate), Culture);
    }
}
