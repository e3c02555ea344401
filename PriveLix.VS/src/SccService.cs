/*
 * Connects the add-in to the Visual Studio source control shell. A registration attribute writes
 * an external-marker key for a marker type, and SccProviderService answers the shell's provider,
 * manager and glyph calls. Glyph lookups are passed path by path to the injected
 * ISccStatusProvider. The service itself supplies the image list of custom status icons and
 * remembers the base index the shell assigns to it. GetIconIndexForPathStatus gives an index
 * relative to that base, so it only yields custom-icon positions after the shell has called
 * GetCustomGlyphList. Activation and connection are plain flags that AnyItemsUnderSourceControl
 * reads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSIP;
using Microsoft.VisualStudio.VSIP.Helper;
using PriveLix.Utils;
namespace PriveLix.VS {        
    /// <summary>
    /// Can be applied several times to one class, once per marker type; each instance adds and
    /// removes its own registry key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class MarkersRegistrationAttribute : RegistrationAttribute {
        private readonly Type markerType;
        private readonly string name;

        public MarkersRegistrationAttribute(Type markerType, string name) {
            this.markerType = markerType;
            this.name = name;
        }

        /// <summary>
        /// Writes the marker name as both the default value and DisplayName, and points the key at
        /// the package and at TextMarkerTypeProvider as its service. The key is disposed in the
        /// finally block, so it is closed even when a SetValue throws.
        /// </summary>
        public override void Register(RegistrationContext context) {
            context.Log.WriteLine(string.Format("MarkersRegistrationAttribute: '{0}' - {1}", this.name, this.markerType.GUID.ToString("B")));

            Key key = context.CreateKey(KeyName);
            try {
                key.SetValue(string.Empty, name);
                key.SetValue("DisplayName", name);
                key.SetValue("Package", Guids.Package.ToString("B"));
                key.SetValue("Service", typeof(TextMarkerTypeProvider).GUID.ToString("B"));
            } finally {
                if (key != null)
                    ((IDisposable)key).Dispose();
            }
        }

        /// <summary>
        /// Removes the same key that Register created, since both build the path from KeyName.
        /// </summary>
        public override void Unregister(RegistrationContext context) {
            context.RemoveKey(KeyName);
        }

        private string KeyName {
            // The "B" format writes the GUID in braces with hyphens, the same form used for the
            // Package and Service values.
            get { return string.Format(@"Text Editor\External Markers\{0}", this.markerType.GUID.ToString("B")); }
        }
    }

    /// <summary>
    /// One object serves as the shell's provider, manager and glyph source; most manager calls
    /// other than glyph queries return E_NOTIMPL.
    /// </summary>
    public class SccProviderService : SSccProviderService, ISccProviderService, IVsSccProvider, IVsSccManager2, IVsSccGlyphs, IDisposable {
        #region Private state

        /// <summary>
        /// Four lazily built image lists, one per combination of high contrast and dark theme; each
        /// is created on first request and kept until Dispose.
        /// </summary>
        private ImageList trafficLightsGlyphList;
        private ImageList highContrastGlyphList;
        private ImageList darkTrafficLightsGlyphList;
        private ImageList darkHighContrastGlyphList;

        /// <summary>
        /// Base offset from the shell's last GetCustomGlyphList call; stays 0 until then, so Normal
        /// maps to the same index as Unversioned.
        /// </summary>
        private int currentBaseGlyphIndex;

        /// <summary>
        /// Read only when GetCustomGlyphList runs, so a change affects the next image list request,
        /// not icons already handed out.
        /// </summary>
        private bool highContrast;
        private bool darkTheme;

        private bool isDisposed = false;
        /// <summary>
        /// AnyItemsUnderSourceControl reports 1 only when both isActive and isConnected are true.
        /// </summary>
        private bool isActive = false;
        private bool isConnected = false;

        #endregion

        #region Public construction and properties

        // CALLBACK, no need for event de/registration
        private readonly ISccStatusProvider sccStatusProvider;

        public SccProviderService(ISccStatusProvider sccStatusProvider) {
            this.sccStatusProvider = sccStatusProvider;
        }

        /// <summary>
        /// Only flips the flag read by AnyItemsUnderSourceControl; SetInactive clears it again.
        /// </summary>
        public int SetActive() {
            this.isActive = true;
            return NativeMethods.S_OK;
        }

        public int SetInactive() {
            this.isActive = false;
            return NativeMethods.S_OK;
        }

        /// <summary>
        /// Method is called by VS to detect if one or more items in the solution
        /// are source controlled.  Used to determine whether "Add to Source Control"
        /// should be displayed or "Change Source Control..." on Solution context menu.
        /// </summary>
        public int AnyItemsUnderSourceControl(out int pfResult) {
            // If the package is not active or the plug-in is deactivated by the SCC Manager,
            // then return false. Otherwise, return whether the provider is connected.
            if (!this.isActive) {
                pfResult = 0;
            } else {
                pfResult = isConnected ? 1 : 0;
            }
            return NativeMethods.S_OK;
        }

        /// <summary>
        /// Project registration is not supported; the call is logged with its arguments and
        /// E_NOTIMPL is returned.
        /// </summary>
        public int RegisterSccProject(IVsSccProject2 pscp2Project, string pszSccProjectName, string pszSccAuxPath, string pszSccLocalPath, string pszProvider) {
            Log.Info(                
                "Unexpected call - SccProviderService.RegisterSccProject with arguments: {0} {1} {2} {3} {4}", 
                pscp2Project, pszSccProjectName, pszSccAuxPath, pszSccLocalPath, pszProvider);
            return NativeMethods.E_NOTIMPL;
        }

        public int UnregisterSccProject(IVsSccProject2 pscp2Project) {
            Log.Info("Unexpected call - SccProviderService.UnregisterSccProject with arguments: {0}", pscp2Project);
            return NativeMethods.E_NOTIMPL;
        }

        /// <summary>
        /// Fills one glyph per path, and one status per path when the status array is supplied,
        /// using the first cFiles entries. Returns S_OK if at least one path has the controlled bit
        /// set and S_FALSE otherwise, including when cFiles is 0. For example, three paths where
        /// only the second is controlled still give S_OK.
        /// </summary>
        public int GetSccGlyph(int cFiles, string[] rgpszFullPaths, VsStateIcon[] rgsiGlyphs, uint[] rgdwSccStatus) {
            bool isFilled = false;

            for (int i = 0; i < cFiles; i++) {
                int glyphIndex;
                uint status;
                this.sccStatusProvider.GetSccGlyph(rgpszFullPaths[i], out glyphIndex, out status);

                // The provider's index is cast straight to VsStateIcon, so it can be a standard
                // state icon or an index built from currentBaseGlyphIndex.
                rgsiGlyphs[i] = (VsStateIcon)glyphIndex;
                if (rgdwSccStatus != null) {
                    rgdwSccStatus[i] = status;
                }

                if ((status & (uint)__SccStatus.SCC_STATUS_CONTROLLED) != 0) {
                    isFilled = true;
                }
            }

            return isFilled
                ? NativeMethods.S_OK
                : NativeMethods.S_FALSE;
        }

        public int GetSccGlyphFromStatus(uint dwSccStatus, VsStateIcon[] psiGlyph) {
            return NativeMethods.E_NOTIMPL;
        }

        public int IsInstalled(out int pbInstalled) {
            pbInstalled = 1;
            return NativeMethods.S_OK;
        }

        public int BrowseForProject(out string pbstrDirectory, out int pfOK) {
            pbstrDirectory = null;
            pfOK = 0;
            return NativeMethods.E_NOTIMPL;
        }

        public int CancelAfterBrowseForProject() {
            return NativeMethods.E_NOTIMPL;
        }
        
        /// <summary>
        /// Stores the shell's base index before building the list, so later
        /// GetIconIndexForPathStatus calls use it. It then returns the native handle of the list
        /// that matches the current theme flags. Any failure, such as an empty icon set, is logged
        /// and reported as E_FAIL with a zero handle.
        /// </summary>
        public int GetCustomGlyphList(uint baseIndex, out IntPtr pdwImageListHandle) {
            this.currentBaseGlyphIndex = (int)baseIndex;
            try {
                if (darkTheme) {
                    pdwImageListHandle = GetDarkGlyphList().Handle;
                } else {
                    pdwImageListHandle = GetGlyphList().Handle;
                }
                return NativeMethods.S_OK;
            } catch (Exception ex) {
                Log.ReportException(ex);

                pdwImageListHandle = IntPtr.Zero;
                return NativeMethods.E_FAIL;
            }
        }

        /// <summary>
        /// Repeated calls do nothing because of the flag, and each list is set to null after
        /// disposal.
        /// </summary>
        public void Dispose() {
            if (this.isDisposed) {
                return;
            }

            if (this.trafficLightsGlyphList != null) {
                trafficLightsGlyphList.Dispose();
                trafficLightsGlyphList = null;
            }

            if (this.highContrastGlyphList != null) {
                highContrastGlyphList.Dispose();
                highContrastGlyphList = null;
            }

            if (this.darkTrafficLightsGlyphList != null) {
                darkTrafficLightsGlyphList.Dispose();
                darkTrafficLightsGlyphList = null;
            }

            if (this.darkHighContrastGlyphList != null) {
                darkHighContrastGlyphList.Dispose();
                darkHighContrastGlyphList = null;
            }

            this.isDisposed = true;
        }

        public void Connect() {
            this.isConnected = true;
        }

        public void Disconnect() {
            this.isConnected = false;
        }

        /// <summary>
        /// Normal, Added and Modified take the base slot and the next two, so a base of 30 gives
        /// 30, 31 and 32. Unversioned and any other status give 0.
        /// </summary>
        public int GetIconIndexForPathStatus(PriveLix.VS.Interface.PathStatus pathStatus) {
            switch (pathStatus) {
                case PriveLix.VS.Interface.PathStatus.Unversioned:
                    return 0;
                case PriveLix.VS.Interface.PathStatus.Normal:
                    return this.currentBaseGlyphIndex;
                case PriveLix.VS.Interface.PathStatus.Added:
                    return 1 + this.currentBaseGlyphIndex;
                case PriveLix.VS.Interface.PathStatus.Modified:
                    return 2 + this.currentBaseGlyphIndex;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Only records the choice; the next GetCustomGlyphList call picks the matching list.
        /// </summary>
        public void SetHighContrastIcons(bool highContrast) {
            this.highContrast = highContrast;
        }

        public void SetDarkThemeIcons(bool darkTheme) {
            this.darkTheme = darkTheme;
        }

		#endregion

		#region Private functions

		/// <summary>
		/// ImageSize comes from the first icon, and the ImageList scales the other icons to it. An
		/// empty array throws IndexOutOfRangeException here.
		/// </summary>
		private static System.Windows.Forms.ImageList CreateCustomGlyphList(Icon[] icons) {
            ImageList result = new ImageList();
            result.ImageSize = icons[0].Size;
            foreach (Icon icon in icons) {
                result.Images.Add(icon);
            }
            return result;
        }

        /// <summary>
        /// Returns the light-theme list, building the high-contrast or normal variant on first use
        /// and reusing it afterwards.
        /// </summary>
        private ImageList GetGlyphList() {
            if (this.highContrast) {
                if (this.highContrastGlyphList == null) {
                    this.highContrastGlyphList = CreateCustomGlyphList(StatusIconsLoader.GetSolutionExplorerIcons(highContrast: true, darkTheme: false));
                }
                return this.highContrastGlyphList;
            }

            if (this.trafficLightsGlyphList == null) {
                this.trafficLightsGlyphList = CreateCustomGlyphList(StatusIconsLoader.GetSolutionExplorerIcons(highContrast: false, darkTheme: false));
            }
            return this.trafficLightsGlyphList;
        }

        /// <summary>
        /// Same caching pattern as GetGlyphList, for the two dark-theme variants.
        /// </summary>
        private ImageList GetDarkGlyphList() {
            if (this.highContrast) {
                if (this.darkHighContrastGlyphList == null) {
                    this.darkHighContrastGlyphList = CreateCustomGlyphList(StatusIconsLoader.GetSolutionExplorerIcons(highContrast: true, darkTheme: true));
                }
                return this.darkHighContrastGlyphList;
            }

            if (this.darkTrafficLightsGlyphList == null) {
                this.darkTrafficLightsGlyphList = CreateCustomGlyphList(StatusIconsLoader.GetSolutionExplorerIcons(false, true));
            }
            return this.darkTrafficLightsGlyphList;
        }

		#endregion
	}
}
