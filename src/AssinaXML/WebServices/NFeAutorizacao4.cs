using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace AssinaXML.NFeAutorizacao4
{
    /// <summary>
    /// Client of the state tax service NFeAutorizacao4 (document/literal, the request and the reply
    /// carried as XML in nfeDadosMsg and nfeResultMsg).
    /// </summary>
    [WebServiceBinding(Name = "NFeAutorizacao4Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4")]
    public class NFeAutorizacao4 : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4/nfeAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeResultMsg", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4")]
        public XmlNode nfeAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4")] XmlNode nfeDadosMsg)
        {
            object[] results = Invoke("nfeAutorizacaoLote", new object[] { nfeDadosMsg });
            return (XmlNode)results[0];
        }
    }
}
