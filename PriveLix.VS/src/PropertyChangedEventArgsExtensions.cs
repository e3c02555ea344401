/*
 * Tests whether a property-change notification applies to a given property. A null or empty name,
 * which means all properties changed, matches any name.
 */
using System.ComponentModel;

namespace PriveLix.VS
{
    static class PropertyChangedEventArgsExtensions
    {
        internal static bool MatchProperty(this PropertyChangedEventArgs args, string propertyName)
        {
            return string.IsNullOrEmpty(args.PropertyName) ||
                   string.Equals(args.PropertyName, propertyName);
        }
    }
}
