namespace PriveLix.VS.Interface {
  /// <summary>
  /// A delegate type for handling solution variable change notifications.
  /// </summary>
  public delegate void SolutionVariableChangedEventHandler(object sender, SolutionVariableChangedEventArgs e);
}
