/*
 * Result of getting a solution: the WcRoot path and the list of solution paths, both stored
 * exactly as passed to the constructor.
 */
namespace PriveLix.VS.Interface {
  using System.Collections.Generic;

  public class GetSolutionResult {
    public string WcRoot { get; }

    public IReadOnlyList<string> Solutions { get; }

    public GetSolutionResult(string wcRoot, IReadOnlyList<string> solutions) {
      WcRoot = wcRoot;
      Solutions = solutions;
    }
  }
}
