/*
 * Base for editor key processors that turn a WPF key press into a shell command ID. It builds one
 * Win32 key-down message and passes it to the shell's accelerator translation, using key-binding
 * scopes chosen by the subclass. It holds the filter-keys service given at construction and a
 * binding-scope GUID that subclasses share.
 */
using System;
using System.Windows.Input;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text.Editor;
using NativeMethods = Microsoft.VisualStudio.VSIP.NativeMethods;

namespace PriveLix.VS
{
    internal abstract class StandaloneKeyProcessorBase : KeyProcessor
    {
        private readonly IVsFilterKeys2 filterKeys;

        protected StandaloneKeyProcessorBase(IVsFilterKeys2 filterKeys)
        {
            this.filterKeys = filterKeys;
        }

        #region Protected Members

        /// <summary>
        /// Alt combinations arrive in SystemKey and become WM_SYSKEYDOWN; all other keys become
        /// WM_KEYDOWN from Key. lParam is zero, so no repeat count or scan code is sent. Returns
        /// true only when the call succeeds and reports a translation. keyBindingScopes must not be
        /// null, because its Length is read.
        /// </summary>
        protected bool TranslateAccelerator(KeyEventArgs args,
            __VSTRANSACCELEXFLAGS flags, Guid[] keyBindingScopes,
            out Guid cmdGuid, out uint cmdId)
        {
            var msgs = new MSG[1];
            if (args.SystemKey != Key.None)
            {
                msgs[0].message = NativeMethods.WM_SYSKEYDOWN;
                msgs[0].wParam = new IntPtr(KeyInterop.VirtualKeyFromKey(args.SystemKey));
                msgs[0].lParam = IntPtr.Zero;
            }
            else
            {
                msgs[0].message = NativeMethods.WM_KEYDOWN;
                msgs[0].wParam = new IntPtr(KeyInterop.VirtualKeyFromKey(args.Key));
                msgs[0].lParam = IntPtr.Zero;
            }

            int isTranslated, isRepeated;
            int hr = filterKeys.TranslateAcceleratorEx(msgs, (UInt32)flags, (UInt32)keyBindingScopes.Length, keyBindingScopes, out cmdGuid, out cmdId, out isTranslated, out isRepeated);
            return ErrorHandler.Succeeded(hr) && isTranslated != 0;
        }

        #endregion
        #region Private Data

        /// <summary>
        /// Subclasses pass this GUID as one of the key-binding scopes.
        /// </summary>
        protected static readonly Guid GUID_KeyDupe = new Guid("f17bdae0-a16d-11d0-9f04-00a0c911004f");

        #endregion
    }
}
