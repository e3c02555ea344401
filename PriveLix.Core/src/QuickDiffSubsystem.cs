/*
 * Hooks a quick-diff controller into the editor's text-manager events while the subsystem is
 * connected. ConnectSubsystem always applies the overview-margin option. Only when quick diff is
 * enabled does it subscribe the controller to buffer, view, document and path-status events and
 * set the connected flag. DisconnectSubsystem removes those subscriptions only if connected, and
 * Invalidate forwards only while connected. A connect with quick diff turned off therefore leaves
 * both as no-ops.
 */
using System;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class QuickDiffSubsystem : ISubsystem
	{
		private readonly IQuickDiffController controller;
		private readonly IStatusProvider pathStatusProvider;
		private readonly IVisualStudio visualStudio;
		private readonly IOptionsAccessor optionsAccessor;
        /// <summary>
        /// Edited-status state handed to the controller at connect; it is cleared on disconnect
        /// unless the solution is kept.
        /// </summary>
        private readonly IEditedStatusHolder editedStatusHolder = new EditedStatusHolder();
	    private bool connected;

	    public QuickDiffSubsystem(
			IQuickDiffController controller, 
			IStatusProvider pathStatusProvider,
			IVisualStudio visualStudio,
			IOptionsAccessor optionsAccessor)
		{
			this.controller = controller;
			this.pathStatusProvider = pathStatusProvider;
			
			this.visualStudio = visualStudio;
			this.optionsAccessor = optionsAccessor;
		}

		public void ConnectSubsystem(string wcroot)
		{
			this.visualStudio.TextManager.IsOverviewMarginEnabled = this.optionsAccessor.IsQuickDiffOverviewMarginEnabled();
		    if (this.optionsAccessor.IsQuickDiffEnabled())
		    {
                connected = true;
				this.controller.Connect(visualStudio.TextManager, pathStatusProvider, visualStudio, editedStatusHolder);
				this.PathStatusChanged += new PathStatusChangedEventHandler(this.controller.InvalidatePaths);
				this.visualStudio.TextManager.BufferCreated +=new BufferEventHandler(this.controller.BufferCreated);
				this.visualStudio.TextManager.BufferDestroyed += new BufferEventHandler(this.controller.BufferDestroyed);
				this.visualStudio.TextManager.BufferChanged += new BufferChangedEventHandler(this.controller.BufferChanged);
				this.visualStudio.TextManager.ViewCreated += new ViewEventHandler(this.controller.ViewCreated);
				this.visualStudio.TextManager.ViewDestroyed += new ViewEventHandler(this.controller.ViewDestroyed);
				this.visualStudio.TextManager.DocDirtyChanged += this.controller.OnDocDirtyChanged;
				this.visualStudio.TextManager.DocClosedNoSave += this.controller.OnDocClosed;
		    }
        }

        public void DisconnectSubsystem(bool keepSolution)
		{
			if (connected)
            {
                if (!keepSolution)
                {
                    editedStatusHolder.CleanupAll();
                }
                connected = false;
				// Unsubscribing with new delegate instances works because delegate removal matches
				// by target and method, not by instance.
				this.visualStudio.TextManager.BufferCreated -= new BufferEventHandler(this.controller.BufferCreated);
				this.visualStudio.TextManager.BufferDestroyed -= new BufferEventHandler(this.controller.BufferDestroyed);
				this.visualStudio.TextManager.BufferChanged -= new BufferChangedEventHandler(this.controller.BufferChanged);
				this.visualStudio.TextManager.ViewCreated -= new ViewEventHandler(this.controller.ViewCreated);
				this.visualStudio.TextManager.ViewDestroyed -= new ViewEventHandler(this.controller.ViewDestroyed);
				this.visualStudio.TextManager.DocDirtyChanged -= this.controller.OnDocDirtyChanged;
                this.visualStudio.TextManager.DocClosedNoSave -= this.controller.OnDocClosed;
				this.PathStatusChanged -= new  PathStatusChangedEventHandler(this.controller.InvalidatePaths);
                // The controller is unhooked from every event before it is told to disconnect.
                this.controller.Disconnect();
			}
		}

		public void Invalidate()
		{
            if (connected)
            {
                this.controller.Invalidate();
            }
        }

		/// <summary>
		/// Private event used only to forward path-status notifications to the controller's
		/// InvalidatePaths while connected.
		/// </summary>
		private event PathStatusChangedEventHandler PathStatusChanged;

		public void OnPathStatusChanged(string[] paths, bool fullRefresh)
		{
			try
			{
				if ( this.PathStatusChanged != null )
				{
					this.PathStatusChanged(paths, fullRefresh);
				}
			}
			catch (Exception ex)
			{
				// Handler exceptions are logged and swallowed, so the caller of
				// OnPathStatusChanged is not interrupted.
				Log.ReportException(ex);
			}
		}
	}
}
