/*
 * Checks AssinaturaDigital.Assinar on an NF-e event document. A good run returns 0 and leaves
 * XMLStringAssinado with an enveloped Signature placed right after the signed element, inside its
 * parent. The Reference URI is "#" plus that element's Id. The result verifies with SignedXml
 * until a signed text is altered. Bad XML, an element that is not there and a null certificate
 * return 1, 2 and 3.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace AssinaXML.Tests
{
    public class AssinaturaTests
    {
        const string Evento = "<envEvento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\"><idLote>1</idLote><evento versao=\"1.00\"><infEvento Id=\"ID1101113520000000000000005500100000000110000000101\"><cOrgao>35</cOrgao><tpAmb>2</tpAmb><xJust>Cancelamento de teste</xJust></infEvento></evento></envEvento>";

        /// <summary>
        /// Loads with whitespace preserved, since normalising it would change the canonical bytes
        /// and the digest check would fail. Only the first Signature element in the document is
        /// checked.
        /// </summary>
        static bool Verifica(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.LoadXml(xml);
            SignedXml signed = new SignedXml(doc);
            signed.LoadXml((XmlElement)doc.GetElementsByTagName("Signature")[0]);
            return signed.CheckSignature();
        }

        [Fact]
        public void SignsTheElementSoThatTheSignatureVerifiesAndATamperedValueDoesNot()
        {
            X509Certificate2 cert = Ambiente.Certificado("assinatura", 30);
            AssinaturaDigital dig = new AssinaturaDigital();
            Assert.Equal(0, dig.Assinar(Evento, "infEvento", cert));
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(dig.XMLStringAssinado);
            XmlNode assinatura = doc.GetElementsByTagName("Signature")[0];
            Assert.Equal("evento", assinatura.ParentNode.Name);
            Assert.Equal("infEvento", assinatura.PreviousSibling.Name);
            Assert.Equal("#ID1101113520000000000000005500100000000110000000101", doc.GetElementsByTagName("Reference")[0].Attributes["URI"].Value);
            Assert.True(Verifica(dig.XMLStringAssinado));
            // The changed xJust lies inside the referenced infEvento, so its digest no longer
            // matches the one in SignedInfo.
            Assert.False(Verifica(dig.XMLStringAssinado.Replace("Cancelamento de teste", "Cancelamento alterado")));
        }

        [Fact]
        public void RefusesMissingElementOrCertificate()
        {
            AssinaturaDigital dig = new AssinaturaDigital();
            // Malformed XML is reported as 1 even with a null certificate, so the XML is parsed
            // before the certificate is looked at.
            Assert.Equal(1, dig.Assinar("<nao xml", "infEvento", null));
            // A valid certificate with an element name absent from the document gives 2.
            Assert.Equal(2, dig.Assinar(Evento, "infNFe", Ambiente.Certificado("assinatura", 30)));
            // A valid document and element with no certificate gives 3.
            Assert.Equal(3, dig.Assinar(Evento, "infEvento", null));
        }
    }
}
