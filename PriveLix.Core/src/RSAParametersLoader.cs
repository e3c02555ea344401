/*
 * Reads an RSA public key kept as an embedded resource in the XML form that
 * RSA.ToXmlString(false) writes (<RSAKeyValue><Modulus/><Exponent/></RSAKeyValue>).
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace PriveLix.Core {
    public static class RSAParametersLoader {
        public static RSAParameters LoadFromResource(Assembly assembly, string resourceName) {
            using (Stream stream = assembly.GetManifestResourceStream(resourceName)) {
                // A resource name that doesn't match gives a null stream; the error names the
                // resource that was looked up.
                if (stream == null)
                    throw new InvalidOperationException(String.Format("Resource '{0}' is not found.", resourceName));

                using (StreamReader reader = new StreamReader(stream))
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()) {
                    // Keeps the temporary provider's key out of the key container, so loading
                    // leaves no persisted key behind.
                    rsa.PersistKeyInCsp = false;
                    rsa.FromXmlString(reader.ReadToEnd());
                    // Passing false exports only the public part (modulus and exponent), even if
                    // the XML also holds private fields.
                    return rsa.ExportParameters(false);
                }
            }
        }
    }
}
