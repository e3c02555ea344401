/*
 * Declares a contract for turning an input byte array into decoded bytes.
 */
namespace PriveLix.Core {
    public interface IDecoder {
        byte[] Decode(byte[] data);
    }
}
