/*
 * Answers feature questions by comparing the Visual Studio version against fixed thresholds, which
 * relies on VisualStudioVer values rising with each release. For VS2012, HasMetroUI,
 * HasInternalDiff and HasInternalMerge are true, while HasBrokenDiffReload and
 * HasBrokenSccGlyphRefresh are false.
 */
using PriveLix.Utils;

namespace PriveLix.VS
{
    internal class Capabilities
    {
        private readonly VisualStudioVer vsVersion;

        public Capabilities(VisualStudioVer vsVersion)
        {
            this.vsVersion = vsVersion;
        }

        public bool HasMetroUI
        {
            get { return this.vsVersion >= VisualStudioVer.VS2012; }
        }

        public bool HasMefBasedQuickDiff
        {
            get { return this.vsVersion >= VisualStudioVer.VS2010; }
        }

        public bool HasWpfBasedStatusBar
        {
            get { return this.vsVersion >= VisualStudioVer.VS2010; }
        }

        public bool HasInternalDiff
        {
            get { return this.vsVersion >= VisualStudioVer.VS2012; }
        }

        public bool HasBrokenDiffReload
        {
            get { return this.vsVersion >= VisualStudioVer.VS2013; }
        }

        public bool HasInternalMerge
        {
            get { return this.vsVersion >= VisualStudioVer.VS2012; }
        }

        public bool HasMainMenuService
        {
            get { return this.vsVersion >= VisualStudioVer.VS2010; }
        }

        public bool HasStatusIconAutoRefresh
        {
            // This is the only flag that holds for versions below VS2010 and turns off from VS2010
            // onward, the reverse of the other VS2010 checks.
            get { return this.vsVersion < VisualStudioVer.VS2010; }
        }

        public bool HasBackgroundSolutionLoad
        {
            get { return this.vsVersion >= VisualStudioVer.VS2010; }
        }

        public bool HasBrokenSccGlyphRefresh
        {
            get { return this.vsVersion >= VisualStudioVer.VS2015; }
        }
    }
}
