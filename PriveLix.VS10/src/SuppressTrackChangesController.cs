/*
 * Keeps a WPF text view's track-changes and selection margin options in step with its buffer's
 * suppression flag. Connect stores the buffer and view, builds a SuppressViewSettingsAdoption for
 * the adapter, applies suppression at once if the buffer already has it set, and then subscribes
 * to the buffer's update event. Each update either suppresses and forces both options off, or
 * clears both options and restores the adapter's saved settings. Disconnect unsubscribes and drops
 * the references.
 */
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using PriveLix.Utils;

namespace PriveLix.VS10
{
	internal class SuppressTrackChangesController
	{
		private static readonly ChangeTrackingMarginEnabled EnableTrackChanges = new ChangeTrackingMarginEnabled();
		private static readonly SelectionMarginEnabled EnableSelectionMargin = new SelectionMarginEnabled();

		private WpfTextBuffer textBuffer;
		private IWpfTextView textView;
		private SuppressViewSettingsAdoption suppressViewSettingsAdoption;
		
		public void Connect(WpfTextBuffer textBuffer, IWpfTextView textView, IVsTextView textViewAdapter)
		{
			this.textBuffer = textBuffer;
			this.textView = textView;

			// Selection margin suppression is always requested; the constructor throws if the
			// adapter is not of the expected type.
			this.suppressViewSettingsAdoption = new SuppressViewSettingsAdoption(textViewAdapter, true);
			if (this.textBuffer.TrackChangesSuppressed)
			{
				// Turning off track changes only as described in 
				// http://msdn.microsoft.com/en-us/library/dd885138.aspx (see the comment near .InitializeDisplayMode call)
				suppressViewSettingsAdoption.Suppress();
				this.textView.Options.SetOptionValue(EnableTrackChanges.Key, false);
				this.textView.Options.SetOptionValue(EnableSelectionMargin.Key, false);
			}
			this.textBuffer.OnTrackChangesSuppressingUpdated += this.OnTrackChangesSuppressingUpdated;
		}
		
		public void Disconnect()
		{
            // Must follow Connect, since textBuffer is null before it.
            this.textBuffer.OnTrackChangesSuppressingUpdated -= this.OnTrackChangesSuppressingUpdated;
			suppressViewSettingsAdoption = null;
			this.textBuffer = null;
			this.textView = null;
		}

		private void OnTrackChangesSuppressingUpdated(WpfTextBuffer source)
		{
			try
			{
				if (textBuffer.TrackChangesSuppressed)
				{
					suppressViewSettingsAdoption.Suppress();

					// Do not allow TC change on the view
					this.textView.Options.SetOptionValue(EnableTrackChanges.Key, false);
					this.textView.Options.SetOptionValue(EnableSelectionMargin.Key, false);
				}
				else
				{
					// Allow TC change on TC suppressing switching off
					this.textView.Options.ClearOptionValue(EnableTrackChanges.Key);
					this.textView.Options.ClearOptionValue(EnableSelectionMargin.Key);

					suppressViewSettingsAdoption.Unsuppress();
				}
			}
			catch (Exception ex)
			{
				// Failures from the reflection-based calls or option setters are logged, not
				// thrown back to the buffer's event raiser.
				Log.ReportException(ex);
			}
		}
	}
}
