/*
 * Shows the Windows common open dialog through COM and returns the chosen item's file-system path.
 * The caller passes options to the constructor, may set a starting folder, then calls ShowDialog
 * and, if it returns true, reads the path from GetResultFileName. A starting folder set once is
 * reused by each later ShowDialog. Each ShowDialog call creates its own dialog object and releases
 * it before returning.
 */
using System;
using System.Runtime.InteropServices;

namespace PriveLix.Utils
{
    /// <summary>
    /// The Windows common file dialog (IFileOpenDialog), used to pick a folder.
    /// </summary>
    public sealed class FileOpenDialog
    {
        /// <summary>
        /// Show returns this HRESULT when the user cancels, and ShowDialog then returns false
        /// instead of throwing.
        /// </summary>
        private const int ERROR_CANCELLED_HRESULT = unchecked((int)0x800704C7);
        /// <summary>
        /// Display-name kind that yields the item's file-system path.
        /// </summary>
        private const uint SIGDN_FILESYSPATH = 0x80058000;

        private readonly Win32.FOS options;
        private IShellItem selectedFolder;
        /// <summary>
        /// Holds the path from the last successful ShowDialog; a cancelled call does not clear it,
        /// and it is null until one succeeds.
        /// </summary>
        private string resultFileName;

        public FileOpenDialog(Win32.FOS options)
        {
            this.options = options;
        }

        /// <summary>
        /// The folder the dialog opens in; false if there is no such folder.
        /// </summary>
        public bool SetSelectedFolder(string path)
        {
            // A nonzero HRESULT, for example for a path that cannot be parsed, leaves any earlier
            // folder in place.
            if (SHCreateItemFromParsingName(path, IntPtr.Zero, typeof(IShellItem).GUID, out var item) != 0)
                return false;

            selectedFolder = item;
            return true;
        }

        /// <summary>
        /// Shows the dialog; true if the user chose an item, which GetResultFileName then returns.
        /// </summary>
        public bool ShowDialog(IntPtr parentHandle)
        {
            // The finally block releases this COM object even when SetOptions, Show or GetResult
            // throws.
            var dialog = (IFileDialog)new FileOpenDialogCoClass();
            try
            {
                dialog.SetOptions(options);
                if (selectedFolder != null)
                    dialog.SetFolder(selectedFolder);

                // Because Show keeps its HRESULT, cancelling does not raise an exception; any
                // other failure code is thrown by the next line.
                var hr = dialog.Show(parentHandle);
                if (hr == ERROR_CANCELLED_HRESULT)
                    return false;
                Marshal.ThrowExceptionForHR(hr);

                dialog.GetResult(out var item);
                item.GetDisplayName(SIGDN_FILESYSPATH, out resultFileName);
                return true;
            }
            finally
            {
                Marshal.ReleaseComObject(dialog);
            }
        }

        public string GetResultFileName()
        {
            return resultFileName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
        private static extern int SHCreateItemFromParsingName(string pszPath, IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IShellItem ppv);

        [ComImport, Guid("DC1C5A9C-E88A-4dde-A5A1-60F82A20AEF7")]
        private class FileOpenDialogCoClass
        {
        }

        // Methods up to the last one called, in vtable order; those not called are placeholders.
        [ComImport, Guid("42f85136-db7e-439c-85f1-e4075d135fc8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IFileDialog
        {
            [PreserveSig] int Show(IntPtr parent);
            void SetFileTypes();
            void SetFileTypeIndex();
            void GetFileTypeIndex();
            void Advise();
            void Unadvise();
            void SetOptions(Win32.FOS fos);
            void GetOptions();
            void SetDefaultFolder();
            void SetFolder(IShellItem psi);
            void GetFolder();
            void GetCurrentSelection();
            void SetFileName();
            void GetFileName();
            void SetTitle();
            void SetOkButtonLabel();
            void SetFileNameLabel();
            void GetResult(out IShellItem ppsi);
        }

        /// <summary>
        /// Only the first three methods are declared, so GetDisplayName must stay third to match
        /// the vtable.
        /// </summary>
        [ComImport, Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItem
        {
            void BindToHandler();
            void GetParent();
            void GetDisplayName(uint sigdnName, [MarshalAs(UnmanagedType.LPWStr)] out string ppszName);
        }
    }
}
