using System;

namespace PriveLix.Utils
{
    /// <summary>
    /// Marks a field whose state a class's invariants rest on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class AssertableAttribute : Attribute
    {
    }
}
