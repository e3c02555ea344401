/*
 * Verifies a signed license: the data is the payload followed by its RSA signature (SHA-256,
 * PKCS#1 v1.5) as long as the key's modulus. Decode returns the payload when the signature
 * verifies against the public key and throws LicensingException otherwise. It holds only the
 * public key, so it cannot sign.
 */
using System;
using System.Security.Cryptography;
using Controller.Licensing;

namespace PriveLix.Core {
    public class RSALicenseCodec : IDecoder {
        private readonly RSAParameters publicKey;

        public RSALicenseCodec(RSAParameters publicKey) {
            this.publicKey = publicKey;
        }

        public byte[] Decode(byte[] data) {
            int signatureLength = this.publicKey.Modulus.Length;
            if (data == null || data.Length <= signatureLength)
                throw new LicensingException("License data is too short.");

            byte[] payload = new byte[data.Length - signatureLength];
            byte[] signature = new byte[signatureLength];
            Array.Copy(data, 0, payload, 0, payload.Length);
            Array.Copy(data, payload.Length, signature, 0, signatureLength);

            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()) {
                rsa.PersistKeyInCsp = false;
                rsa.ImportParameters(this.publicKey);
                if (!rsa.VerifyData(payload, "SHA256", signature))
                    throw new LicensingException("License signature is not valid.");
            }
            return payload;
        }
    }
}
