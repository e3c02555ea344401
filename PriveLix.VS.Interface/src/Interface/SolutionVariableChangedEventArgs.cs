using System;

namespace PriveLix.VS.Interface {
  /// <summary>
  /// The <see cref="SolutionVariableChangedEventArgs"/> class provides
  /// data for a solution variable change notification.
  /// </summary>
  public class SolutionVariableChangedEventArgs : EventArgs {

    private string variableName;
    private string oldValue;
    private string newValue;

    /// <summary>
    /// Initializes a new instance of the <see cref="SolutionVariableChangedEventArgs"/> class.
    /// </summary>
    /// <param name="variableName">Name of the variable.</param>
    /// <param name="oldValue">The old value.</param>
    /// <param name="newValue">The new value.</param>
    public SolutionVariableChangedEventArgs(string variableName, string oldValue, string newValue) {
      this.variableName = variableName;
      this.oldValue = oldValue;
      this.newValue = newValue;
    }

    /// <summary>
    /// Gets the name of the variable that was changed.
    /// </summary>
    /// <value>The name of the variable.</value>
    public string VariableName {
      get { return variableName; }
    }

    /// <summary>
    /// Gets the old value of the variable.
    /// </summary>
    /// <value>The old value.</value>
    public string OldValue {
      get { return oldValue; }
    }

    /// <summary>
    /// Gets the new value of the variable.
    /// </summary>
    /// <value>The new value.</value>
    public string NewValue {
      get { return newValue; }
    }
  }
}
