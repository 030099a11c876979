/*
 * Plain holder for a serial number, email and temporary password.
 */
namespace TELTATRA.MobileCommon.Business
{
    public class CredentialDto
    {
        public string SerialNumber { get; set; }
        public string Email { get; set; }
        public string TempPassword { get; set; }
    }
}
