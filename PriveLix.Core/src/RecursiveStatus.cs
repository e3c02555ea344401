/*
 * Holds one entry of a recursive status result: a relative path with its raw and edited status,
 * kept in public mutable fields.
 */
namespace PriveLix.Core {
    public class RecursiveStatus {
        public string RelativePath;
        public RawStatus RawStatus;
        public EditedStatus EditedStatus;

        public RecursiveStatus(string relativePath, RawStatus status, EditedStatus editedStatus) {
            RelativePath = relativePath;
            RawStatus = status;
            EditedStatus = editedStatus;
        }
    }
}
