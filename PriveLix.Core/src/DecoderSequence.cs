/*
 * A decode-only MultipleLicenseCodec: the decoders are listed in the order their encoders ran and
 * are undone last step first.
 */
namespace PriveLix.Core {
    public class DecoderSequence : Controller.Licensing.MultipleLicenseCodec {
        public DecoderSequence(IDecoder[] decoders)
            : base(new IEncoder[0], decoders) {
        }
    }
}
