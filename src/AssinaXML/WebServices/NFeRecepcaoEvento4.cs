using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace AssinaXML.NFeRecepcaoEvento4
{
    /// <summary>
    /// Client of the state tax service NFeRecepcaoEvento4 (document/literal, the request and the reply
    /// carried as XML in nfeDadosMsg and nfeResultMsg).
    /// </summary>
    [WebServiceBinding(Name = "NFeRecepcaoEvento4Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRecepcaoEvento4")]
    public class NFeRecepcaoEvento4 : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NFeRecepcaoEvento4/nfeRecepcaoEvento", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeResultMsg", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRecepcaoEvento4")]
        public XmlNode nfeRecepcaoEventoNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRecepcaoEvento4")] XmlNode nfeDadosMsg)
        {
            object[] results = Invoke("nfeRecepcaoEventoNF", new object[] { nfeDadosMsg });
            return (XmlNode)results[0];
        }
    }
}
