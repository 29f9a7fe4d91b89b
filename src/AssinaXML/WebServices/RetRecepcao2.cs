using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace AssinaXML.RetRecepcao2
{
    /// <summary>
    /// Header of the 2.00 services: the state code and the version of the data sent.
    /// </summary>
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
    public class nfeCabecMsg : SoapHeader
    {
        public string cUF;
        public string versaoDados;
    }

    /// <summary>
    /// Client of the 2.00 receipt query service, whose call carries the nfeCabecMsg header.
    /// </summary>
    [WebServiceBinding(Name = "NfeRetRecepcao2Soap", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
    public class NfeRetRecepcao2 : SoapHttpClientProtocol
    {
        public nfeCabecMsg nfeCabecMsgValue;

        [SoapHeader("nfeCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2/nfeRetRecepcao2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRetRecepcao2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
        public XmlNode nfeRetRecepcao2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")] XmlNode nfeDadosMsg)
        {
            object[] results = Invoke("nfeRetRecepcao2", new object[] { nfeDadosMsg });
            return (XmlNode)results[0];
        }
    }
}
