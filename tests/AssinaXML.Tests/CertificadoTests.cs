using System.IO;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace AssinaXML.Tests
{
    public class CertificadoTests
    {
        [Fact]
        public void FindsTheCertificatePutInTheUsersStore()
        {
            // Under Mono a user installs a certificate with its key with certmgr.
            string pfx = Ambiente.CriarPfx("loja-teste", 30);
            X509Certificate2 cert = new X509Certificate2(pfx, "1234");
            File.WriteAllBytes(pfx + ".cer", cert.Export(X509ContentType.Cert));
            Ambiente.Executar("certmgr", "-importKey -c -p 1234 My \"" + pfx + "\"", Ambiente.Pasta);
            Ambiente.Executar("certmgr", "-add -c My \"" + pfx + ".cer\"", Ambiente.Pasta);
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                X509Certificate2 achado = new Certificado().BuscaNome("loja-teste");
                Assert.Equal(cert.Thumbprint, achado.Thumbprint);
                Assert.True(achado.HasPrivateKey);
                Assert.Null(new Certificado().BuscaNome("nenhum-certificado-assim"));
            }
            finally
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(cert);
                store.Close();
            }
        }
    }
}
