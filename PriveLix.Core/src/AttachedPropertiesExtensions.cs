/*
 * Typed shortcut that uses typeof(T) as the key, so every caller asking for the same T goes
 * through the same key and creator signature.
 */
using System;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    internal static class AttachedPropertiesExtensions
    {
        public static T GetOrCreateSingletonProperty<T>(this IAttachedProperties properties, Func<T> creator) where T : class
        {
            return properties.GetOrCreateSingletonProperty(typeof(T), creator);
        }
    }}
