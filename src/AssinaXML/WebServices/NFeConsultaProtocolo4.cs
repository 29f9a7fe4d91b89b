using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace AssinaXML.NFeConsultaProtocolo4
{
    /// <summary>
    /// Client of the state tax service NFeConsultaProtocolo4 (document/literal, the request and the reply
    /// carried as XML in nfeDadosMsg and nfeResultMsg).
    /// </summary>
    [WebServiceBinding(Name = "NFeConsultaProtocolo4Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaProtocolo4")]
    public class NFeConsultaProtocolo4 : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaProtocolo4/nfeConsultaNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeResultMsg", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaProtocolo4")]
        public XmlNode nfeConsultaNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaProtocolo4")] XmlNode nfeDadosMsg)
        {
            object[] results = Invoke("nfeConsultaNF", new object[] { nfeDadosMsg });
            return (XmlNode)results[0];
        }
    }
}
