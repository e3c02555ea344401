/*
 * Handles key presses in a difference viewer hosted in a standalone editor. Each key is translated
 * through three binding scopes (text editor, diff editor and the shared scope) without firing the
 * command. Two command pairs are mapped onto the viewer's previous and next change scrolling. A
 * key is marked handled only when it translates to one of those four commands; anything else is
 * left for later processors.
 */
using System;
using System.Windows.Input;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text.Differencing;
using Microsoft.VisualStudio.Text.Editor;
using PriveLix.VS;

using OleConstants = Microsoft.VisualStudio.OLE.Interop.Constants;

namespace PriveLix.VS10
{
    internal class StandaloneDifferenceViewerKeyProcessor : StandaloneKeyProcessorBase
    {
        public StandaloneDifferenceViewerKeyProcessor(IWpfTextView wpfTextView, IWpfDifferenceViewer differenceViewer, IVsFilterKeys2 filterKeys)
            : base(filterKeys)
        {
            this.wpfTextView = wpfTextView;
            this.differenceViewer = differenceViewer;
        }

        public override void KeyDown(KeyEventArgs args)
        {
            Guid cmdGuid;
            uint cmdId;
            // Passed to the translator in this order.
            Guid[] bindingScopes = new Guid[3];
            bindingScopes[0] = VSConstants.GUID_TextEditorFactory;
            bindingScopes[1] = GUID_DiffEditorFactory;
            bindingScopes[2] = GUID_KeyDupe;
            // NoFireCommand makes the shell only report the command so this class runs it.
            // IgnoreActiveKBScopes limits translation to the listed scopes. AllowModalState keeps
            // translation working while a modal dialog is open.
            var translateKeyFlags = __VSTRANSACCELEXFLAGS.VSTAEXF_NoFireCommand |
                                    __VSTRANSACCELEXFLAGS.VSTAEXF_IgnoreActiveKBScopes |
                                    __VSTRANSACCELEXFLAGS.VSTAEXF_AllowModalState;

            if (!TranslateAccelerator(args, translateKeyFlags, bindingScopes, out cmdGuid, out cmdId))
            {
                args.Handled = false;
                return;
            }

            // Set to true up front; every branch that does not scroll resets it to false.
            args.Handled = true;
            // This pair calls the scroll methods with no wrap argument, while the GUID_DiffCmdSet
            // pair below passes true.
            if (cmdGuid == Guids.CommandSet_guid)
            {
                switch (cmdId)
                {
                    case cmdIdDiffMoveToPrevDifference:
                        this.differenceViewer.ScrollToPreviousChange();
                        break;
                    case cmdIdDiffMoveToNextDifference:
                        this.differenceViewer.ScrollToNextChange();
                        break;
                    default:
                        args.Handled = false;
                        break;
                }
            }
            else if (cmdGuid == GUID_DiffCmdSet)
            {
                switch (cmdId)
                {
                    case cmdIdPrevDifference:
                        this.differenceViewer.ScrollToPreviousChange(true);
                        break;
                    case cmdIdNextDifference:
                        this.differenceViewer.ScrollToNextChange(true);
                        break;
                    default:
                        args.Handled = false;
                        break;
                }
            }
            else
                args.Handled = false;
        }

        #region Private Data

        /// <summary>
        /// Command IDs in GUID_DiffCmdSet.
        /// </summary>
        private const int cmdIdPrevDifference = 0x101;
        private const int cmdIdNextDifference = 0x102;

        /// <summary>
        /// Command IDs in the CommandSet_guid set.
        /// </summary>
        private const int cmdIdDiffMoveToNextDifference = 0xA16;
        private const int cmdIdDiffMoveToPrevDifference = 0xA17;

        private static readonly Guid GUID_DiffCmdSet = new Guid("5d4c0442-c0a2-4be8-9b4d-ab1c28450942");
        private static readonly Guid GUID_DiffEditorFactory = new Guid("79d52ddf-52bc-43f1-9663-b3e85cdca912");

        private readonly IWpfTextView wpfTextView;
        private readonly IWpfDifferenceViewer differenceViewer;
        #endregion
    }
}
