/*
 * Exposes an editor property bag through IAttachedProperties, so callers can keep per-buffer
 * objects without using the editor types themselves.
 */
using System;
using Microsoft.VisualStudio.Utilities;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    /// <summary>
    /// The editor buffer's property bag seen through IAttachedProperties.
    /// </summary>
    internal class AttachedPropertiesAdapter : IAttachedProperties
    {
        private readonly PropertyCollection properties;

        public AttachedPropertiesAdapter(PropertyCollection properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// The creator runs only when the key is absent. Its result is stored under that key, so
        /// later calls with the same key return the same object.
        /// </summary>
        public T GetOrCreateSingletonProperty<T>(object key, Func<T> creator) where T : class
        {
            return this.properties.GetOrCreateSingletonProperty(key, creator);
        }
    }
}
