/*
 * Declares a contract for turning an input byte array into encoded bytes.
 */
namespace PriveLix.Core {
    public interface IEncoder {
        byte[] Encode(byte[] data);
    }
}
