/*
 * Runs a TortoiseSVN operation behind a modal message loop and keeps the IDE consistent around it.
 * Run wraps the coordinator's before and after modal-command hooks. It loads the solution,
 * optionally saves everything, disables file reload, and tracks file and diff changes while the
 * loop runs. The loop starts the executor from OnStartWork. It stops when the executor finishes,
 * when the user dismisses it, or when starting fails; the focus button only refocuses the
 * executor.
 */
using System;
using System.Windows.Forms;
using ManagedSVN;
using PriveLix.TSVN;
using PriveLix.UI;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class TortoiseModalWork
	{
		private ModalUI modalUI;
		private ITortoiseExecutor executor;
		private CommandContext context;
		public bool saveAll;

		public TortoiseModalWork(ITortoiseExecutor executor,  CommandContext context, bool saveAll)
		{
			this.executor = executor;
			this.context = context;
			this.saveAll = saveAll;
		}

		private void OnStartWork(IModalUI modalUI)
		{
			try
			{
				this.executor.Start(new TortoiseExecutorFinishedDelegate(this.OnExecutorFinished));

                // A failed focus attempt is only logged, and the operation keeps running.
                try
                {
                    this.executor.TryFocus();
                }
                catch (Exception ex)
                { 
                    Log.ReportException(ex);
                }
			}
			catch (Exception ex)
			{
				// If starting fails, the loop is stopped at once so Run does not block waiting on
				// the executor.
				Log.ReportException(ex);
				modalUI.StopMessageLoop();
				MessageBox.Show(context.VisualStudio.GetMainWindow(), string.Format("Failure on running TortoiseSVN:\r\n{0}", ex.Message),
					"PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void Run()
		{
			using ( this.modalUI = new ModalUI(context.VisualStudio,
				context.Logger, new ModalUI.StartWorkDelegate(this.OnStartWork)) )
			{
				context.Coordinator.BeforeModalCommand();

				Exception safePassed = null;
				try
				{
					context.VisualStudio.EnsureSolutionIsLoaded();

					if (saveAll)
					{
						if ( context.VisualStudio.SaveAll() == false)
						{
							// A failed or cancelled save returns early, and the finally block
							// still runs the after-modal hook.
							return;
						}
					}

					using (context.VisualStudio.DisableFileReload())
					{
						FileChangesTrackerAdapter fileChangesTracker = 
							new  FileChangesTrackerAdapter(context.VisualStudio);
						
						InternalDiffFileTracker internalDiffFileTracker = new InternalDiffFileTracker(
							context.InternalDiffController, context.InternalDiffCommandExecutor);
						fileChangesTracker.StartTracking();
						internalDiffFileTracker.StartTracking();
						bool pathDeleted = false;
						string fileName = context.VisualStudio.GetSolutionFileName();
						try
						{
							this.modalUI.FocusTortoiseClicked +=
								new MethodInvoker(this.OnFocusTortoiseClicked);
							this.modalUI.DismissClicked +=
								new MethodInvoker(this.OnDismissClicked);

							this.modalUI.RunMessageLoop();

							this.modalUI.FocusTortoiseClicked -=
								new MethodInvoker(this.OnFocusTortoiseClicked);
							this.modalUI.DismissClicked -=
								new MethodInvoker(this.OnDismissClicked);
							// Tracking stops only after the loop ends; pathDeleted reports whether
							// a tracked path was deleted, which drives the warning below.
							fileChangesTracker.StopTracking(out pathDeleted);
							internalDiffFileTracker.StopTracking();
						}
						finally
						{
							if (pathDeleted)
							{
								MessageBox.Show(string.Format(
										"Solution was closed because file \"{0}\" \nwas deleted from disk.",
										fileName), "Solution was closed", MessageBoxButtons.OK,
									MessageBoxIcon.Warning);
							}
						}
					}
				}
				catch (Exception ex)
				{
					// The exception is captured so it can be handed to SafeFinallyExecutor
					// together with AfterModalCommand.
					safePassed = ex;
				}
				finally
				{
					SafeFinallyExecutor.Finally(context.Coordinator.AfterModalCommand, safePassed);
				}
			}
		}

		private void OnDismissClicked()
		{
			this.modalUI.StopMessageLoop();
		}

		private void OnFocusTortoiseClicked()
		{
			if ( this.executor != null)
			{
				this.executor.TryFocus();
			}
		}

		private void OnExecutorFinished()
		{
			this.modalUI.StopMessageLoop();
		}
	}
}
