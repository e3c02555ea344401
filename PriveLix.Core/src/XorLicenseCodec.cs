/*
 * Hides the license bytes from plain sight by XOR with a repeating pad; encoding and decoding are
 * the same operation.
 */
namespace PriveLix.Core {
    public class XorLicenseCodec : Controller.BasicLicenseCodec {
        private static readonly byte[] Pad = System.Text.Encoding.ASCII.GetBytes("PriveLix");

        public override byte[] Encode(byte[] data) {
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
                result[i] = (byte)(data[i] ^ Pad[i % Pad.Length]);
            return result;
        }

        public override byte[] Decode(byte[] data) {
            return Encode(data);
        }
    }
}
