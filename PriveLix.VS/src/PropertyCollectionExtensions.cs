using System;
using System.Windows;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;

namespace PriveLix.VS
{
    static class PropertyCollectionExtensions
    {
        /// <summary>
        /// Get or create singleton property.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="properties">The properties.</param>
        /// <param name="createFunc">The create function.</param>
        /// <param name="createdNew">true if created new.</param>
        /// <returns>The singleton property.</returns>
        public static T GetOrCreateSingletonProperty<T>(this PropertyCollection properties, Func<T> createFunc, out bool createdNew) where T : class
        {
            T created = default(T);
            T result = properties.GetOrCreateSingletonProperty<T>(() =>
                {
                    created = createFunc.Invoke();
                    return created;
                });

            createdNew = object.ReferenceEquals(created, result);

            return result;
        }
    }
}
