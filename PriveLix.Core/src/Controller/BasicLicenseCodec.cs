/*
 * Combines IEncoder and IDecoder so one object both encodes and decodes license bytes.
 */
using PriveLix.Core;

namespace Controller
{    
    public abstract class BasicLicenseCodec: IEncoder, IDecoder
    {
        public abstract byte [] Encode(byte[] data);
        public abstract byte[] Decode(byte[] data);
    }
}
