/*
 * Event data with no fields; raising the event is itself the whole message.
 */
using System;

namespace PriveLix.VS.Interface
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs()
        {
        }
    }
}
