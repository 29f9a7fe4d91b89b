using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace AssinaXML.NFS
{
    /// <summary>
    /// Messages the city NFS-e service returns for a rejected request.
    /// </summary>
    [XmlRoot(Namespace = "http://www.e-governeapps2.com.br/")]
    public class ListaMensagemRetorno
    {
        public string Codigo;
        public string Mensagem;
        public string Correcao;
    }

    /// <summary>
    /// Client of the city NFS-e service; it carries the client certificate of the calls.
    /// </summary>
    [WebServiceBinding(Name = "WSNFSeV1001Soap", Namespace = "http://www.e-governeapps2.com.br/")]
    public class WSNFSeV1001 : SoapHttpClientProtocol
    {
        public WSNFSeV1001()
        {
            Url = "https://isscuritiba.curitiba.pr.gov.br/Iss.NfseWebService/Nfsews.asmx";
        }
    }
}
