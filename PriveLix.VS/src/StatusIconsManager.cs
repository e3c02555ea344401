/*
 * Drives the source-control status bar icons and the provider registration. Connect attaches the
 * icon manager to the main window, registers the provider and notifies the shell, then loads three
 * icon sets and subscribes to clicks. OnIconClicked forwards each click to one of three public
 * events by icon type. The isConnected flag guards Connect and Disconnect so the click handler is
 * attached at most once. A high-contrast change reconnects to reload the icons, because Connect
 * reads highContrast.
 */
using System;
using System.Drawing;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSIP;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    internal class StatusIconsManager
    {
        private const uint GA_ROOTOWNER = 3;
        /// <summary>
        /// Shell property ids passed to SetProperty and GetProperty in NotifySccProviderChanged.
        /// </summary>
        private const int VSSPROPID_StatusBarClientText = -9032;
        private const int VSSPROPID_ShowSourceControlInStatusBar = -9079;

        private bool highContrast = false;

        private bool isConnected = false;

        private readonly IVsShell shell;
        private readonly IVsUIShell uiShell;
        private readonly IStatusBarIconManager statusBarIconManager;

        private readonly ISccProviderService sccProviderService;
        private readonly IVsRegisterScciProvider registerScciProvider;

        public StatusIconsManager(IVsShell shell, IVsUIShell uiShell, IStatusBarIconManager statusBarIconManager,
            ISccProviderService sccProviderService, IVsRegisterScciProvider registerScciProvider,
            bool hasBrokenSccGlyphRefresh)
        {
            this.shell = shell;
            this.uiShell = uiShell;
            this.statusBarIconManager = statusBarIconManager;

            this.sccProviderService = sccProviderService;
            this.registerScciProvider = registerScciProvider;

            this.hasBrokenSccGlyphRefresh = hasBrokenSccGlyphRefresh;
        }

        public delegate void StatusBarIconClickedDelegate(StatusBarIconEvent msg, int x, int y);

        public event StatusBarIconClickedDelegate StatusBarStatusIconClicked;
        public event StatusBarIconClickedDelegate StatusBarLockIconClicked;
        public event StatusBarIconClickedDelegate StatusBarInfoIconClicked;

        /// <summary>
        /// Set only by the constructor; when true, NotifySccProviderChanged also reads the status
        /// bar property after setting the client text.
        /// </summary>
        private readonly bool hasBrokenSccGlyphRefresh;

        public void Disconnect()
        {
            if (isConnected)
            {
                statusBarIconManager.IconClicked -= OnIconClicked;
                statusBarIconManager.Disconnect();

                sccProviderService.Disconnect();

                isConnected = false;
            }
        }

        public void Connect()
        {
            // Disconnecting first keeps OnIconClicked from being subscribed twice on a repeated
            // call.
            if (isConnected)
                Disconnect();

            // Each step has its own try block, so a failure to attach to the window does not stop
            // provider registration. The icons are still loaded and isConnected is still set if
            // either step throws.
            try
            {
                statusBarIconManager.Connect(GetMainWindowHwnd());
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }

            try
            {
                sccProviderService.Connect();

                // If registration throws, the shell is not notified, since both calls share one
                // try block.
                ActivateSccProvider();
                NotifySccProviderChanged();
            }
            catch (Exception y)
            {
                Log.ReportException(y);
            }

            statusBarIconManager.IconClicked += OnIconClicked;

            Icon[] statusIcons = StatusIconsLoader.GetStatusbarIcons(highContrast);
            statusBarIconManager.SetIcons(StatusBarIconType.Status, statusIcons, 30);

            Icon[] lockIcons = new[] { StatusIconsLoader.GetIsLockedIcon(), StatusIconsLoader.GetNeedsLockIcon() };
            statusBarIconManager.SetIcons(StatusBarIconType.Lock, lockIcons, 20);

            Icon[] infoIcons = new[] { StatusIconsLoader.GetInfoIcon() };
            statusBarIconManager.SetIcons(StatusBarIconType.Info, infoIcons, 10);

            isConnected = true;
        }

        public void SetHighContrastIcons(bool highContrast)
        {
            // Returning on an unchanged value avoids a needless reconnect and redraw.
            if (this.highContrast == highContrast)
                return;

            this.highContrast = highContrast;

            sccProviderService.SetHighContrastIcons(highContrast);

            if (isConnected)
            {
                // Reconnecting is what swaps the status bar icons, because Connect loads them with
                // the current highContrast value.
                Disconnect();
                Connect();

                Utils.RedrawWindow(GetMainWindowHwnd());
            }
        }

        public void SetDarkThemeIcons(bool darkTheme)
        {
            // Unlike high contrast, there is no early return and no reconnect: only the shell is
            // notified, and only while connected.
            sccProviderService.SetDarkThemeIcons(darkTheme);

            if (isConnected)
            {
                NotifySccProviderChanged();
            }
        }

        public void SetStatusBarStatusIcon(PathStatus status)
        {
            // Indexes follow the order of the status icon set; -1 is the value the lock and info
            // setters pass when nothing should show, and an unlisted status keeps 0, like
            // Versioned.
            int icon = 0;

            switch (status)
            {
                case PathStatus.Empty:
                    icon = -1;
                    break;
                case PathStatus.Versioned:
                    icon = 0;
                    break;
                case PathStatus.UnderVSControl:
                    icon = 1;
                    break;
                case PathStatus.ExcludedFromVSControl:
                    icon = 2;
                    break;
            }

            statusBarIconManager.SetCurrentIcon(StatusBarIconType.Status, icon);
        }

        public void SetStatusBarLockIcon(int lockCount)
        {
            // Any nonzero count, negative included, selects index 0, the first lock icon; this
            // method never selects the second.
            statusBarIconManager.SetCurrentIcon(StatusBarIconType.Lock, lockCount != 0 ? 0 : -1);
        }

        public void SetStatusBarInfoIcon(bool show)
        {
            statusBarIconManager.SetCurrentIcon(StatusBarIconType.Info, show ? 0 : -1);
        }

        public int GetIconIndexForPathStatus(PathStatus pathStatus)
        {
            // The fallback table is offset from SetStatusBarStatusIcon: Versioned maps to 1 here
            // and 0 there, and Empty to 0 here and -1 there.
            if (isConnected)
                return sccProviderService.GetIconIndexForPathStatus(pathStatus);

            return GetDefaultIconIndexForPathStatus(pathStatus);
        }

        private static int GetDefaultIconIndexForPathStatus(PathStatus pathStatus)
        {
            switch (pathStatus)
            {
                case PathStatus.Empty:
                    return 0;
                case PathStatus.Versioned:
                    return 1;
                case PathStatus.UnderVSControl:
                    return 2;
                case PathStatus.ExcludedFromVSControl:
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Events with no subscribers are skipped, and icon types not listed are ignored.
        /// </summary>
        private void OnIconClicked(StatusBarIconType iconType, StatusBarIconEvent iconEvent, int x, int y)
        {
            switch (iconType)
            {
                case StatusBarIconType.Status:
                    if (StatusBarStatusIconClicked != null)
                        StatusBarStatusIconClicked(iconEvent, x, y);
                    break;

                case StatusBarIconType.Lock:
                    if (StatusBarLockIconClicked != null)
                        StatusBarLockIconClicked(iconEvent, x, y);
                    break;

                case StatusBarIconType.Info:
                    if (StatusBarInfoIconClicked != null)
                        StatusBarInfoIconClicked(iconEvent, x, y);
                    break;
            }
        }

        private IntPtr GetMainWindowHwnd()
        {
            IntPtr hwnd;
            int hr = uiShell.GetDialogOwnerHwnd(out hwnd);
            NativeMethods.ThrowOnFailure(hr);
            // The dialog owner window is walked up to its root owner to reach the top-level
            // window; a failed HRESULT throws, which Connect catches and logs.
            return Win32.GetAncestor(hwnd, GA_ROOTOWNER);
        }

        private void ActivateSccProvider()
        {
            // Throws on a failed HRESULT, which makes Connect skip NotifySccProviderChanged.
            int hr = registerScciProvider.RegisterSourceControlProvider(Guids.SccProvider);
            NativeMethods.ThrowOnFailure(hr);
        }

        private void NotifySccProviderChanged()
        {
            int hr = shell.SetProperty(VSSPROPID_StatusBarClientText, true);
            NativeMethods.ThrowOnFailure(hr);

            if (hasBrokenSccGlyphRefresh)
            {
                object value;
                // The value read is discarded; only the call and its HRESULT check take effect
                // here.
                hr = shell.GetProperty(VSSPROPID_ShowSourceControlInStatusBar, out value);
                NativeMethods.ThrowOnFailure(hr);
            }
        }
    }
}
