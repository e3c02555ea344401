/*
 * Shows a fixed "running" message in a window that cannot be resized and sizes itself to its
 * content, centred over a native owner window given by handle, with the view model as its data
 * context. Callers must go through the static factory, since the constructor is private.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Microsoft.VisualStudio.PlatformUI;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    /// <summary>
    /// The modeless status window shown over the Visual Studio main window while TortoiseSVN runs.
    /// </summary>
    internal sealed class TortoiseSvnStatusView : DialogWindow, ITortoiseSvnRunningView
    {
        public static ITortoiseSvnRunningView Create(ITortoiseSvnRunningViewModel viewModel, IntPtr ownerHWND)
        {
            return new TortoiseSvnStatusView(viewModel, ownerHWND);
        }

        private TortoiseSvnStatusView(ITortoiseSvnRunningViewModel viewModel, IntPtr ownerHWND)
        {
            DataContext = viewModel;
            Title = "PriveLix";
            Content = "TortoiseSVN is running...";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Setting the owner through the interop helper ties this WPF window to a Win32 handle,
            // which gives CenterOwner a window to centre on.
            new WindowInteropHelper(this).Owner = ownerHWND;
        }
    }
}
