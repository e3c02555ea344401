/*
 * Raises a plain or generic event handler only when it is not null. The handler arrives as a
 * parameter, so the delegate that is checked is the same one that is invoked.
 */
using System;

namespace PriveLix.Utils
{
    public static class EventHandlerExtensions
    {
        public static void InvokeSafe(this EventHandler handler, Object sender, EventArgs e)
        {
            if (handler != null)
                handler(sender, e);
        }

        public static void InvokeSafe<T>(this EventHandler<T> handler, Object sender, T e)
        {
            if (handler != null)
                handler(sender, e);
        }
    }
}
