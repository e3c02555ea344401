/*
 * Conflict kinds an info bar can show: Text, Prop, Tree or Generic.
 */
namespace PriveLix.VS.Interface {
  public enum ConflictInfoBarKind {
    Text,
    Prop,
    Tree,
    Generic
  }
}
