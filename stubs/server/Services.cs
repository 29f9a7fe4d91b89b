// Stand-in for the answers of the state tax web services (NF-e 4.00 status, authorisation, receipt query, cancellation
// event, protocol query and the 2.00 receipt query), of the vendor relay pages (send, CONSULTAR, CANCELAR) and of the
// city NFS-e service (RecepcionarLoteRps, ConsultarLoteRps, CancelarLoteRps), computed from each request and from
// the notes, receipts and batches kept in memory.
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;

class Services
{
    static readonly XNamespace N = "http://www.portalfiscal.inf.br/nfe", G = "http://www.e-governeapps2.com.br/";
    const string VerAplic = "SP_NFE_PL009_V4", S12 = "http://www.w3.org/2003/05/soap-envelope";
    const string Ok100 = "Autorizado o uso da NF-e", No217 = "Rejeicao: NF-e nao consta na base de dados da SEFAZ";

    class Note { public string Key = "", CUF = "", NProt = ""; public XElement Prot = null!; public string Xml = ""; public XElement? Cancel; }
    class Batch { public string Lote = "", Received = "", CancelledAt = ""; public List<string?[]> Rps = new(); }
    readonly Dictionary<string, Note> notes = new();
    readonly Dictionary<string, (string CUF, List<XElement> Prots)> receipts = new();
    readonly Dictionary<string, Batch> batches = new();
    long seq, nfseSeq;

    static XElement X(string name, params object?[] c) => new(N + name, c);
    static XElement Gx(string name, params object?[] c) => new(G + name, c);
    static XAttribute V(string v) => new("versao", v);
    static string Now => DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
    static string? T(XmlNode? n, string local) => n?.SelectSingleNode($".//*[local-name()='{local}']")?.InnerText.Trim();
    static IEnumerable<XmlElement> All(XmlNode n, string local) => n.SelectNodes($".//*[local-name()='{local}']")!.Cast<XmlElement>();
    static XmlElement? Child(XmlNode n, string? local = null) => n.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => local == null || e.LocalName == local);
    static string Flat(XElement e) => e.ToString(SaveOptions.DisableFormatting);

    // New 15-digit number (protocol or receipt): prefix (type digit, state code, year) + counter; never holds "999",
    // which the callers take for a service failure.
    string Next(string prefix)
    {
        string s;
        do s = prefix + (++seq).ToString(new string('0', 15 - prefix.Length)); while (s.Contains("999"));
        return s;
    }
    static string Yy => DateTime.Now.ToString("yy");

    // ---------- SOAP ----------
    public (int, string, string, string) Soap(string text)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.LoadXml(text);
        var env = doc.DocumentElement!;
        XNamespace s = env.NamespaceURI;
        string type = env.NamespaceURI == S12 ? "application/soap+xml; charset=utf-8" : "text/xml; charset=utf-8";
        XElement Env(object? header, object body) => new(s + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", s.NamespaceName),
            new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
            new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
            header == null ? null : new XElement(s + "Header", header), new XElement(s + "Body", body));
        try
        {
            var msg = Child(Child(env, "Body")!) ?? throw new InvalidOperationException("empty SOAP body");
            if (msg.NamespaceURI == G.NamespaceName)
            {
                var (res, w) = Nfse(msg);
                return (200, type, "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Flat(Env(null, res)), w);
            }
            var req = Child(msg) ?? throw new InvalidOperationException("empty " + msg.LocalName);
            var (result, what) = req.LocalName switch
            {
                "consStatServ" => Status(req),
                "enviNFe" => EnviNFe(req),
                "consReciNFe" => Rec(req),
                "envEvento" => EnvEvento(req),
                "consSitNFe" => ConsSit(req),
                _ => throw new InvalidOperationException("unknown request " + req.LocalName)
            };
            XNamespace wsdl = msg.NamespaceURI;
            var reply = new XElement(wsdl + (wsdl.NamespaceName.EndsWith("NfeRetRecepcao2") ? "nfeRetRecepcao2Result" : "nfeResultMsg"), result);
            var cab = Child(env, "Header") is XmlElement h ? Child(h, "nfeCabecMsg") : null;
            return (200, type, "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Flat(Env(cab == null ? null : XElement.Parse(cab.OuterXml), reply)), what);
        }
        catch (Exception e)
        {
            object fault = env.NamespaceURI == S12
                ? new XElement(s + "Fault", new XElement(s + "Code", new XElement(s + "Value", "soap:Receiver")),
                    new XElement(s + "Reason", new XElement(s + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), e.Message)))
                : new XElement(s + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message));
            return (500, type, Flat(Env(null, fault)), "SOAP fault: " + e.Message);
        }
    }

    (XElement, string) Status(XmlElement r) =>
        (X("retConsStatServ", V("4.00"), X("tpAmb", T(r, "tpAmb")), X("verAplic", VerAplic), X("cStat", "107"),
            X("xMotivo", "Servico em Operacao"), X("cUF", T(r, "cUF")), X("dhRecbto", Now), X("tMed", "1")), "consStatServ 107");

    // Checks the enveloped signature that is a child of `parent` and references `id`. Null cStat = valid.
    static (string? cStat, string? xMotivo, string? digVal) Verify(XmlElement parent, string id)
    {
        var d = new XmlDocument { PreserveWhitespace = true };
        d.LoadXml(parent.OuterXml);
        var sig = d.DocumentElement!.ChildNodes.OfType<XmlElement>()
            .FirstOrDefault(e => e.LocalName == "Signature" && e.NamespaceURI == SignedXml.XmlDsigNamespaceUrl);
        if (sig == null) return ("290", "Rejeicao: Certificado Assinatura invalido (documento sem assinatura)", null);
        string? digVal = T(sig, "DigestValue");
        try
        {
            // CheckSignature() only verifies the signature with the key carried inside it; this
            // stub does not check the certificate's validity or chain, which the SEFAZ services
            // do.
            var sx = new SignedXml(d);
            sx.LoadXml(sig);
            if (id != "" && sx.SignedInfo!.References.Count == 1 && ((Reference)sx.SignedInfo.References[0]!).Uri == "#" + id && sx.CheckSignature())
                return (null, null, digVal);
        }
        catch (CryptographicException) { }
        return ("297", "Rejeicao: Assinatura difere do calculado", digVal);
    }

    // Authorises one NFe element (enviNFe and relay send): protNFe with cStat 100, 204, 290 or 297.
    XElement Authorise(XmlElement nfe)
    {
        var inf = Child(nfe, "infNFe");
        string id = inf?.GetAttribute("Id") ?? "", key = id.StartsWith("NFe") ? id[3..] : id;
        string tpAmb = T(inf, "tpAmb") ?? "", cUF = T(inf, "cUF") ?? (key.Length >= 2 ? key[..2] : "");
        // Apart from the signature and a repeated key, nothing in the note is checked in this stub
        // (no schema, issuer, values or dates), while the SEFAZ service rejects such faults with
        // their own codes.
        var (cStat, xMotivo, digVal) = Verify(nfe, id);
        if (cStat == null && notes.ContainsKey(key)) (cStat, xMotivo) = ("204", "Rejeicao: Duplicidade de NF-e");
        string? nProt = cStat == null ? Next("1" + cUF + Yy) : null;
        var prot = X("protNFe", V("4.00"), X("infProt", X("tpAmb", tpAmb), X("verAplic", VerAplic), X("chNFe", key),
            X("dhRecbto", Now), nProt == null ? null : X("nProt", nProt), digVal == null ? null : X("digVal", digVal),
            X("cStat", cStat ?? "100"), X("xMotivo", xMotivo ?? Ok100)));
        if (nProt != null) notes[key] = new Note { Key = key, CUF = cUF, NProt = nProt, Prot = prot, Xml = nfe.OuterXml };
        return prot;
    }

    static string Stat(XElement prot) => prot.Descendants(N + "cStat").First().Value;

    (XElement, string) EnviNFe(XmlElement r)
    {
        var nfes = r.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "NFe").ToList();
        var inf1 = nfes.Count > 0 ? Child(nfes[0], "infNFe") : null;
        string tpAmb = T(inf1, "tpAmb") ?? "", cUF = T(inf1, "cUF") ?? "";
        XElement Ret(string c, string m, object? more) => X("retEnviNFe", V("4.00"), X("tpAmb", tpAmb), X("verAplic", VerAplic),
            X("cStat", c), X("xMotivo", m), X("cUF", cUF), X("dhRecbto", Now), more);
        if (nfes.Count == 0) return (Ret("225", "Rejeicao: Falha no Schema XML do lote de NFe", null), "enviNFe 225 (no NFe)");
        // Notes are authorised at once even in asynchronous mode, so a later receipt query here
        // never answers 105 (batch in process), which the SEFAZ service can.
        var prots = nfes.Select(Authorise).ToList();
        string codes = string.Join(",", prots.Select(Stat));
        if (T(r, "indSinc") == "1") return (Ret("104", "Lote processado", prots), "enviNFe sync 104 notes " + codes);
        string nRec = Next(cUF + "1" + Yy);
        receipts[nRec] = (cUF, prots);
        return (Ret("103", "Lote recebido com sucesso", X("infRec", X("nRec", nRec), X("tMed", "1"))), $"enviNFe 103 nRec {nRec} notes {codes}");
    }

    // retConsReciNFe for a receipt. A number that is no receipt but the protocol of a kept note answers that note
    // (the NF-e send stores the protocol where the poll later reads the receipt).
    XElement Receipt(string nRec, string tpAmb, string? cUF, string versao)
    {
        if (!receipts.TryGetValue(nRec, out var rc) && notes.Values.FirstOrDefault(n => n.NProt == nRec) is Note n)
            rc = (n.CUF, new List<XElement> { n.Prot });
        bool found = rc.Prots != null;
        return X("retConsReciNFe", V(versao), X("tpAmb", tpAmb), X("verAplic", VerAplic), X("nRec", nRec),
            X("cStat", found ? "104" : "106"), X("xMotivo", found ? "Lote processado" : "Rejeicao: Recibo nao encontrado"),
            X("cUF", found ? rc.CUF : cUF ?? (nRec.Length == 15 ? nRec[..2] : "")), X("dhRecbto", Now), found ? rc.Prots : null);
    }

    (XElement, string) Rec(XmlElement r)
    {
        var cab = r.OwnerDocument.SelectSingleNode("//*[local-name()='nfeCabecMsg']");
        var ret = Receipt(T(r, "nRec") ?? "", T(r, "tpAmb") ?? "", T(cab, "cUF"), r.GetAttribute("versao") is { Length: > 0 } v ? v : "4.00");
        return (ret, $"consReciNFe {T(r, "nRec")} cStat {string.Join(",", ret.Descendants(N + "cStat").Select(e => e.Value))}");
    }

    // Cancels a kept note (event 110111): retEvento with 135, or 217 / 222 / 573.
    XElement Cancel(string key, string? nProtAut, string org, string tpAmb, string nSeq, XmlElement? evento, string? bad = null, string? badMsg = null)
    {
        notes.TryGetValue(key, out var note);
        // No cancellation deadline is checked in this stub; the SEFAZ service rejects a
        // cancellation made after the allowed time.
        var (c, m) = bad != null ? (bad, badMsg!)
            : note == null ? ("217", No217)
            : note.NProt != nProtAut ? ("222", "Rejeicao: Protocolo de Autorizacao de Uso difere do cadastrado")
            : note.Cancel != null ? ("573", "Rejeicao: Duplicidade de evento")
            : ("135", "Evento registrado e vinculado a NF-e");
        string? nProt = c == "135" ? Next("1" + note!.CUF + Yy) : null;
        var ret = X("retEvento", V("1.00"), X("infEvento", X("tpAmb", tpAmb), X("verAplic", VerAplic), X("cOrgao", org),
            X("cStat", c), X("xMotivo", m), X("chNFe", key), X("tpEvento", "110111"), nProt == null ? null : X("xEvento", "Cancelamento registrado"),
            X("nSeqEvento", nSeq), X("dhRegEvento", Now), nProt == null ? null : X("nProt", nProt)));
        if (nProt != null) note!.Cancel = X("procEventoNFe", V("1.00"), evento == null ? null : XElement.Parse(evento.OuterXml), ret);
        return ret;
    }

    (XElement, string) EnvEvento(XmlElement r)
    {
        var rets = new List<XElement>();
        foreach (var ev in r.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "evento"))
        {
            var inf = Child(ev, "infEvento");
            var (bad, badMsg, _) = Verify(ev, inf?.GetAttribute("Id") ?? "");
            if (bad == null && T(inf, "tpEvento") != "110111") (bad, badMsg) = ("491", "Rejeicao: O tpEvento informado invalido");
            rets.Add(Cancel(T(inf, "chNFe") ?? "", T(inf, "nProt"), T(inf, "cOrgao") ?? "", T(inf, "tpAmb") ?? "", T(inf, "nSeqEvento") ?? "1", ev, bad, badMsg));
        }
        var first = Child(Child(r, "evento") ?? r, "infEvento");
        bool any = rets.Count > 0;
        var ret = X("retEnvEvento", V("1.00"), X("idLote", T(r, "idLote")), X("tpAmb", T(first, "tpAmb")), X("verAplic", VerAplic),
            X("cOrgao", T(first, "cOrgao")), X("cStat", any ? "128" : "225"), X("xMotivo", any ? "Lote de Evento Processado" : "Rejeicao: Falha no Schema XML"), rets);
        return (ret, "envEvento " + (any ? "128 events " + string.Join(",", rets.Select(Stat)) : "225"));
    }

    (XElement, string) ConsSit(XmlElement r)
    {
        string key = T(r, "chNFe") ?? "";
        notes.TryGetValue(key, out var n);
        var (c, m) = n == null ? ("217", No217) : n.Cancel != null ? ("101", "Cancelamento de NF-e homologado") : ("100", Ok100);
        return (X("retConsSitNFe", V("4.00"), X("tpAmb", T(r, "tpAmb")), X("verAplic", VerAplic), X("cStat", c), X("xMotivo", m),
            X("cUF", n?.CUF ?? (key.Length >= 2 ? key[..2] : "")), X("dhRecbto", Now), X("chNFe", key), n?.Prot, n?.Cancel), $"consSitNFe {key} {c}");
    }

    // ---------- vendor relay (form posts to .../sendnfe41.aspx) ----------
    public (string, string) Relay(IFormCollection f)
    {
        string F(string k) => f[k].ToString();
        // Hand-built forms leave '+' of Base64 unencoded, which the form decoding turns into ' '.
        XmlDocument Decode(string b64)
        {
            var d = new XmlDocument { PreserveWhitespace = true };
            d.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(b64.Replace(' ', '+'))).TrimStart('\uFEFF'));
            return d;
        }
        switch (F("metodo").ToUpperInvariant())
        {
            case "CONSULTAR":
            {
                string nRec = F("recibo"), tpAmb = F("ambiente");
                if (nRec == "" || tpAmb == "")
                    try { var q = Decode(F("xml")); if (nRec == "") nRec = T(q, "nRec") ?? ""; if (tpAmb == "") tpAmb = T(q, "tpAmb") ?? ""; } catch (Exception) { }
                var ret = Receipt(nRec, tpAmb, null, "4.00");
                return (Convert.ToBase64String(Encoding.UTF8.GetBytes(Flat(ret))),
                    $"relay CONSULTAR {nRec} cStat {string.Join(",", ret.Descendants(N + "cStat").Select(e => e.Value))}");
            }
            case "CANCELAR":
            {
                string key = F("chavenfe").Replace("NFe", "").Trim();
                var inf = Cancel(key, F("protocolo").Trim(), notes.TryGetValue(key, out var n) ? n.CUF : "", F("ambiente"), "1", null).Element(N + "infEvento")!;
                string c = inf.Element(N + "cStat")!.Value, m = inf.Element(N + "xMotivo")!.Value;
                return (c == "135" ? $"RETORNO_SUCESSO:{c};{m};{inf.Element(N + "nProt")!.Value};{inf.Element(N + "dhRegEvento")!.Value}" : $"ERRO:{c};{m}",
                    $"relay CANCELAR {key} {c}");
            }
            default:
            {
                XmlElement? nfe;
                try { nfe = All(Decode(F("xml")), "NFe").FirstOrDefault(); } catch (Exception) { nfe = null; }
                if (nfe == null) return ("ERRO:225;Rejeicao: Falha no Schema XML (xml ausente ou invalido)", "relay send 225");
                var inf = Authorise(nfe).Element(N + "infProt")!;
                string c = inf.Element(N + "cStat")!.Value, m = inf.Element(N + "xMotivo")!.Value, key = inf.Element(N + "chNFe")!.Value;
                if (c != "100") return ($"ERRO:{c};{m}", $"relay send {key} {c}");
                string cUF = notes[key].CUF, nRec = Next(cUF + "1" + Yy);
                receipts[nRec] = (cUF, new List<XElement> { notes[key].Prot });
                return ($"RETORNO_SUCESSO:{c};{m};{inf.Element(N + "nProt")!.Value};{inf.Element(N + "dhRecbto")!.Value};{nRec}",
                    $"relay send {key} 100 nRec {nRec}");
            }
        }
    }

    // ---------- city NFS-e service ----------
    (XElement, string) Nfse(XmlElement msg)
    {
        string fn = msg.LocalName, now = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        XElement R(params object?[] c) => Gx(fn + "Response", Gx(fn + "Result", c));
        XElement Err(string cod, string m, string cor) =>
            R(Gx("ListaMensagemRetorno", Gx("MensagemRetorno", Gx("Codigo", cod), Gx("Mensagem", m), Gx("Correcao", cor))));
        string prot = T(msg, "Protocolo") ?? "";
        batches.TryGetValue(prot, out var b);
        switch (fn)
        {
            case "RecepcionarLoteRps":
                var rps = All(msg, "Rps").ToList();
                if (rps.Count == 0) return (Err("E18", "Lote sem RPS", "Informe ao menos um RPS em ListaRps"), "RecepcionarLoteRps rejected (no Rps)");
                b = new Batch { Lote = T(msg, "NumeroLote") ?? "", Received = now };
                foreach (var r in rps)
                {
                    var id = All(r, "IdentificacaoRps").FirstOrDefault();
                    b.Rps.Add(new[] { T(id, "Numero"), T(id, "Serie"), T(id, "Tipo"), DateTime.Now.ToString("yyyy") + (++nfseSeq).ToString("000000") });
                }
                prot = DateTime.Now.ToString("yyyyMMdd") + (++seq).ToString("0000000");
                batches[prot] = b;
                return (R(Gx("NumeroLote", b.Lote), Gx("DataRecebimento", now), Gx("Protocolo", prot)), $"RecepcionarLoteRps lote {b.Lote} protocolo {prot} rps {rps.Count}");
            case "ConsultarLoteRps":
                if (b == null) return (Err("E4", "Lote nao encontrado para o protocolo " + prot, "Confira o numero do protocolo informado"), $"ConsultarLoteRps {prot} unknown");
                var list = b.Rps.Select(x => Gx("CompNfse",
                    Gx("Nfse", Gx("InfNfse", Gx("Numero", x[3]), Gx("CodigoVerificacao", Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(prot + "/" + x[3])))[..8]),
                        Gx("DataEmissao", b.Received), Gx("IdentificacaoRps", Gx("Numero", x[0]), Gx("Serie", x[1]), Gx("Tipo", x[2])))),
                    b.CancelledAt == "" ? null : Gx("NfseCancelamento", Gx("Confirmacao", Gx("DataHora", b.CancelledAt)))));
                return (R(Gx("ListaNfse", list)), $"ConsultarLoteRps {prot} nfse {b.Rps.Count}{(b.CancelledAt == "" ? "" : " cancelled")}");
            case "CancelarLoteRps":
                if (b == null) return (Err("E4", "Lote nao encontrado para o protocolo " + prot, "Confira o numero do protocolo informado"), $"CancelarLoteRps {prot} unknown");
                if (b.CancelledAt != "") return (Err("E79", "Lote ja cancelado em " + b.CancelledAt, "Nenhuma acao necessaria"), $"CancelarLoteRps {prot} already cancelled");
                b.CancelledAt = now;
                string cprot = DateTime.Now.ToString("yyyyMMdd") + (++seq).ToString("0000000");
                return (R(Gx("Protocolo", cprot), Gx("DataHora", now)), $"CancelarLoteRps {prot} cancelled, protocolo {cprot}");
            default:
                throw new InvalidOperationException("unknown NFS-e function " + fn);
        }
    }
}
