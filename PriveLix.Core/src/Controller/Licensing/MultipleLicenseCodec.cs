/*
 * Chains codecs: Encode passes the data through the encoders in array order, each taking the
 * previous output, and Decode runs the decoders in reverse order, so matching pairs are undone
 * last step first.
 */
using PriveLix.Core;

namespace Controller.Licensing
{   
    public class MultipleLicenseCodec : BasicLicenseCodec
    {
        IEncoder[] encoders;
        IDecoder[] decoders;

        public MultipleLicenseCodec(IEncoder[] encoders, IDecoder[] decoders)
        {
            this.encoders = encoders;
            this.decoders = decoders;
        }
        
        public override byte [] Encode(byte[] data)
        {
            // With an empty encoder array the input array itself is returned.
            byte[] result = data;
            for (int i = 0; i < encoders.Length; i++)   
                result = encoders[i].Encode(result);
            return result;
        }
        
        public override byte[] Decode(byte[] data)
        {
            byte[] result = data;
            for (int i = decoders.Length - 1; i >= 0; --i)    
                result = decoders[i].Decode(result);
            
            return result;
        } 
    }
}
