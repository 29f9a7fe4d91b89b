namespace AssinaXML.NFERetAutorizacao4SP
{
    /// <summary>
    /// Client of the state tax service NFeRetAutorizacao4 as São Paulo serves it: the same
    /// calls as AssinaXML.NFeRetAutorizacao4.NFeRetAutorizacao4.
    /// </summary>
    public class NFeRetAutorizacao4 : AssinaXML.NFeRetAutorizacao4.NFeRetAutorizacao4
    {
    }
}
