/*
 * Declares the byte-array encoding contract used by KeyGenerator.
 */
namespace Controller
{
	public interface IEncoder
	{
		byte[] Encode(byte[] data);
	}
}
