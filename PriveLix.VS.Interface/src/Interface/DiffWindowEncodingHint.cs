/*
 * Whether a diff window should use the right or left document's encoding, or neither.
 */
namespace PriveLix.VS.Interface {
  public enum DiffWindowEncodingHint {
    None,
    UseRightDocEncoding,
    UseLeftDocEncoding
  }
}
