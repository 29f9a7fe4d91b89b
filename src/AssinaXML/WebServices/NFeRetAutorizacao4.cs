using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace AssinaXML.NFeRetAutorizacao4
{
    /// <summary>
    /// Client of the state tax service NFeRetAutorizacao4 (document/literal, the request and the reply
    /// carried as XML in nfeDadosMsg and nfeResultMsg).
    /// </summary>
    [WebServiceBinding(Name = "NFeRetAutorizacao4Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRetAutorizacao4")]
    public class NFeRetAutorizacao4 : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NFeRetAutorizacao4/nfeRetAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeResultMsg", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRetAutorizacao4")]
        public XmlNode nfeRetAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRetAutorizacao4")] XmlNode nfeDadosMsg)
        {
            object[] results = Invoke("nfeRetAutorizacaoLote", new object[] { nfeDadosMsg });
            return (XmlNode)results[0];
        }
    }
}
