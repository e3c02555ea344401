/*
 * Event data that carries which kind of add operation is happening, either an existing file or a
 * new file.
 */
using System;

namespace PriveLix.VS.Interface
{
    public class AddItemEventArgs : EventArgs
    {
        public AddType addType;

        public AddItemEventArgs( AddType addType )
        {
            this.addType = addType;
        }
    }
}
