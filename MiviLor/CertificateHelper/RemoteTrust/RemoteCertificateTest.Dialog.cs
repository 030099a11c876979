using System;
using System.Threading.Tasks;
using System.Windows;
using TELTATRA.BusinessCore.MessageData;

namespace CertificateHelper.RemoteTrust
{
    public partial class RemoteCertificateTest
    {
        /// <summary>
        /// Asks the user, in a dialog over owner, whether to trust a server certificate not trusted yet.
        /// </summary>
        public Task<GenericResult> Test(string host, int port, TimeSpan? timeout, Window owner)
        {
            return Test(host, port, timeout, information => owner.Dispatcher.Invoke(() =>
                new TrustCertificateDialog(null,
                    $"Subject {information.Name}\nValid to {information.ExpireDate}\nThumbprint {information.Thumbprint}",
                    owner).ShowDialog() == true));
        }
    }
}
