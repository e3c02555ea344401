/*
 * Matches a property name. A null or empty PropertyName means every property changed, so it
 * matches any name; otherwise the comparison is ordinal.
 */
using System;
using System.ComponentModel;

namespace PriveLix.Utils
{
    public static class PropertyChangedEventArgsExtensions
    {
        public static Boolean MatchProperty(this PropertyChangedEventArgs args, String propertyName)
        {
            return String.IsNullOrEmpty(args.PropertyName) ||
                   String.Equals(args.PropertyName, propertyName);
        }
    }
}
