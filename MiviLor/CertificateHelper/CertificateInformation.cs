namespace CertificateHelper
{
    /// <summary>
    /// A certificate as the utility lists it, trusted or waiting to be trusted.
    /// </summary>
    public class CertificateInformation
    {
        public string Name { get; set; }
        public string Thumbprint { get; set; }
        public string ExpireDate { get; set; }
        public bool IsTrusted { get; set; }
        public bool IsLocal { get; set; }
    }
}
