using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace AssinaXML.Servico3PR
{
    /// <summary>
    /// Header of the status service NfeStatusServico3: the state code and the version of the data sent.
    /// </summary>
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico3")]
    public class nfeCabecMsg : SoapHeader
    {
        public string cUF;
        public string versaoDados;
    }

    /// <summary>
    /// Client of the status service NfeStatusServico3, whose calls carry the nfeCabecMsg header.
    /// </summary>
    [WebServiceBinding(Name = "NfeStatusServico3Soap", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico3")]
    public class NfeStatusServico3 : SoapHttpClientProtocol
    {
        public nfeCabecMsg nfeCabecMsgValue;
    }
}
