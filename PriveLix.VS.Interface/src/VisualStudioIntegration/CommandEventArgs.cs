/*
 * Carries a numeric command identifier to two kinds of handler: one that runs the command, and one
 * that reports whether the command is available, as a CommandStatus.
 */
using System;

namespace VisualStudioIntegration
{
    public class CommandEventArgs : EventArgs
    {
        private readonly int commandId;

        public CommandEventArgs(int commandId)
        {
            this.commandId = commandId;
        }

        public int CommandId
        {
            get { return this.commandId; }
        }
    }

    public enum CommandStatus
    {
        /// <summary>
        /// Enabled is zero, so a default CommandStatus value means enabled.
        /// </summary>
        Enabled = 0,
        Disabled = 1,
        Invisible = 2,
        UnSupported = 3,
    }

    public delegate void CommandExecEventHandler(object sender, CommandEventArgs e);
    /// <summary>
    /// This handler returns a value, so if several handlers subscribe, a plain invocation yields
    /// only the last handler's status.
    /// </summary>
    public delegate CommandStatus CommandQueryStatusEventHandler(object sender, CommandEventArgs e);
}
