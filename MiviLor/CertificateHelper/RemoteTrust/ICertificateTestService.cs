using System.Threading.Tasks;
using ProtoBuf.Grpc.Configuration;

namespace CertificateHelper.RemoteTrust
{
    /// <summary>
    /// Served by every machine's utility, so that another machine can test a trusted TLS connection.
    /// </summary>
    [Service]
    public interface ICertificateTestService
    {
        Task Test();
    }
}
