namespace PriveLix.VS.Interface {

  /// <summary>
  /// The <see cref="TextView"/> class represents a text view.
  /// </summary>
  public class TextView {

    /// <summary>
    /// The underlying internal text view object.
    /// </summary>
    public readonly object Internal;

    /// <summary>
    /// Initializes a new instance of the <see cref="TextView"/> class.
    /// </summary>
    public TextView() {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TextView"/> class.
    /// </summary>
    /// <param name="internalObject">The underlying internal text view object.</param>
    public TextView(object internalObject) {
      Internal = internalObject;
    }

  }

}
