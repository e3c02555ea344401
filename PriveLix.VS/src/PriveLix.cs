/*
 * Implements the Visual Studio package that hosts the Subversion integration, with its
 * registration declared through attributes. Initialize builds the shell Services and stops there
 * in command-line mode. Otherwise it creates the solution and user property storages and the
 * VisualStudio wrapper, then either creates the Core coordinator or defers it. The coordinator is
 * deferred while the shell is in zombie mode, until OnShellPropertyChange reports that mode
 * ending. Command status and execution for the package's own command set go to the VisualStudio
 * wrapper. Solution properties and per-user options are read and written through the two storages
 * under one key. Dispose tears these down again.
 */
namespace PriveLix.VS
{
  using System;
  using System.Runtime.InteropServices;
  using System.Reflection;
  using System.Windows.Forms;
  using Microsoft.VisualStudio;
  using Microsoft.VisualStudio.VSIP;
  using Microsoft.VisualStudio.OLE.Interop;
  using Microsoft.VisualStudio.TextManager.Interop;
  using Microsoft.VisualStudio.Shell.Interop;
  using Microsoft.VisualStudio.VSIP.Helper;
  using global::PriveLix.Utils;

  // The registration attributes are read when the package is registered rather than at run time.
  // They declare the load key, source control provider, auto-load context and key bindings. They
  // also declare the tool window and its visibility, the proffered services, menus, solution
  // properties, settings pages and the four line-marker types.
  [RegisterLoadKey("Standard", "1.0", "PriveLix", "PriveLix", 106)]
  [SccProviderRegistration("PriveLix")]
  [DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\7.1")]
  [InstalledProductRegistration(UseInterface=true)]
  [Guid("133240D5-FAFA-4868-8FD7-5190A259E676")]
  [RegisterAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
  [ProvideKeyBindingTable("{8997B46C-3897-4D82-8579-FC00D8BB918A}", 1100)]
  [ProvideToolWindow("Pending Changes", typeof(PendingChangesToolWindowControl),
                     DockingStyle = "Tabbed", RelativePosition = "Right",
                     DockedWith = "{3AE79031-E1BC-11D0-8F78-00A0C9110057}")] // SolutionExplorer
  [ProvideToolWindowVisibility(typeof(PendingChangesToolWindowControl),
                               "{B0EF6201-D709-4533-8F30-FA8C06FEBD9A}")]
  [ProvideService(typeof(TextMarkerTypeProvider), ServiceName = "PriveLix Text Marker Service")]
  [ProvideService(typeof(SSccProviderService), ServiceName = "PriveLix Scc Provider Service")]
  [ProvideService(typeof(SWorkspaceExplorerService), ServiceName = "PriveLix Workspace Explorer Service")]
  [ProvideMenuResource(1000, 1)]
  [SolutionPropsRegistration("PriveLix")]
  [SettingsPageRegistration("74E2C0B0-8415-46b9-8CD0-9D760CD5D434", "PriveLix", "General", 7000, 7001)]
  [SettingsPageRegistration("87A0ED0C-45FD-4883-B6AE-1F623A1CC9CA", "PriveLix", "Code Review", 7000, 7002)]
  [MarkersRegistration(typeof(LineAddedMarkerType), "PriveLix Added Line")]
  [MarkersRegistration(typeof(LineChangedMarkerType), "PriveLix Changed Line")]
  [MarkersRegistration(typeof(LineDeletedMarkerType), "PriveLix Deleted Line")]
  [MarkersRegistration(typeof(IncrementalMarkerType), "PriveLix Incremental Change")]
  public class PriveLixVsipPackage :
    Package, IVsInstalledProduct, IVsPersistSolutionProps, IVsPersistSolutionOpts,
    IVsShellPropertyEvents
  {
    // This single key names the solution-properties section and the user-options stream, and is
    // also returned as the official product name.
    private const string solutionPersistanceKey = "PriveLix";

    private Services services;
    private VisualStudio visualStudio;
    private SolutionPropertyStorage solutionPropertyStorage;
    private UserPropertyStorage userPropertyStorage;
    // Stays null until InitializeCoordinator runs, which may happen late or never, so Dispose
    // checks for null.
    private global::PriveLix.Core.Coordinator coordinator;
    // Non-zero only while this package is subscribed to shell property events; zero means there is
    // nothing to unsubscribe.
    private uint shellServiceCookie;

    protected override void Initialize()
    {
      try
      {
        // Services must exist before IsCommandLineMode, which reads this.services.Shell.
        this.services = new Services(this);
        if (this.IsCommandLineMode())
        {
          // In command-line mode, the storages, visualStudio and coordinator all remain null.
          return;
        }

        this.solutionPropertyStorage = new SolutionPropertyStorage();
        this.userPropertyStorage = new UserPropertyStorage();
        this.visualStudio = new VisualStudio(this.services, this.solutionPropertyStorage, this.userPropertyStorage, new Capabilities(this.GetVSVersion()));

        // While the shell reports the zombie property as true, coordinator creation waits for
        // OnShellPropertyChange; otherwise it happens immediately.
        if (this.IsZombieMode())
          this.AdviseShellPropertyChanges();
        else
          this.InitializeCoordinator();          
      }
      catch (Exception e)
      {
        global::PriveLix.Utils.Log.ReportException(e);
        // After logging, the exception is rethrown so the shell still sees that package
        // initialization failed.
        throw;
      }
    }

    private void AdviseShellPropertyChanges()
    {
      IVsShell shellService = (IVsShell)this.GetService(typeof(SVsShell));
      // Registers this package as the IVsShellPropertyEvents sink; the returned cookie is the only
      // way to unsubscribe later.
      int rc = shellService.AdviseShellPropertyChanges(this, out this.shellServiceCookie);
      NativeMethods.ThrowOnFailure(rc);
    }

    private void UnadviseShellPropertyChanges()
    {
      // Both Dispose and OnShellPropertyChange call this, and resetting the cookie to zero makes
      // the second call do nothing.
      if (this.shellServiceCookie != 0)
      {
        IVsShell shellService = (IVsShell)this.GetService(typeof(SVsShell));
        int rc = shellService.UnadviseShellPropertyChanges(
          this.shellServiceCookie);
        NativeMethods.ThrowOnFailure(rc);
        this.shellServiceCookie = 0;
      }    
    }

    #region IVsShellPropertyEvents Members

    public int OnShellPropertyChange(int propid, object var)
    {
      int rc = 0;
      if (propid == (int) __VSSPROPID.VSSPROPID_Zombie)
      {
        // The new property value is passed in var, and false means the shell is leaving zombie
        // mode.
        bool fEnabling = (bool) var;
        if (!fEnabling) // are we transitioning to non zombie mode.
        {
          try
          {
            // The sink is removed right after this attempt even if it fails, so the coordinator is
            // created at most once and a failed attempt is not retried.
            this.InitializeCoordinator();
          }
          catch (Exception e)
          {
            global::PriveLix.Utils.Log.ReportException(e);
            rc = VSConstants.E_FAIL; // return failure code so shell will show error
          }
          this.UnadviseShellPropertyChanges();     // we are done with the sink          
        }
      }
      return rc;
    }
    #endregion 

    private void InitializeCoordinator()
    {
      // The Output window wrapper is built from the shell's UI and output services and handed to
      // the coordinator along with visualStudio.
      Interface.IOutputWindow outputWindow = new OutputWindow(this.services.UIShell, this.services.OutputWindow);
      this.coordinator = new global::PriveLix.Core.Coordinator(this.visualStudio, outputWindow);
    }

    protected override void ResetDefaults(uint flags)
    {
    }

    protected override int CreateTool(ref Guid guidPersistanceSlot)
    {
      // The VisualStudio wrapper decides from the persistence slot GUID which tool window to
      // create and what code to return.
      return this.visualStudio.CreateToolFromPersistanceSlot(guidPersistanceSlot);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Unsubscribing happens first, and the coordinator is disposed before visualStudio because
        // it was constructed with it.
        this.UnadviseShellPropertyChanges();
        if (this.coordinator != null)
        {
          this.coordinator.Dispose();
          this.coordinator = null;
        }
        if (this.visualStudio != null)     
        {
          this.visualStudio.Dispose();
          this.visualStudio = null;          
        }

        if (this.solutionPropertyStorage != null)                 
          this.solutionPropertyStorage = null;
                
        if (this.userPropertyStorage != null)
          this.userPropertyStorage = null;
      }
      base.Dispose(disposing);
    }

    protected override VSPROPSHEETPAGE GetPropertyPage(ref Guid guidPage)
    {
      // The options page is supplied as an existing native window: all dialog-template fields stay
      // zero, and hwndDlg takes the handle from GetOptionsPage.
      return new VSPROPSHEETPAGE()
      {
        dwSize = (uint)Marshal.SizeOf(typeof(VSPROPSHEETPAGE)),
        dwFlags = 0,
        HINSTANCE = IntPtr.Zero,
        dwTemplateSize = 0,
        pTemplate = IntPtr.Zero,
        pfnDlgProc = IntPtr.Zero,
        lParam = IntPtr.Zero,
        pfnCallback = IntPtr.Zero,
        pcRefParent = IntPtr.Zero,
        dwReserved = 0,
        wTemplateId = 0,
        hwndDlg = this.visualStudio.GetOptionsPage(guidPage)
      };
    }

    protected override bool QueryClose()
    {
      return true;
    }

    protected override int QueryStatus(ref Guid guidCmdGroup, uint cmds, OLECMD[] prgCmds, nint pCmdText)
    {
      if (prgCmds == null)
        throw new ArgumentNullException("prgCmds");

      // Only the first command in the array is examined, and its flags are cleared first so every
      // early return reports none.
      int cmdID = (int)prgCmds[0].cmdID;
      prgCmds[0].cmdf = 0;
      if (guidCmdGroup != Guids.CommandSet)
      {
        return NativeMethods.OLECMDERR_E_UNKNOWNGROUP;
      }

      // pCmdText points to an unmanaged OLECMDTEXT, and only requests for the command name are
      // filled in.
      if (pCmdText != IntPtr.Zero)
      {
        OLECMDTEXT textInfo = (OLECMDTEXT)Marshal.PtrToStructure(pCmdText, typeof(OLECMDTEXT));
        if (textInfo.cmdtextf == (uint)OLECMDTEXTF.OLECMDTEXTF_NAME)
        {
          string cmdText = this.visualStudio.QueryCommandText(cmdID);
          NativeMethods.OLECMDTEXT.SetText(pCmdText, cmdText);
        }
      }

      // An UnSupported status yields OLECMDERR_E_NOTSUPPORTED; any other status is converted to
      // OLECMDF flags by Utils.GetOleCommandFlags.
      Interface.CommandState state = this.visualStudio.QueryStatus(cmdID);
      if (state.status == Interface.CommandStatus.UnSupported)
        return NativeMethods.OLECMDERR_E_NOTSUPPORTED;

      prgCmds[0].cmdf = Utils.GetOleCommandFlags(state);
      return VSConstants.S_OK;
    }

    protected override int Exec(
      ref System.Guid guidCmdGroup, uint cmdID, uint nCmdexecopt, nint pvaIn, nint pvaOut)
    {
      int rc = VSConstants.S_OK;
      // Commands in the package's own set go to visualStudio together with the raw input and
      // output argument pointers; other groups are rejected as unknown.
      if (guidCmdGroup == Guids.CommandSet)
        this.visualStudio.Exec((int) cmdID, pvaIn, pvaOut);
      else
        rc = NativeMethods.OLECMDERR_E_UNKNOWNGROUP;

      return rc;
    }    

    #region IVsInstalledProduct Members
    // Splash and about-box entries are given as resource identifiers from the package's resources.
    public int IdBmpSplash(out uint pIdBmp)
    {
      pIdBmp = 301;
      return VSConstants.S_OK;
    }

    public int OfficialName(out string pbstrName)
    {
      pbstrName = solutionPersistanceKey;
      return VSConstants.S_OK;
    }

    public int ProductID(out string pbstrPID)
    {
      // The product ID is the Version of the ProductVersionAttribute on the executing assembly.
      ProductVersionAttribute productInfo = Attribute.GetCustomAttribute(
        Assembly.GetExecutingAssembly(), typeof(ProductVersionAttribute)) as ProductVersionAttribute;
      pbstrPID = productInfo.Version;
      return VSConstants.S_OK;
    }

    public int ProductDetails(out string pbstrProductDetails)
    {
      pbstrProductDetails = "Integration with Subversion version control. For more information about PriveLix, see the PriveLix website at http://www.svnplugin.example\r\n" +
                            AssemblyCopyright;
      return VSConstants.S_OK;
    }

    public int IdIcoLogoForAboutbox(out uint pIdIco)
    {
      pIdIco = 400;
      return VSConstants.S_OK;
    }
    #endregion IVsInstalledProduct Members

    #region IVsPersistSolutionOpts Members

    public int SaveUserOptions(IVsSolutionPersistence pPersistence)
    {
      // The persistence service answers this by calling WriteUserOptions with a stream for this
      // key; LoadUserOptions leads to ReadUserOptions in the same way.
      return pPersistence.SavePackageUserOpts(this, solutionPersistanceKey);
    }

    public int LoadUserOptions(IVsSolutionPersistence pPersistence, uint grfLoadOpts)
    {
      return pPersistence.LoadPackageUserOpts(this, solutionPersistanceKey);
    }

    public int WriteUserOptions(IStream pOptionsStream, string pszKey)
    {
      this.userPropertyStorage.BulkSave(pOptionsStream);
      return VSConstants.S_OK;
    }

    public int ReadUserOptions(IStream pOptionsStream, string pszKey)
    {
      // userPropertyStorage is null when Initialize returned early in command-line mode, so
      // reading is skipped then.
      if (this.userPropertyStorage != null)
        this.userPropertyStorage.BulkLoad(pOptionsStream);
      return VSConstants.S_OK;
    }

    #endregion IVsPersistSolutionOpts Members

    #region IVsPersistSolutionProps Members

    public int QuerySaveSolutionProps(IVsHierarchy pHierarchy, VSQUERYSAVESLNPROPS[] pqsspSave)
    {
      // Only the solution-level call, where pHierarchy is null, reports real state. For example,
      // after a solution property changes IsDirty is true, so QSP_HasDirtyProps asks the shell to
      // save, which leads to SaveSolutionProps.
      if (pHierarchy != null)
      {
        pqsspSave[0] = VSQUERYSAVESLNPROPS.QSP_HasNoProps;
      }
      else if (this.solutionPropertyStorage.IsDirty)
      {
        pqsspSave[0] = VSQUERYSAVESLNPROPS.QSP_HasDirtyProps;
      }
      else
      {
        pqsspSave[0] = VSQUERYSAVESLNPROPS.QSP_HasNoDirtyProps;
      }
      return VSConstants.S_OK;
    }

    public int SaveSolutionProps(IVsHierarchy pHierarchy, IVsSolutionPersistence pPersistence)
    {
      // The first argument is the preload flag, which requests that this section be read back
      // before projects are loaded.
      return pPersistence.SavePackageSolutionProps(1, null, this, solutionPersistanceKey);
    }

    public int WriteSolutionProps(IVsHierarchy pHierarchy, string pszKey, IPropertyBag pPropBag)
    {
      this.solutionPropertyStorage.BulkSave(pPropBag);
      return VSConstants.S_OK;
    }

    public int ReadSolutionProps(IVsHierarchy pHierarchy, string pszProjectName, string pszProjectMk, string pszKey, int fPreLoad, IPropertyBag pPropBag)
    {
      // Only the solution-level section stored under this package's key is loaded, and only when
      // the storage exists.
      if ((pHierarchy == null) && (solutionPersistanceKey.CompareTo(pszKey) == 0) && (this.solutionPropertyStorage != null))
      {
        this.solutionPropertyStorage.BulkLoad(pPropBag);
      }
      return VSConstants.S_OK;
    }
    
    public int OnProjectLoadFailure(
      IVsHierarchy pStubHierarchy, string pszProjectName, string pszProjectMk, string pszKey)
    {
      return VSConstants.S_OK;
    }

    #endregion IVsPersistSolutionProps Members

    private string AssemblyCopyright
    {
      get
      {
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(
          typeof(AssemblyCopyrightAttribute), false);
        if (attributes.Length == 0)
        {
          return String.Empty;
        }
        return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
      }
    }

    private object GetVsShellProperty(IVsShell shellService, __VSSPROPID propId)
    {
      object value;
      int hr = shellService.GetProperty((int) propId, out value);
      // A failing HRESULT becomes an exception, so callers can cast the returned value to the type
      // they expect.
      NativeMethods.ThrowOnFailure(hr);
      return value;
    }

    private bool IsZombieMode()
    {
      IVsShell vsShell = (IVsShell)this.GetService(typeof(SVsShell));
      return (bool)GetVsShellProperty(vsShell, __VSSPROPID.VSSPROPID_Zombie);
    }

    private bool IsCommandLineMode()
    {
      bool commandLineMode = (bool) GetVsShellProperty(this.services.Shell,
              __VSSPROPID.VSSPROPID_IsInCommandLineMode);
      if (commandLineMode)
      {
        return true;
      }
      return false;
    }

    private string GetVirtualRegistryRoot()
    {
      object value;
      int hr = this.services.Shell.GetProperty((int)__VSSPROPID.VSSPROPID_VirtualRegistryRoot, out value);
      NativeMethods.ThrowOnFailure(hr);
      return (string)value;
    }

    private VisualStudioVer GetVSVersion()
    {
      // Version detection failures are logged and mapped to VSNone, so Initialize still builds
      // Capabilities and continues.
      try
      {
        string root = this.GetVirtualRegistryRoot();
        return VisualStudioUtils.GetVSVersion(root);
      }
      catch (Exception e)
      {        
        global::PriveLix.Utils.Log.Error("Unable to determine Visual Studio version: {0}", e.Message);
        return VisualStudioVer.VSNone;
      }
    }
  }
}
