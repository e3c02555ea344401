/*
 * Event data for one command call. The command id, the input and the request flag are fixed at
 * construction. OutParam is the only writable slot, so a handler can hand its answer back through
 * the same object it was given.
 */
using System;

namespace PriveLix.VS.Interface
{
    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(int commandId,
                                object inParam,
                                bool isRequest )
        {
            this.commandId = commandId;
            this.inParam = inParam;
            this.isRequest = isRequest;
        }

        public int CommandId { get { return commandId; } }
        public object InParam { get { return inParam; } }
        public bool IsRequest { get { return isRequest; } }
        public object OutParam { get { return outParam; } set { outParam = value; } }

        private object outParam;
        private readonly object inParam;
        private readonly bool isRequest;
        private readonly int commandId;
    }
}
