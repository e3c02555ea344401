using System;
using System.Runtime.InteropServices;

namespace PriveLix.Utils
{
    public static partial class Win32
    {
        [Flags]
        public enum TDF
        {
            ENABLE_HYPERLINKS = 0x0001,
            ALLOW_DIALOG_CANCELLATION = 0x0008,
            USE_COMMAND_LINKS = 0x0010,
            POSITION_RELATIVE_TO_WINDOW = 0x1000,
            SIZE_TO_CONTENT = 0x01000000,
        }

        [Flags]
        public enum TDCBF
        {
            None = 0,
            OK = 0x0001,
            YES = 0x0002,
            NO = 0x0004,
            CANCEL = 0x0008,
            RETRY = 0x0010,
            CLOSE = 0x0020,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct TASKDIALOG_BUTTON
        {
            public int nButtonID;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pszButtonText;
        }

        /// <summary>
        /// The Windows task dialog (TaskDialogIndirect).
        /// </summary>
        public static class TaskDialog
        {
            private const int TDN_HYPERLINK_CLICKED = 3;

            public sealed class Config
            {
                public IntPtr Parent;
                public string WindowTitle;
                public string MainInstruction;
                public string Content;
                public IntPtr MainIcon;
                public TDCBF CommonButtons;
                public TDF Flags;
                public TASKDIALOG_BUTTON[] Buttons;
                public Action<string> OnHyperlinkClicked;
            }

            public static void Show(Config config, out int buttonId)
            {
                var buttons = config.Buttons ?? new TASKDIALOG_BUTTON[0];
                var buttonSize = Marshal.SizeOf(typeof(TASKDIALOG_BUTTON));
                var buttonsMemory = Marshal.AllocHGlobal(buttonSize * Math.Max(buttons.Length, 1));
                try
                {
                    for (var i = 0; i < buttons.Length; i++)
                        Marshal.StructureToPtr(buttons[i], buttonsMemory + i * buttonSize, false);

                    TaskDialogCallback callback = (hwnd, notification, wParam, lParam, refData) =>
                    {
                        if (notification == TDN_HYPERLINK_CLICKED && config.OnHyperlinkClicked != null)
                            config.OnHyperlinkClicked(Marshal.PtrToStringUni(lParam));
                        return 0;
                    };

                    var nativeConfig = new TASKDIALOGCONFIG
                    {
                        cbSize = (uint)Marshal.SizeOf(typeof(TASKDIALOGCONFIG)),
                        hwndParent = config.Parent,
                        dwFlags = config.Flags,
                        dwCommonButtons = config.CommonButtons,
                        pszWindowTitle = config.WindowTitle,
                        hMainIcon = config.MainIcon,
                        pszMainInstruction = config.MainInstruction,
                        pszContent = config.Content,
                        cButtons = (uint)buttons.Length,
                        pButtons = buttonsMemory,
                        pfCallback = callback,
                    };

                    Marshal.ThrowExceptionForHR(TaskDialogIndirect(ref nativeConfig, out buttonId, IntPtr.Zero, IntPtr.Zero));
                    GC.KeepAlive(callback);
                }
                finally
                {
                    for (var i = 0; i < buttons.Length; i++)
                        Marshal.DestroyStructure(buttonsMemory + i * buttonSize, typeof(TASKDIALOG_BUTTON));
                    Marshal.FreeHGlobal(buttonsMemory);
                }
            }

            private delegate int TaskDialogCallback(IntPtr hwnd, int notification, IntPtr wParam, IntPtr lParam, IntPtr refData);

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
            private struct TASKDIALOGCONFIG
            {
                public uint cbSize;
                public IntPtr hwndParent;
                public IntPtr hInstance;
                public TDF dwFlags;
                public TDCBF dwCommonButtons;
                [MarshalAs(UnmanagedType.LPWStr)] public string pszWindowTitle;
                public IntPtr hMainIcon;
                [MarshalAs(UnmanagedType.LPWStr)] public string pszMainInstruction;
                [MarshalAs(UnmanagedType.LPWStr)] public string pszContent;
                public uint cButtons;
                public IntPtr pButtons;
                public int nDefaultButton;
                public uint cRadioButtons;
                public IntPtr pRadioButtons;
                public int nDefaultRadioButton;
                [MarshalAs(UnmanagedType.LPWStr)] public string pszVerificationText;
                [MarshalAs(UnmanagedType.LPWStr)] public string pszExpandedInformation;
                [MarshalAs(UnmanagedType.LPWStr)] public string pszExpandedControlText;
                [MarshalAs(UnmanagedType.LPWStr)] public string pszCollapsedControlText;
                public IntPtr hFooterIcon;
                [MarshalAs(UnmanagedType.LPWStr)] public string pszFooter;
                public TaskDialogCallback pfCallback;
                public IntPtr lpCallbackData;
                public uint cxWidth;
            }

            [DllImport("comctl32.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
            private static extern int TaskDialogIndirect(ref TASKDIALOGCONFIG pTaskConfig, out int pnButton, IntPtr pnRadioButton, IntPtr pfVerificationFlagChecked);
        }
    }
}
