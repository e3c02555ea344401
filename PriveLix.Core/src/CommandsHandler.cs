/*
 * Maps integer command ids to handler objects. Status, text, execute and license queries for an id
 * are forwarded to the handler registered under it. AddCommand wraps a single
 * IVisualStudioCommand. AddCombobox binds one combobox to two ids: one for its editable text and
 * one for its drop-down list. Every query looks the id up in the same table. An id with no handler
 * gets a neutral answer (a default state, empty text, not licensed), and Exec only logs an error.
 */
using System;
using System.Collections;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{

    public class CommandsHandler
    {
        /// <summary>
        /// An unregistered id yields a default-constructed CommandState instead of an exception, so
        /// queries for unknown ids are harmless.
        /// </summary>
        public CommandState QueryStatus(int commandId)
        {
            IHandler handler = GetHandler(commandId);
            if (handler == null)
            {
                return new CommandState();
            }
            return handler.QueryStatus();
        }

        public String QueryText(int commandId)
        {
            IHandler handler = GetHandler(commandId);
            if (handler == null)
            {
                return String.Empty;
            }
            return handler.QueryText();
        }

        public void Exec(CommandEventArgs e)
        {
            IHandler handler = GetHandler(e.CommandId);
            if (handler == null)
            {
                Log.Error("Command {0} is not supported by {1}", e.CommandId, "PriveLix");
                return;
            }
            handler.Exec(e);
        }

        public bool IsLicensed(int commandId)
        {
            IHandler handler = GetHandler(commandId);
            if (handler == null)
            {
                return false;
            }
            return handler.IsLicensed();
        }

        public IVisualStudioCommand GetCommand(int commandId)
        {
            // The cast is to the concrete CommandHandler, so ids registered through AddCombobox
            // return null here just like unknown ids.
            var handler = handlers[commandId] as CommandHandler;
            if (handler == null)
            {
                return null;
            }
            return handler.Command;
        }

        public void AddCommand(int commandId, IVisualStudioCommand command)
        {
            // Hashtable.Add throws ArgumentException when the id is already present. An id can
            // therefore be registered only once; a second registration fails instead of replacing
            // the first.
            handlers.Add(commandId, new CommandHandler(command));
        }

        /// <summary>
        /// Both handlers wrap the same combobox object, so the text set through the edit id and the
        /// list read through the list id come from one instance.
        /// </summary>
        public void AddCombobox(int editCommandId, int listCommandId, IVisualStudioCombobox combobox)
        {
            handlers.Add(editCommandId, new ComboboxTextHandler(combobox));
            handlers.Add(listCommandId, new ComboboxDropListHandler(combobox));
        }

        private IHandler GetHandler(int commandId)
        {
            // The Hashtable indexer returns null for a missing key and the as-cast keeps that
            // null. Every public method except GetCommand relies on this null check.
            return handlers[commandId] as IHandler;
        }

        /// <summary>
        /// Keys are boxed ints. 100 is only the initial capacity, and the table grows past it.
        /// </summary>
        private readonly Hashtable handlers = new Hashtable(100);

        private interface IHandler
        {
            CommandState QueryStatus();

            void Exec(CommandEventArgs e);

            bool IsLicensed();

            String QueryText();
        }

        private class CommandHandler : IHandler
        {
            private readonly IVisualStudioCommand command;

            public CommandHandler(IVisualStudioCommand command)
            {
                this.command = command;
            }

            public IVisualStudioCommand Command
            {
                get { return command; }
            }

            public CommandState QueryStatus()
            {
                // The command's status is paired with its latched flag; the combobox handlers
                // below always pass false instead.
                return new CommandState(command.GetStatus(), command.IsLatched());
            }

            public void Exec(CommandEventArgs e)
            {
                command.Exec();
            }

            public bool IsLicensed()
            {
                return command.IsLicensed();
            }


            public String QueryText()
            {
                return command.GetText();
            }
        }

        private class ComboboxTextHandler : IHandler
        {
            private readonly IVisualStudioCombobox combobox;

            public ComboboxTextHandler(IVisualStudioCombobox combobox)
            {
                this.combobox = combobox;
            }

            public CommandState QueryStatus()
            {
                return new CommandState(combobox.GetStatus(), false);
            }

            /// <summary>
            /// One call may both write and read. A non-null InParam is cast to String and set as
            /// the text, and when the event is a request the current text is returned in OutParam.
            /// A non-string InParam makes the cast throw InvalidCastException.
            /// </summary>
            public void Exec(CommandEventArgs e)
            {
                if (e.InParam != null)
                {
                    combobox.SetText((String)e.InParam);
                }
                if (e.IsRequest)
                {
                    e.OutParam = combobox.GetText();
                }
            }

            /// <summary>
            /// Combobox ids always report unlicensed, so IsLicensed returns false for both ids
            /// added by AddCombobox.
            /// </summary>
            public bool IsLicensed()
            {
                return false;
            }


            public String QueryText()
            {
                return String.Empty;
            }
        }
        
        private class ComboboxDropListHandler : IHandler
        {
            private readonly IVisualStudioCombobox combobox;

            public ComboboxDropListHandler(IVisualStudioCombobox combobox)
            {
                this.combobox = combobox;
            }

            public CommandState QueryStatus()
            {
                return new CommandState(combobox.GetStatus(), false);
            }

            public void Exec(CommandEventArgs e)
            {
                // The list is returned through OutParam on every call, and InParam is not read.
                e.OutParam = combobox.GetList();
            }

            public bool IsLicensed()
            {
                return false;
            }


            public String QueryText()
            {
                return String.Empty;
            }
        }
  }
}
