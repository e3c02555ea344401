/*
 * Acts as the site through which a running operation reports progress, errors and output while a
 * modal status UI is shown. There are two forms, each built only by its own static Execute. The
 * older form runs a synchronous action on a worker thread once a status dialog has loaded, and
 * marshals calls through a hidden control's thread. The newer form runs an asynchronous action,
 * shows its view only if the action outlasts a delay, and sends progress to a view model. Methods
 * tell the two forms apart by checking whether statusModel is set.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Microsoft.VisualStudio.Threading;
using PriveLix.Subversion;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class ModalOperationSite : IOperationExecutorSite, IDisposable
	{
		private readonly Control mainThread;

		private readonly IOperationStatusDialog statusDialog;
		private readonly IThreadSwitcher threadSwitcher;

        private ModalOperationSite(IOutputWindow outputWindow, IOperationStatusDialog dlg)
		{
			// CreateControl creates the window handle now, on the constructing thread, so the
			// switcher built from this control has a handle bound to that thread.
			mainThread = new Control();
			mainThread.CreateControl();

			threadSwitcher = new UIThreadSwitcher(mainThread);
			// Output written from the worker thread goes through the switcher.
			this.OutputWindow = new ThreadSwitchedOutputWindow(this.threadSwitcher, outputWindow);
            this.statusDialog = dlg;
		}

		// The newer form: an asynchronous operation shown by an IOperationStatusView over its view model.
		private readonly OperationStatusViewModel statusModel;
		private readonly IVisualStudio visualStudio;
		/// <summary>
		/// Running byte total for ReportProgress; it is updated with Interlocked.Add so concurrent
		/// reports do not lose increments.
		/// </summary>
		private long transferred;

		private ModalOperationSite(OperationStatusViewModel statusModel, IVisualStudio visualStudio, IOutputWindow outputWindow)
		{
			this.statusModel = statusModel;
			this.visualStudio = visualStudio;
			this.OutputWindow = outputWindow;
			// A JoinableTaskContext created this way takes the constructing thread as its main
			// thread.
			this.ThreadHelper = new MainThreadHelper(new JoinableTaskContext());
			// Credential prompts obtain the UI factory through GetUIFactoryAsync.
			this.SvnAuthCallbacks = PromptCredentials.CreateInteractiveSvnAuthCallbacks(this.ThreadHelper, GetUIFactoryAsync);
		}

		public IOutputWindow OutputWindow { get; private set; }

		// The older form (a status dialog) has no host: no prompts and no status bar.
		public SvnAuthCallbacks SvnAuthCallbacks { get; private set; }

		public IThreadHelper ThreadHelper { get; private set; }

		public Task<IUIFactory> GetUIFactoryAsync(CancellationToken cancellationToken)
		{
			// Completes at once; with no IDE, the factory is null.
			return Task.FromResult(this.visualStudio?.UIFactory);
		}

		public void ShowErrorMessageBox(string text)
		{
			// In the newer form, the message box is shown directly, without going through a thread
			// switch.
			if (this.statusModel != null)
			{
				this.visualStudio.UIFactory.ShowMessageBox(text, MessageBoxConstants.Image.Error, MessageBoxConstants.Button.OK, MessageBoxConstants.Result.None);
				return;
			}
			this.threadSwitcher.Invoke(new MethodInvoker(delegate { this.statusDialog.ShowErrorMessageBox(text); }));
		}

		public void SetProgress(int lineNumber, string lineText)
		{
			if (this.statusModel != null)
			{
				if (lineNumber == 0)
					this.statusModel.SetProgressMessage(lineText);
				else
					this.statusModel.SetSubprogressMessage(lineText);
				return;
			}
			this.threadSwitcher.Invoke(new MethodInvoker(delegate { this.statusDialog.SetProgress(lineNumber, lineText); }));
		}

		public void SetProgress(string text)
		{
			SetProgress(0, text);
		}

		public void ReportProgress(long progressDelta)
		{
			long total = Interlocked.Add(ref this.transferred, progressDelta);
			SetProgress(1, string.Format("Transferred: {0}.", NotifyMessageBuilder.GetTransferredMessage(total)));
		}

		public void SetStatusText(string text)
		{
			// Does nothing in the older form, which holds no IDE.
			this.visualStudio?.SetStatusText(text);
		}

		public void Dispose()
		{
			// Only the older form creates the control, so in the newer form nothing is disposed
			// here.
			this.mainThread?.Dispose();
		}

		/// <summary>
		/// Runs an asynchronous operation; its status view is shown modally when the operation has not
		/// ended after <paramref name="delay"/>, and closed when it ends. A failure other than a
		/// cancellation is shown in a message box.
		/// </summary>
		public static void Execute(Func<IOperationExecutorSite, CancellationToken, Task> action, IOperationStatusView view,
			OperationStatusViewModel statusModel, IVisualStudio visualStudio, TimeSpan delay, IOutputWindow outputWindow = null)
		{
			using (ModalOperationSite site = new ModalOperationSite(statusModel, visualStudio, outputWindow))
			{
				Task task;
				try
				{
					// An action that throws before returning a task is turned into a faulted task,
					// so both kinds of failure take the same path below.
					task = action(site, statusModel.CancellationToken);
				}
				catch (Exception e)
				{
					task = Task.FromException(e);
				}

				// A task that has already finished, or finishes within the delay, never shows the
				// view; WaitQuietly counts a faulted task as finished.
				if (!task.IsCompleted && !WaitQuietly(task, delay))
				{
					// The close runs on the current synchronization context when there is one, so
					// it reaches the thread that shows the view.
					TaskScheduler scheduler = SynchronizationContext.Current != null
						? TaskScheduler.FromCurrentSynchronizationContext()
						: TaskScheduler.Default;
					// The continuation is attached before ShowModal and closes the view once the
					// task ends, whether it succeeds, faults or is cancelled.
					task.ContinueWith(t => view.Close(), CancellationToken.None, TaskContinuationOptions.None, scheduler);
					view.ShowModal();
				}

				try
				{
					// Run waits for the task through the joinable task factory and rethrows its
					// exception so that it can be reported below.
					site.ThreadHelper.Run(() => task);
				}
				catch (Exception e) when (!e.IsCanceledError())
				{
					// Cancellation is excluded by the when filter and falls to the empty catch, so
					// a cancelled operation ends without a message.
					Log.ReportException(e);
					site.ShowErrorMessageBox(ExceptionMessageRetriever.GetMessage(e));
				}
				catch (Exception)
				{
				}
			}
		}

		private static bool WaitQuietly(Task task, TimeSpan timeout)
		{
			try
			{
				// Wait throws AggregateException for a faulted or cancelled task; that counts as
				// ended, so the view is not shown.
				return task.Wait(timeout);
			}
			catch (AggregateException)
			{
				return true;
			}
		}

		// IThreadHelper over a JoinableTaskContext whose main thread is the one that starts the operation
		// (also the commands' one, made by Configurator on the main thread).
		internal sealed class MainThreadHelper : IThreadHelper
		{
			private readonly JoinableTaskContext context;

			public MainThreadHelper(JoinableTaskContext context)
			{
				this.context = context;
				this.JTF = context.Factory;
			}

			public JoinableTaskFactory JTF { get; private set; }

			public bool CheckAccess() => this.context.IsOnMainThread;

			public void Run(Func<Task> asyncMethod) => this.JTF.Run(asyncMethod);

			public T Run<T>(Func<Task<T>> asyncMethod) => this.JTF.Run(asyncMethod);

			public void FileAndForget(Task task, string faultEventName)
			{
				// Only faults are logged; the event name is not used.
				task.ContinueWith(t => Log.ReportException(t.Exception), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
			}
		}

        public static void Execute(Action<IOperationExecutorSite> action, IWin32Window parent, IOperationStatusDialog statusDialog, IOutputWindow outputWindow)
		{
            MethodInvoker invoker = null;
            
            using (ModalOperationSite site = new ModalOperationSite(outputWindow, statusDialog))
            {
                if (invoker == null) 
                    invoker = delegate
                        {
                            // The action runs on a new thread while the modal dialog holds the
                            // calling thread; on both success and failure, the worker closes the
                            // dialog.
                            Thread worker = new Thread(() => 
                                {
                                    try
                                    {
									    action(site);
										statusDialog.CloseDialog();
                                    }
									catch (Exception e)
									{
										// Only the exception message is shown; the exception is
										// not logged here.
										statusDialog.ShowErrorMessageBox(e.Message);
										statusDialog.CloseDialog();
									}
								}
                            );
                            
                            worker.Start();
                        };

                // The worker starts only when the dialog raises DialogLoaded, so it cannot report
                // before the dialog exists.
                statusDialog.DialogLoaded += invoker;
                statusDialog.ShowModalDialog(parent);
                
            }
		}

		/// <summary>
		/// Wraps an output window so that every call runs through the thread switcher, which lets
		/// the worker thread write output.
		/// </summary>
		private class ThreadSwitchedOutputWindow : IOutputWindow
		{
			private readonly IThreadSwitcher threadSwitcher;
			private readonly IOutputWindow inner;

			public ThreadSwitchedOutputWindow(IThreadSwitcher threadSwitcher, IOutputWindow inner)
			{
				this.threadSwitcher = threadSwitcher;
				this.inner = inner;
			}

			#region IOutputWindow Members

			public void Clear()
			{
				this.threadSwitcher.Invoke(new MethodInvoker(delegate { this.inner.Clear(); }));
			}

			public void Write(string text)
			{
				this.threadSwitcher.Invoke(new MethodInvoker(delegate { this.inner.Write(text); }));
			}

			public void Activate(bool activatePane, ActivateWindow activateWindow)
			{
				this.threadSwitcher.Invoke(new MethodInvoker(delegate { this.inner.Activate(activatePane, activateWindow); }));
			}
			#endregion
		}
	}
}
