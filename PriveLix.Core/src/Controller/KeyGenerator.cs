/*
 * Turns license information into a key by serializing it to bytes, encoding them with Encoder,
 * converting the result to a key string and then formatting it. Encoder must be set before
 * GenerateKey is called.
 */
using Controller.Licensing;
using PriveLix.Core;

namespace Controller
{
	public class KeyGenerator
	{
		private IEncoder encoder;

		public IEncoder Encoder
		{
			get{return encoder;}
			set{encoder = value;}
		}

		public string GenerateKey(LicenseInformation information)
		{
			byte[] infoData = LicenseInformation.InfoToByteArray(information);
			byte[] encoded = encoder.Encode(infoData);
			string key = LicenseConverter.LicenseToKey(encoded);
			string formatted = KeyStringFormatter.FormatKey(key);
			return formatted;
		}
	}
}
