using System.Security.Cryptography.X509Certificates;

namespace AssinaXML
{
    /// <summary>
    /// Finds the signing certificate in the current user's personal ("My") store.
    /// </summary>
    public class Certificado
    {
        /// <summary>
        /// Returns the first certificate with a private key whose subject contains nome (any
        /// such certificate when nome is empty), or null when the store has none.
        /// </summary>
        public X509Certificate2 BuscaNome(string nome)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
            try
            {
                foreach (X509Certificate2 cert in store.Certificates)
                {
                    if (cert.HasPrivateKey && cert.Subject.Contains(nome))
                    {
                        return cert;
                    }
                }
                return null;
            }
            finally
            {
                store.Close();
            }
        }
    }
}
