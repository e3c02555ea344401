namespace PriveLix.VS.Interop
{
  public delegate void StatusBarIconClickHandler(int iconId, StatusBarIconMsgType msg, int x, int y);

  /// <summary>
  ///     Type of mouse click message for a clickable status bar icon.
  /// </summary>
  public enum StatusBarIconMsgType : uint
  {
    /// <summary>Sent when user clicks once on a status bar icon</summary>
    LEFT_CLICK = 4294967294, // 0xFFFFFFFE
    /// <summary>Sent when user double-clicks a status bar icon</summary>
    LEFT_DBL_CLICK = 4294967293, // 0xFFFFFFFD
    /// <summary>Sent when a user right-clicks a status bar icon</summary>
    RIGHT_CLICK = 4294967291, // 0xFFFFFFFB
    /// <summary>Sent when a user right-double-clicks a status bar icon.</summary>
    RIGHT_DBL_CLICK = 4294967290, // 0xFFFFFFFA
  }
}
