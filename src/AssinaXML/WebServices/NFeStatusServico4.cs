using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace AssinaXML.NFeStatusServico4
{
    /// <summary>
    /// Client of the state tax service NFeStatusServico4 (document/literal, the request and the reply
    /// carried as XML in nfeDadosMsg and nfeResultMsg).
    /// </summary>
    [WebServiceBinding(Name = "NFeStatusServico4Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeStatusServico4")]
    public class NFeStatusServico4 : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NFeStatusServico4/nfeStatusServicoNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeResultMsg", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeStatusServico4")]
        public XmlNode nfeStatusServicoNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeStatusServico4")] XmlNode nfeDadosMsg)
        {
            object[] results = Invoke("nfeStatusServicoNF", new object[] { nfeDadosMsg });
            return (XmlNode)results[0];
        }
    }
}
