/*
 * Adds keyboard navigation between changes to diff views hosted in dialogs. The provider attaches
 * a key processor only to diff text views that have a difference viewer. The processor maps each
 * key press to a command and itself makes the matching ScrollToNextChange or
 * ScrollToPreviousChange call on that viewer.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text.Differencing;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using VSConstants = Microsoft.VisualStudio.VSConstants;

namespace PriveLix.VS
{
	internal class StandaloneDifferenceViewerKeyProcessor : StandaloneKeyProcessorBase
	{
		private const int cmdIdPrevDifference = 0x101;
		private const int cmdIdNextDifference = 0x102;

		private static readonly Guid GUID_DiffCmdSet = new Guid("5d4c0442-c0a2-4be8-9b4d-ab1c28450942");
		private static readonly Guid GUID_DiffEditorFactory = new Guid("79d52ddf-52bc-43f1-9663-b3e85cdca912");

		private readonly IWpfTextView wpfTextView;
		private readonly IWpfDifferenceViewer differenceViewer;

		public StandaloneDifferenceViewerKeyProcessor(IWpfTextView wpfTextView, IWpfDifferenceViewer differenceViewer, IVsFilterKeys2 filterKeys) : base(filterKeys)
		{
			this.wpfTextView = wpfTextView;
			this.differenceViewer = differenceViewer;
		}

		public override void KeyDown(System.Windows.Input.KeyEventArgs args)
		{
			// The key is looked up against the text editor, the diff editor and GUID_KeyDupe
			// command groups.
			var pguidCmdGroup = new Guid[] { VSConstants.GUID_TextEditorFactory, GUID_DiffEditorFactory, GUID_KeyDupe };
			// NoFireCommand makes the shell only report which command the key maps to, without
			// running it, so this method acts on it; IgnoreActiveKBScopes and AllowModalState let
			// the lookup work inside a modal dialog.
			var flags = __VSTRANSACCELEXFLAGS.VSTAEXF_NoFireCommand | __VSTRANSACCELEXFLAGS.VSTAEXF_IgnoreActiveKBScopes | __VSTRANSACCELEXFLAGS.VSTAEXF_AllowModalState;

			Guid cmdGroup;
			uint cmd;
			// Keys with no bound command stay unhandled for later processors.
			if (!this.TranslateAccelerator(args, flags, pguidCmdGroup, out cmdGroup, out cmd))
			{
				args.Handled = false;
				return;
			}

			// Marked handled in advance: only the four listed commands return with it set, and any
			// other command falls through to where it is cleared again.
			args.Handled = true;

			if (cmdGroup == Guids.CommandSet_guid)
			{
				switch (cmd)
				{
					case 2582:
						this.differenceViewer.ScrollToNextChange();
						return;
					case 2583:
						this.differenceViewer.ScrollToPreviousChange();
						return;
				}
			}
			else if (cmdGroup == GUID_DiffCmdSet)
			{
				switch (cmd)
				{
					case cmdIdPrevDifference:
						// Commands from the diff command set pass true to the scroll calls, while
						// the other command set uses the parameterless overloads.
						this.differenceViewer.ScrollToPreviousChange(true);
						return;
					case cmdIdNextDifference:
						this.differenceViewer.ScrollToNextChange(true);
						return;
				}
			}

			args.Handled = false;
		}
	}

	[Export(typeof(IKeyProcessorProvider))]
	[Name("StandaloneDifferenceViewerKeyProcessorProvider")]
	[ContentType("text")]
	[Order(After = "StandaloneEditorKeyProcessorProvider")]
	// PredefinedTextViewRoles.DialogHostedTextEditor is not in the served editor SDK: the role by its name.
	[TextViewRole("DIALOGHOSTEDTEXTEDITOR")]
	internal sealed class StandaloneDifferenceViewerKeyProcessorProvider : IKeyProcessorProvider
	{
		private readonly IWpfDifferenceViewerFactoryService differenceViewerFactoryService;
		private readonly IServiceProvider serviceProvider;

		[ImportingConstructor]
		public StandaloneDifferenceViewerKeyProcessorProvider(
			[Import] IWpfDifferenceViewerFactoryService differenceViewerFactoryService, 
			[Import(typeof(SVsServiceProvider))] IServiceProvider serviceProvider)
		{
			this.differenceViewerFactoryService = differenceViewerFactoryService;
			this.serviceProvider = serviceProvider;
		}

		public KeyProcessor GetAssociatedProcessor(IWpfTextView wpfTextView)
		{
			// Together with the dialog-hosted role on the class, only dialog-hosted diff text
			// views get a processor, and only when a difference viewer exists for the view.
			if (wpfTextView.Roles.Contains(DifferenceViewerRoles.DiffTextViewRole))
			{
				var differenceViewer = this.differenceViewerFactoryService.TryGetViewerForTextView(wpfTextView);

				if (differenceViewer != null)
				{
					var filterKeys = this.serviceProvider.GetService<SVsFilterKeys, IVsFilterKeys2>();

					return new StandaloneDifferenceViewerKeyProcessor(wpfTextView, differenceViewer, filterKeys);
				}
			}

			return null;
		}
	}
}
