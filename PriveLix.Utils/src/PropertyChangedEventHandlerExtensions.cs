/*
 * Raises PropertyChanged with new event args for the given name, and does nothing when there are
 * no subscribers.
 */
using System;
using System.ComponentModel;

namespace PriveLix.Utils
{
    public static class PropertyChangedEventHandlerExtensions
    {
        public static void Invoke(this PropertyChangedEventHandler propertyChanged, Object sender, String propertyName)
        {
            if (propertyChanged != null)
                propertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }
    }
}
