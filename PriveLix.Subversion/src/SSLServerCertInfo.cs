/*
 * Immutable text details of an SSL server certificate: host name, fingerprint, validity bounds,
 * issuer distinguished name and the certificate in ASCII form.
 */
namespace PriveLix.Subversion
{
    public sealed record SSLServerCertInfo
    {
        public string Hostname { get; }
        public string FingerPrint { get; }
        /// <summary>
        /// Validity bounds are stored as unparsed strings, so comparing dates means parsing them
        /// first.
        /// </summary>
        public string ValidFrom { get; }
        public string ValidUntil { get; }
        public string IssuerDName { get; }
        public string AsciiCert { get; }

        public SSLServerCertInfo(
            string hostname, 
            string fingerPrint, 
            string validFrom, 
            string validUntil, 
            string issuerDName, 
            string asciiCert)
        {
            Hostname = hostname;
            FingerPrint = fingerPrint;
            ValidFrom = validFrom;
            ValidUntil = validUntil;
            IssuerDName = issuerDName;
            AsciiCert = asciiCert;
        }
    }
}
