using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace AssinaXML
{
    /// <summary>
    /// XML-DSig enveloped signature of one element of a document, as the NF-e and NFS-e
    /// services require: reference to the element's Id, RSA-SHA1, C14N, X509 KeyInfo, the
    /// Signature placed right after the signed element.
    /// </summary>
    public class AssinaturaDigital
    {
        public string XMLStringAssinado = "";

        /// <summary>
        /// Signs the first element named tagName in xml. Returns 0 when signed, 1 when the xml
        /// does not load, 2 when the element is missing, 3 when the certificate cannot sign.
        /// </summary>
        public int Assinar(string xml, string tagName, X509Certificate2 cert)
        {
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = false;
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                return 1;
            }
            XmlNodeList elementos = doc.GetElementsByTagName(tagName);
            if (elementos.Count == 0)
            {
                return 2;
            }
            if (cert == null || !cert.HasPrivateKey)
            {
                return 3;
            }
            XmlElement elemento = (XmlElement)elementos[0];
            SignedXml signedXml = new SignedXml(doc);
            signedXml.SigningKey = cert.PrivateKey;
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;
            Reference reference = new Reference("#" + elemento.GetAttribute("Id"));
            reference.DigestMethod = SignedXml.XmlDsigSHA1Url;
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigC14NTransform());
            signedXml.AddReference(reference);
            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(cert));
            signedXml.KeyInfo = keyInfo;
            try
            {
                signedXml.ComputeSignature();
            }
            catch (Exception)
            {
                return 3;
            }
            XmlElement assinatura = signedXml.GetXml();
            elemento.ParentNode.InsertAfter(doc.ImportNode(assinatura, true), elemento);
            XMLStringAssinado = doc.OuterXml;
            return 0;
        }
    }
}
