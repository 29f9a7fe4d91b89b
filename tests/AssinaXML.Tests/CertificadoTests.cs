using System;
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
            // Mono keeps the store it has read for the life of the domain, as a program run
            // reads it once: the search runs in a new domain, as in a new run.
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = Path.GetDirectoryName(typeof(CertificadoTests).Assembly.Location);
            AppDomain dominio = AppDomain.CreateDomain("certificado", null, setup);
            try
            {
                dominio.DoCallBack(Buscar);
                Assert.Equal(cert.Thumbprint + " True", dominio.GetData("loja-teste"));
                Assert.Equal("", dominio.GetData("nenhum-certificado-assim"));
            }
            finally
            {
                AppDomain.Unload(dominio);
            }
        }

        static void Buscar()
        {
            foreach (string nome in new[] { "loja-teste", "nenhum-certificado-assim" })
            {
                X509Certificate2 achado = new Certificado().BuscaNome(nome);
                AppDomain.CurrentDomain.SetData(nome, achado == null ? "" : achado.Thumbprint + " " + achado.HasPrivateKey);
                if (achado != null)
                {
                    X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                    store.Open(OpenFlags.ReadWrite);
                    store.Remove(achado);
                    store.Close();
                }
            }
        }
    }
}
