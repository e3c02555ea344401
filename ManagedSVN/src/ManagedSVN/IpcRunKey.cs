/*
 * Holds a fixed key string as a constant, which C# copies into each caller at compile time.
 */
namespace ManagedSVN
{
    internal static class IpcRunKey
    {
        public const string Value = "64TEBS0Q0RP4727CML2E11";
    }
}
