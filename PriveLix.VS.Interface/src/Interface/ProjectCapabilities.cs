/*
 * A case-insensitive, sorted set of project capability names, built from an argument list or a
 * space-separated string. It answers membership tests and enumerates the names in
 * ordinal-ignore-case order.
 */
namespace PriveLix.VS.Interface {
  using System;
  using System.Collections;
  using System.Collections.Generic;

  public class ProjectCapabilities : IEnumerable<string> {
    readonly SortedSet<string> capabilities;

    public ProjectCapabilities(params string[] capabilities) {
      this.capabilities = new SortedSet<string>(capabilities, StringComparer.OrdinalIgnoreCase);
    }

    public static ProjectCapabilities FromCapabilityString(string capStr) {
      // Splits only on spaces and drops empty entries, and capStr must be non-null. For example,
      // "CSharp  Managed csharp" gives three parts, but the set holds two names because CSharp and
      // csharp compare equal.
      var capArray = capStr.Split([' '], StringSplitOptions.RemoveEmptyEntries);
      return new ProjectCapabilities(capArray);
    }

    public bool HasCapability(string capability)
      => capabilities.Contains(capability);

    public IEnumerator<string> GetEnumerator()
      => capabilities.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator()
      => capabilities.GetEnumerator();
  }
}
