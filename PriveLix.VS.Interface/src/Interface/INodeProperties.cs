/*
 * What the host knows about a node it reports in a nodes event: whether it is a directory or a
 * special file, the hierarchy flags of its item, and the type GUIDs and capabilities of the item
 * and its project. A value the host cannot read is null.
 */
namespace PriveLix.VS.Interface {
  using System;

  public interface INodeProperties {
    bool IsDir { get; }
    bool IsSpecialFile { get; }
    bool? IsHiddenItem { get; }
    bool? IsLinkFile { get; }
    bool? IsNonMemberItem { get; }
    bool? IsSharedItem { get; }
    bool? IsSharedFolder { get; }
    Guid? ItemTypeGuid { get; }
    Guid? ProjectTypeGuid { get; }
    ProjectCapabilities ProjectCapabilities { get; }
  }
}
