/*
 * Keeps one InfoBarWindowFrameController per document window frame and forwards status and
 * document changes to all of them. ConnectSubsystem clears the list, attaches a controller to each
 * open frame, then subscribes to new-frame, document-moniker and path-status events.
 * DisconnectSubsystem unsubscribes in reverse order and clears the list. Controllers call back
 * through the host interface to read node status, launch conflict editing and remove themselves
 * when their frame closes.
 */
using System;
using System.Collections.Generic;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class InfoBarStatusSubsystem : ISubsystem, IInfoBarWindowFrameControllerHost
	{
		private readonly IVisualStudio visualStudio;
		private readonly IStatusProvider statusProvider;
		private readonly IEditConflictsExecutor editConflictsExecutor;
		private readonly DisposableList<InfoBarWindowFrameController> controllers;

		public InfoBarStatusSubsystem(IVisualStudio visualStudio, IStatusProvider statusProvider, IEditConflictsExecutor editConflictsExecutor)
		{
			this.visualStudio = visualStudio;
			this.statusProvider = statusProvider;
			this.editConflictsExecutor = editConflictsExecutor;
			this.controllers = new DisposableList<InfoBarWindowFrameController>();
		}

		void IInfoBarWindowFrameControllerHost.NotifyControllerFinished(InfoBarWindowFrameController controller)
		{
			// Called from a controller's OnClose, so later broadcasts no longer reach a closed
			// frame.
			this.controllers.Remove(controller);
		}

		NodeStatus IInfoBarWindowFrameControllerHost.GetNodeStatus(string path)
		{
			return this.statusProvider.GetStatus(path);
		}

		void IInfoBarWindowFrameControllerHost.EditConflicts(string path)
		{
			this.editConflictsExecutor.EditConflicts(path);
		}

		private void OnDocumentWindowFrameCreated(object sender, DocumentWindowFrameCreatedEventArgs e)
		{
			try
			{
				// A failed Attach disposes its partial controller and rethrows, so nothing is
				// added and the error is only logged.
				this.controllers.Add(InfoBarWindowFrameController.Attach(e.WindowFrame, this));
			}
			catch (Exception ex)
			{
				Log.ReportException(ex);
			}
		}

		private void OnPathStatusLoaded(string[] paths, bool fullRefresh)
		{
			try
			{
				// An empty change set without a full refresh cannot alter any bar, so paths = []
				// with fullRefresh = false broadcasts nothing.
				if (paths.Length > 0 || fullRefresh)
				{
					foreach (InfoBarWindowFrameController controller in this.controllers)
					{
						controller.OnPathStatusLoaded();
					}
				}
			}
			catch (Exception ex)
			{
				Log.ReportException(ex);
			}
		}

		private void OnMkDocumentChanged(uint docCookie)
		{
			try
			{
				// The cookie is unused; each controller re-reads its own document name.
				foreach (InfoBarWindowFrameController controller in this.controllers)
				{
					controller.OnMkDocumentChanged();
				}
			}
			catch (Exception ex)
			{
				Log.ReportException(ex);
			}
		}

		public void ConnectSubsystem(string wcroot)
		{
			this.controllers.Clear();
			foreach (IWindowFrame windowFrame in this.visualStudio.GetDocumentWindowFrames())
			{
				// Unlike in the event handler, an exception from Attach here is not caught and
				// leaves ConnectSubsystem.
				this.controllers.Add(InfoBarWindowFrameController.Attach(windowFrame, this));
			}

			this.visualStudio.DocumentWindowFrameCreated += OnDocumentWindowFrameCreated;
			this.visualStudio.DocumentTable.MkDocumentChanged += OnMkDocumentChanged;
			this.statusProvider.PathStatusChanged += OnPathStatusLoaded;
		}

		public void DisconnectSubsystem(bool keepSolution)
		{
			this.statusProvider.PathStatusChanged -= this.OnPathStatusLoaded;
			this.visualStudio.DocumentTable.MkDocumentChanged -= this.OnMkDocumentChanged;
			this.visualStudio.DocumentWindowFrameCreated -= this.OnDocumentWindowFrameCreated;
			this.controllers.Clear();
		}
	}
}
