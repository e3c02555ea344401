/*
 * Conflict kinds an info bar can show: Text, Prop, Tree or Generic.
 */
namespace PriveLix.VS.Interface {
  public enum ConflictInfoBarKind {
    Text,
    Prop,
    Tree,
    Generic,

    // Other names the callers use for the same kinds.
    TextConflict = Text,
    Property = Prop,
    PropertyConflict = Prop,
    TreeConflict = Tree,

    // A conflict of a deprecated kind; the host shows its default bar for it.
    Disabled = 4
  }
}
