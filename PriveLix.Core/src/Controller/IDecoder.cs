/*
 * Declares a byte-array decoding contract used for license data.
 */
namespace Controller
{
	public interface IDecoder
	{
		byte[] Decode(byte[] data);
	}
}
