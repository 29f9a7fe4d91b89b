using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace AssinaXML.Servico2
{
    /// <summary>
    /// Header of the status service NfeStatusServico2: the state code and the version of the data sent.
    /// </summary>
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    public class nfeCabecMsg : SoapHeader
    {
        public string cUF;
        public string versaoDados;
    }

    /// <summary>
    /// Client of the status service NfeStatusServico2, whose calls carry the nfeCabecMsg header.
    /// </summary>
    [WebServiceBinding(Name = "NfeStatusServico2Soap", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    public class NfeStatusServico2 : SoapHttpClientProtocol
    {
        public nfeCabecMsg nfeCabecMsgValue;
    }
}
