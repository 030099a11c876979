/*
 * Test implementation that completes at once without doing any work.
 */
using CertificateHelper;
using CertificateHelper.RemoteTrust;
using System.Threading.Tasks;

namespace MiviLor
{
    public class CertificateTestService : ICertificateTestService
    {
        public Task Test() => Task.CompletedTask;
    }
}
