/*
 * Wraps a caller-supplied XML document in a SOAP envelope, signs the elements that carry an "id"
 * attribute with the given certificate, and POSTs the result with that certificate as client
 * certificate, optionally through a proxy. Call builds the envelope and hands the string to
 * p_Sign, which parses it and recursively inserts signatures; Call then sends the reserialized
 * text and returns the response body.
 */
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace Jalmevia.WebServiceCaller
{
  public static class WebServiceCaller
  {
    /// <summary>
    /// Returns the raw response text; GetResponse throws WebException for error HTTP statuses, so
    /// SOAP faults surface as exceptions rather than as a returned string.
    /// </summary>
    public static string Call(string nfseWsUrl, string functionName, string xml, string proxyServer, int proxyPort, bool useDefaultCredentials, string proxyLogin, string proxyPassword, string proxyDomain, X509Certificate2 certificate, int MODOTRABALHAR)
    {
      StringBuilder sb = new StringBuilder(xml);

      /* Removendo o sufixo extra do prefixo do documento xml :*/
      if (MODOTRABALHAR == 255)
      {
        // Replace matches only this exact declaration text; if the input lacks it, no envelope
        // opening is inserted, yet the closing tags below are still appended.
        sb.Replace("<?xml version=\"1.0\"?>", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" + "<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><" + functionName + " xmlns=\"http://www.e-governeapps2.com.br/\">");
        sb.Append("</");
        sb.Append(functionName);
        sb.Append("></soap:Body></soap:Envelope>");
      }
      else
      {
        // Dropping these attributes removes the payload's own default namespace, so its elements
        // fall under the wrapper element's default namespace.
        sb.Replace(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://isscuritiba.curitiba.pr.gov.br/iss/nfse.xsd\"", "");
        sb.Replace("<?xml version=\"1.0\"?>", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" + "<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><" + functionName + " xmlns=\"http://www.e-governeapps2.com.br/\">");
        sb.Append("</");
        sb.Append(functionName);
        sb.Append("></soap:Body></soap:Envelope>");
      }

      /* string para assinar: */
      string requestString = sb.ToString();
      // Signing runs after wrapping, so referenced IDs are resolved within the full envelope.
      requestString = p_Sign(certificate, requestString);
      byte[] bytes = Encoding.UTF8.GetBytes(requestString);

      // prepare webrequest:
      HttpWebRequest requestAvailability = (HttpWebRequest)WebRequest.Create(nfseWsUrl);
      requestAvailability.ClientCertificates.Add(certificate);
      requestAvailability.Method = "POST";
      requestAvailability.ContentType = "text/xml; charset=utf-8";
      // Byte count, not character count, since UTF-8 may use several bytes per character.
      requestAvailability.ContentLength = bytes.Length;
      requestAvailability.Headers.Add("SOAPAction", "http://www.e-governeapps2.com.br/" + functionName);

      /* proxy: */
      if (string.IsNullOrEmpty(proxyServer))
      {
        // A null proxy sends the request directly, bypassing any system default proxy.
        requestAvailability.Proxy = null;
      }
      else
      {
        var proxy = new WebProxy(proxyServer, proxyPort);
        proxy.UseDefaultCredentials = useDefaultCredentials;
        if (!useDefaultCredentials && !string.IsNullOrEmpty(proxyLogin))
        {
          // An empty domain is turned into null before the credential is built.
          if (proxyDomain == "")
          {
            proxyDomain = null;
          }
          proxy.Credentials = new NetworkCredential(proxyLogin, proxyPassword, proxyDomain);
        }
        requestAvailability.Proxy = proxy;
      }

      using (Stream requestStream = requestAvailability.GetRequestStream())
      {
        requestStream.Write(bytes, 0, bytes.Length);

        using (WebResponse response = requestAvailability.GetResponse())
        {
          using (Stream responseStream = response.GetResponseStream())
          {
            using (StreamReader streamReader = new StreamReader(responseStream))
            {
              return streamReader.ReadToEnd();
            }
          }
        }
      }
    }






    /// <summary>
    /// Parses the string, signs it in place and reserializes it; input that is not well-formed XML
    /// makes LoadXml throw.
    /// </summary>
    private static string p_Sign(X509Certificate2 certificate, string requestString)
    {
      XmlDocument doc = new XmlDocument();
      doc.LoadXml(requestString);
      p_Sign(certificate, doc, doc);
      return doc.OuterXml;
    }

    /// <summary>
    /// Post-order recursion: a node's children are all handled before the node's own signature is
    /// computed.
    /// </summary>
    private static void p_Sign(X509Certificate2 certificate, XmlDocument document, XmlNode parent)
    {
      foreach (XmlNode child in parent.ChildNodes)
      {
        p_Sign(certificate, document, child);
      }
      XmlElement xmlElement = null;
      // Because of the break, only the first child with an "id" attribute, in document order, is
      // signed under each parent; the attribute name match is case-sensitive.
      foreach (XmlNode xmlNode in parent.ChildNodes)
      {
        XmlAttributeCollection attributes = xmlNode.Attributes;
        if (attributes != null && attributes.Count != 0)
        {
          XmlAttribute xmlAttribute = attributes["id"];
          if (xmlAttribute != null)
          {
            SignedXml signedXml = new SignedXml(document)
            {
              SigningKey = certificate.PrivateKey
            };
            // A "#" followed by the value is a same-document reference to the element with that
            // ID.
            Reference reference = new Reference("#" + xmlAttribute.Value);
            signedXml.AddReference(reference);
            // Descendants are signed first, so this signature covers their signatures.
            signedXml.ComputeSignature();
            xmlElement = signedXml.GetXml();
            break;
          }
        }
      }
      if (xmlElement != null)
      {
        // The signature is appended after the loop ends, so the child collection is not changed
        // while being enumerated. It becomes the parent's last child and is not itself visited by
        // the recursion.
        parent.AppendChild(xmlElement);
      }
    }
  }
}
