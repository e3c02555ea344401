// Stands in for the old Visual Studio SDK helper library (namespaces Microsoft.VisualStudio.VSIP, .Helper and .Int),
// which no served package holds: only the members that PriveLix.VS calls, each doing its work through the current
// Visual Studio SDK (Microsoft.VisualStudio.SDK). Compiled into PriveLix.VS.
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Shell = Microsoft.VisualStudio.Shell;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using Constants = Microsoft.VisualStudio.OLE.Interop.Constants;

namespace Microsoft.VisualStudio.VSIP
{
    /// <summary>HRESULTs, GUIDs and Win32 calls of the old helper library.</summary>
    public static class NativeMethods
    {
        public const int S_OK = VSConstants.S_OK;
        public const int S_FALSE = VSConstants.S_FALSE;
        public const int E_FAIL = VSConstants.E_FAIL;
        public const int E_INVALIDARG = VSConstants.E_INVALIDARG;
        public const int E_NOTIMPL = VSConstants.E_NOTIMPL;
        public const int OLECMDERR_E_NOTSUPPORTED = (int)Constants.OLECMDERR_E_NOTSUPPORTED;
        public const int OLECMDERR_E_UNKNOWNGROUP = (int)Constants.OLECMDERR_E_UNKNOWNGROUP;
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_SYSKEYDOWN = 0x0104;
        public const int WM_SYSCOLORCHANGE = 0x0015;
        public const int SWP_NOZORDER = 0x0004;
        public const int SWP_NOACTIVATE = 0x0010;

        public static readonly Guid GUID_ItemType_PhysicalFile = VSConstants.GUID_ItemType_PhysicalFile;
        public static readonly Guid GUID_ItemType_PhysicalFolder = VSConstants.GUID_ItemType_PhysicalFolder;
        public static readonly Guid GUID_ItemType_SubProject = VSConstants.GUID_ItemType_SubProject;
        public static readonly Guid GUID_ItemType_VirtualFolder = VSConstants.GUID_ItemType_VirtualFolder;
        public static readonly Guid GUID_VSStandardCommandSet = VSConstants.GUID_VSStandardCommandSet97;
        public static readonly Guid GUID_VSStandardCommandSet97 = VSConstants.GUID_VSStandardCommandSet97;

        public static bool Succeeded(int hr) => ErrorHandler.Succeeded(hr);

        public static bool Failed(int hr) => ErrorHandler.Failed(hr);

        public static int ThrowOnFailure(int hr) => ErrorHandler.ThrowOnFailure(hr);

        [DllImport("user32.dll")]
        public static extern IntPtr SetParent(IntPtr hWnd, IntPtr hWndParent);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int flags);

        public static class OLECMDTEXT
        {
            /// <summary>Writes text into the OLECMDTEXT structure that pCmdText points at.</summary>
            public static void SetText(IntPtr pCmdText, string text) => Shell.VsShellUtilities.SetOleCmdText(pCmdText, text);
        }

        /// <summary>A System.IO.Stream over an OLE IStream.</summary>
        public class DataStreamFromComStream : Microsoft.Internal.VisualStudio.Shell.DataStreamFromComStream
        {
            public DataStreamFromComStream(IStream comStream) : base(comStream)
            {
            }
        }
    }
}

namespace Microsoft.VisualStudio.VSIP.Helper
{
    /// <summary>
    /// The old helper package: overridable CreateTool, GetPropertyPage, QueryClose, QueryStatus,
    /// Exec and ResetDefaults, on top of the current managed package framework.
    /// </summary>
    public abstract class Package : Shell.Package, IVsPackage, IOleCommandTarget
    {
        protected virtual int CreateTool(ref Guid persistenceSlot) => VSConstants.E_NOTIMPL;

        /// <summary>
        /// Every tool window request goes to CreateTool, which returns E_NOTIMPL by default.
        /// Shell.Package's own creation of tool window panes is skipped here.
        /// </summary>
        protected override int CreateToolWindow(ref Guid toolWindowType, int id) => CreateTool(ref toolWindowType);

        protected virtual VSPROPSHEETPAGE GetPropertyPage(ref Guid guidPage) => new VSPROPSHEETPAGE();

        int IVsPackage.GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage)
        {
            ppage[0] = GetPropertyPage(ref rguidPage);
            return VSConstants.S_OK;
        }

        protected virtual bool QueryClose() => true;

        protected override int QueryClose(out bool canClose)
        {
            canClose = QueryClose();
            return VSConstants.S_OK;
        }

        protected virtual void ResetDefaults(uint flags)
        {
        }

        int IVsPackage.ResetDefaults(uint grfFlags)
        {
            ResetDefaults(grfFlags);
            return VSConstants.S_OK;
        }

        protected virtual int QueryStatus(ref Guid guidCmdGroup, uint cmds, OLECMD[] prgCmds, IntPtr pCmdText)
            => (int)Constants.OLECMDERR_E_UNKNOWNGROUP;

        protected virtual int Exec(ref Guid guidCmdGroup, uint cmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
            => (int)Constants.OLECMDERR_E_UNKNOWNGROUP;

        /// <summary>
        /// Re-implementing IOleCommandTarget here replaces the dispatch that Shell.Package does
        /// through its OleMenuCommandService. Commands added to that service are never reached
        /// unless the derived package's QueryStatus and Exec pass them on; with the defaults, every
        /// command group answers OLECMDERR_E_UNKNOWNGROUP.
        /// </summary>
        int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
            => QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);

        int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
            => Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
    }

    /// <summary>A registration attribute of the old helper library (the package framework's one).</summary>
    public abstract class RegistrationAttribute : Shell.RegistrationAttribute
    {
    }

    /// <summary>The old attributes, each registering through its package-framework counterpart.</summary>
    public abstract class DelegatingRegistrationAttribute : RegistrationAttribute
    {
        protected abstract Shell.RegistrationAttribute Registration { get; }

        public override void Register(RegistrationContext context) => Registration.Register(context);

        public override void Unregister(RegistrationContext context) => Registration.Unregister(context);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterLoadKeyAttribute : DelegatingRegistrationAttribute
    {
        private readonly Shell.ProvideLoadKeyAttribute registration;

        public RegisterLoadKeyAttribute(string minimumEdition, string productVersion, string productName, string companyName, int resourceId)
        {
            registration = new Shell.ProvideLoadKeyAttribute(minimumEdition, productVersion, productName, companyName, (short)resourceId);
        }

        protected override Shell.RegistrationAttribute Registration => registration;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultRegistryRootAttribute : Attribute
    {
        public DefaultRegistryRootAttribute(string root)
        {
            Root = root;
        }

        public string Root { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InstalledProductRegistrationAttribute : RegistrationAttribute
    {
        /// <summary>The product details come from the package's IVsInstalledProduct.</summary>
        public bool UseInterface { get; set; }

        public override void Register(RegistrationContext context)
        {
            new Shell.InstalledProductRegistrationAttribute(UseInterface, null, null, null).Register(context);
        }

        public override void Unregister(RegistrationContext context)
        {
            new Shell.InstalledProductRegistrationAttribute(null, null, null).Unregister(context);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RegisterAutoLoadAttribute : DelegatingRegistrationAttribute
    {
        private readonly Shell.ProvideAutoLoadAttribute registration;

        public RegisterAutoLoadAttribute(string cmdUiContextGuid)
        {
            registration = new Shell.ProvideAutoLoadAttribute(cmdUiContextGuid);
        }

        protected override Shell.RegistrationAttribute Registration => registration;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProvideKeyBindingTableAttribute : DelegatingRegistrationAttribute
    {
        private readonly Shell.ProvideKeyBindingTableAttribute registration;

        public ProvideKeyBindingTableAttribute(string toolWindowGuid, int nameResourceId)
        {
            registration = new Shell.ProvideKeyBindingTableAttribute(toolWindowGuid, (short)nameResourceId);
        }

        protected override Shell.RegistrationAttribute Registration => registration;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProvideToolWindowAttribute : RegistrationAttribute
    {
        private readonly Type toolType;

        public ProvideToolWindowAttribute(string name, Type toolType)
        {
            Name = name;
            this.toolType = toolType;
        }

        public string Name { get; }
        public string DockingStyle { get; set; }
        public string RelativePosition { get; set; }
        public string DockedWith { get; set; }

        private Shell.ProvideToolWindowAttribute CreateRegistration()
        {
            var registration = new Shell.ProvideToolWindowAttribute(toolType) { Window = DockedWith };
            if (Enum.TryParse(DockingStyle, out Shell.VsDockStyle style))
                registration.Style = style;
            if (Enum.TryParse(RelativePosition, out Shell.ToolWindowOrientation orientation))
                registration.Orientation = orientation;
            return registration;
        }

        public override void Register(RegistrationContext context) => CreateRegistration().Register(context);

        public override void Unregister(RegistrationContext context) => CreateRegistration().Unregister(context);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProvideServiceAttribute : RegistrationAttribute
    {
        private readonly Type serviceType;

        public ProvideServiceAttribute(Type serviceType)
        {
            this.serviceType = serviceType;
        }

        public string ServiceName { get; set; }

        public override void Register(RegistrationContext context)
            => new Shell.ProvideServiceAttribute(serviceType) { ServiceName = ServiceName }.Register(context);

        public override void Unregister(RegistrationContext context)
            => new Shell.ProvideServiceAttribute(serviceType).Unregister(context);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProvideMenuResourceAttribute : DelegatingRegistrationAttribute
    {
        private readonly Shell.ProvideMenuResourceAttribute registration;

        public ProvideMenuResourceAttribute(int resourceId, int version)
        {
            registration = new Shell.ProvideMenuResourceAttribute((short)resourceId, version);
        }

        protected override Shell.RegistrationAttribute Registration => registration;
    }
}

namespace Microsoft.VisualStudio.VSIP.Int
{
}
