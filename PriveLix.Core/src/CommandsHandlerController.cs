/*
 * Connects Visual Studio command events to a CommandsHandler for this object's lifetime.
 * Execution, status and text queries are forwarded; executing a command the handler marks as
 * licensed while the protector reports no registration opens the license information dialog
 * instead. Path status changes trigger a refresh of Visual Studio's command state. Dispose
 * detaches all four handlers and is guarded so repeated calls do nothing.
 */
using System;
using PriveLix.Core.Licensing;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public sealed class CommandsHandlerController : IDisposable
    {
        private readonly IVisualStudio visualStudio;
        private readonly IStatusProvider statusProvider;
        private readonly CommandsHandler commandsHandler;
        private readonly Protector protector;
        private readonly IShowMessageLogger logger;
        private readonly TimeProvider timeProvider;

        /// <summary>
        /// Set by the first Dispose so a second call does not unsubscribe again.
        /// </summary>
        private bool disposed;

        public CommandsHandlerController(
            IVisualStudio visualStudio,
            IStatusProvider statusProvider,
            CommandsHandler commandsHandler,
            Protector protector,
            IShowMessageLogger logger,
            TimeProvider timeProvider)
        {
            this.visualStudio = visualStudio;
            this.statusProvider = statusProvider;
            this.commandsHandler = commandsHandler;
            this.protector = protector;
            this.logger = logger;
            this.timeProvider = timeProvider;
            this.disposed = false;

            this.visualStudio.CommandExec += OnCommandExec;
            this.visualStudio.CommandQueryStatus += OnCommandQueryStatus;
            this.visualStudio.CommandQueryText += OnCommandQueryText;

            this.statusProvider.PathStatusChanged += OnPathStatusLoaded;
        }

        public void Dispose()
        {
            if (this.disposed)
                return;

            this.disposed = true;

            this.visualStudio.CommandExec -= OnCommandExec;
            this.visualStudio.CommandQueryStatus -= OnCommandQueryStatus;
            this.visualStudio.CommandQueryText -= OnCommandQueryText;

            this.statusProvider.PathStatusChanged -= OnPathStatusLoaded;
        }

        private void OnCommandExec(object sender, CommandEventArgs e)
        {
            try 
            {
                // Commands not marked as licensed always run; licensed ones run only when
                // registered.
                if (this.protector.IsRegistered() || !this.commandsHandler.IsLicensed(e.CommandId))
                {
                    this.commandsHandler.Exec(e);
                }
                else
                {
                    // The view model is disposed once the modal dialog closes.
                    using (LicenseInformationViewModel viewModel = new LicenseInformationViewModel(this.protector, this.visualStudio.UIFactory, this.timeProvider))
                    {
                        IDialogView view = this.visualStudio.UIFactory.CreateLicenseInformationView(viewModel);
                        view.ShowModal();
                    }
                }
            }
            catch (Exception exception) when (!exception.IsCanceledError())
            {
                // Reached for any error except cancellation, which escapes the handler; the error
                // is logged and shown as a message instead of being rethrown.
                Log.ReportException(exception);
                this.logger.ShowMessage(ExceptionMessageRetriever.GetMessage(exception));
            }
        }

        private CommandState OnCommandQueryStatus(object sender, CommandEventArgs e)
        {
            return this.commandsHandler.QueryStatus(e.CommandId);
        }

        private string? OnCommandQueryText(object sender, CommandEventArgs e)
        {
            return this.commandsHandler.QueryText(e.CommandId);
        }

        private void OnPathStatusLoaded(string[] paths, bool fullRefresh)
        {
            try 
            {
                // Skips the refresh only when nothing changed: an empty path list without a full
                // refresh.
                if (paths.Length > 0 || fullRefresh)
                    this.visualStudio.UpdateCommandState();
            }
            catch (Exception exception)
            {
                // Errors from the refresh are only logged, never shown or rethrown.
                Log.ReportException(exception);
            }
        }
    }
}
