/*
 * Checks ConfigManager.EditAppConfigsAsync, which rewrites the WCF endpoints of each file in
 * ConfigManager.ConfigPaths between secure and non-secure binding configurations. Each test writes
 * a sample config into its own temporary folder, points the static ConfigPaths at it, runs the
 * edit and reads the result back with XPath. Secure mode switches suffixes to _Secure, drops
 * lockItem and writes the given account into each client endpoint's identity. Non-secure mode
 * switches back, sets lockItem to false and removes identities. Files or endpoints with other
 * bindings stay as they are, and an unparsable file makes the call return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using MiviLor.Managers;
using Xunit;

namespace MiviLor.Tests
{
    public class ConfigManagerTests : IDisposable
    {
        /// <summary>
        /// One service endpoint over netTcpBinding and two client endpoints: one with lockItem and
        /// no identity, the other with an identity under an old account. Both the add and the
        /// replace paths of the identity edit are therefore covered.
        /// </summary>
        private const string Config = @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <system.serviceModel>
    <services>
      <service name=""Dispatcher"">
        <endpoint address="""" binding=""netTcpBinding"" bindingConfiguration=""NetTcpBinding_NonSecure"" contract=""IDispatcher"" />
      </service>
    </services>
    <client>
      <endpoint address=""http://localhost/nav"" binding=""wsHttpBinding"" bindingConfiguration=""WsHttpBinding_NonSecure"" contract=""INavigation"" lockItem=""false"" />
      <endpoint address=""http://localhost/duplex"" binding=""wsDualHttpBinding"" bindingConfiguration=""WsDualHttpBinding_NonSecure"" contract=""IDuplex"">
        <identity><userPrincipalName value=""OLD\account"" /></identity>
      </endpoint>
    </client>
  </system.serviceModel>
</configuration>";

        private readonly string _folder = Directory.CreateTempSubdirectory("configs").FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public async Task SecureAndNonSecureEditsSwitchBindingsAndIdentities()
        {
            var file = Write("Dispatcher.exe.config", Config);
            // ConfigPaths is static, so each test sets it before editing.
            ConfigManager.ConfigPaths = new List<string> { file };

            // NonSecure suffixes become Secure. INavigation, which had no identity, gains one with
            // the account, and IDuplex's old account is replaced.
            Assert.True(await ConfigManager.EditAppConfigsAsync(@"PLANT\svc-teltatra", true));
            var secure = XDocument.Load(file);
            Assert.Equal("NetTcpBinding_Secure", Endpoint(secure, "services/service/endpoint").Attribute("bindingConfiguration").Value);
            var client = Endpoint(secure, "client/endpoint[@contract='INavigation']");
            Assert.Equal("WsHttpBinding_Secure", client.Attribute("bindingConfiguration").Value);
            Assert.Null(client.Attribute("lockItem"));
            Assert.Equal(@"PLANT\svc-teltatra", client.XPathSelectElement("identity/userPrincipalName").Attribute("value").Value);
            Assert.Equal(@"PLANT\svc-teltatra",
                Endpoint(secure, "client/endpoint[@contract='IDuplex']").XPathSelectElement("identity/userPrincipalName").Attribute("value").Value);

            // Editing the same file back to non-secure: every client endpoint ends in _NonSecure,
            // carries lockItem false and has no identity, including IDuplex, which had one at the
            // start.
            Assert.True(await ConfigManager.EditAppConfigsAsync(@"PLANT\svc-teltatra", false));
            var nonSecure = XDocument.Load(file);
            Assert.Equal("NetTcpBinding_NonSecure", Endpoint(nonSecure, "services/service/endpoint").Attribute("bindingConfiguration").Value);
            foreach (var endpoint in nonSecure.XPathSelectElements("configuration/system.serviceModel/client/endpoint"))
            {
                Assert.EndsWith("_NonSecure", endpoint.Attribute("bindingConfiguration").Value);
                Assert.Equal("false", endpoint.Attribute("lockItem").Value);
                Assert.Null(endpoint.Element("identity"));
            }
        }

        [Fact]
        public async Task FilesWithOtherBindingsStayAsTheyAreAndUnreadableFilesFail()
        {
            // Replacing every binding with basicHttpBinding leaves nothing the edit handles; the
            // text comparison checks that the file is not even rewritten with other formatting.
            var other = Write("Viewer.exe.config", Config.Replace("netTcpBinding", "basicHttpBinding").Replace("wsHttpBinding", "basicHttpBinding")
                .Replace("wsDualHttpBinding", "basicHttpBinding"));
            var before = File.ReadAllText(other);
            ConfigManager.ConfigPaths = new List<string> { other };

            Assert.True(await ConfigManager.EditAppConfigsAsync(@"PLANT\svc-teltatra", true));
            Assert.Equal(before, File.ReadAllText(other));

            // An unclosed root element cannot be parsed, and the call returns false even though
            // the valid file listed first could be edited.
            ConfigManager.ConfigPaths = new List<string> { other, Write("Broken.exe.config", "<configuration>") };
            Assert.False(await ConfigManager.EditAppConfigsAsync(@"PLANT\svc-teltatra", true));
        }

        [Fact]
        public async Task AnEndpointWithAnotherBindingIsSkippedAndTheOthersAreEdited()
        {
            var file = Write("Dispatcher.exe.config", Config
                .Replace("<services>", @"<services><service name=""Metadata""><endpoint address=""mex"" binding=""mexHttpBinding"" contract=""IMetadataExchange"" /></service>")
                .Replace("<client>", @"<client><endpoint address=""http://localhost/mex"" binding=""mexHttpBinding"" contract=""IMetadataExchange"" />"));
            ConfigManager.ConfigPaths = new List<string> { file };

            Assert.True(await ConfigManager.EditAppConfigsAsync(@"PLANT\svc-teltatra", true));
            var secure = XDocument.Load(file);
            Assert.Equal("NetTcpBinding_Secure", Endpoint(secure, "services/service[@name='Dispatcher']/endpoint").Attribute("bindingConfiguration").Value);
            Assert.Equal("WsHttpBinding_Secure", Endpoint(secure, "client/endpoint[@contract='INavigation']").Attribute("bindingConfiguration").Value);
            // A client endpoint with an unhandled binding gets no identity, even in secure mode.
            Assert.Null(Endpoint(secure, "client/endpoint[@contract='IMetadataExchange']").Element("identity"));
        }

        private string Write(string name, string content)
        {
            var file = Path.Combine(_folder, name);
            File.WriteAllText(file, content);
            return file;
        }

        /// <summary>
        /// XPathSelectElement returns the first match or null, so a wrong path shows up as a
        /// NullReferenceException in the test.
        /// </summary>
        private static XElement Endpoint(XDocument document, string path) =>
            document.XPathSelectElement("configuration/system.serviceModel/" + path);
    }
}
