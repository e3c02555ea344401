/*
 * The command ids of guidCommandSet under the names the command table (Configurator) and the host
 * use. Each name stands for the cmdid of the same purpose in PriveLix_VS_UICmdSet.cs; a name that
 * no cmdid carries takes a free id in the range of its menu surface.
 */
namespace PriveLix.VS.UI {
  using C = guidCommandSet;

  /// <summary>
  /// Every member is a compile-time constant, so an assembly that uses these names copies the
  /// number in when it is built. If a cmdid in guidCommandSet changes, each such assembly keeps the
  /// old id until it is rebuilt. Many names differ from their cmdid (ShowChanges maps to a Status
  /// cmdid, Properties to Props, RevertChanges to Revert), so search by the cmdid on the right
  /// rather than by this name.
  /// </summary>
  public class Commands {
    // Main menu and general commands.
    public const int MainMenuShowChanges = C.cmdidMainMenuStatus;
    public const int MainMenuUpdate = C.cmdidMainMenuUpdate;
    public const int MainMenuCommit = C.cmdidMainMenuCommit;
    public const int MainMenuCreatePatch = C.cmdidMainMenuCreatePatch;
    public const int MainMenuApplyPatch = C.cmdidMainMenuApplyPatch;
    public const int MainMenuShowHistory = C.cmdidMainMenuShowHistory;
    /// <summary>
    /// The main menu group has a release-lock command but no get-lock one, unlike the solution,
    /// item, Folder View, code and Pending Changes groups.
    /// </summary>
    public const int MainMenuReleaseLock = C.cmdidMainMenuReleaseLock;
    public const int MainMenuDiskBrowser = C.cmdidMainMenuDiskBrowser;
    public const int MainMenuRepoBrowser = C.cmdidMainMenuRepoBrowser;
    public const int MainMenuRepoCfg = C.cmdidMainMenuRepoCfg;
    public const int MainMenuProperties = C.cmdidMainMenuProps;
    public const int MainMenuMerge = C.cmdidMainMenuMerge;
    public const int MainMenuUpdateToRevision = C.cmdidMainMenuUpdateToRevision;
    public const int MainMenuRevertChanges = C.cmdidMainMenuRevert;
    /// <summary>
    /// Branch and Switch have no MainMenu prefix but map to main menu cmdids; Pending Changes has
    /// its own Branch and Switch further down.
    /// </summary>
    public const int Branch = C.cmdidMainMenuBranch;
    public const int Switch = C.cmdidMainMenuSwitch;
    /// <summary>
    /// AddSolution and AddSolutionInAddToScc each have their own cmdid, so code that matches one of
    /// these ids does not match the other.
    /// </summary>
    public const int AddSolution = C.cmdidAddSolution;
    public const int AddSolutionInAddToScc = C.cmdidAddSolutionInAddToScc;
    /// <summary>
    /// GetSolution and FileMenuGetSolution are likewise two separate ids with separate cmdids.
    /// </summary>
    public const int GetSolution = C.cmdidGetSolution;
    public const int FileMenuGetSolution = C.cmdidFileMenuGetSolution;
    public const int UpgradeWcFormat = C.cmdidUpgradeWcFormat;
    public const int CleanupWorkingCopy = C.cmdidCleanup;
    public const int ConfigureDirectories = C.cmdidConfigureDirs;
    public const int Options = C.cmdidOptions;
    /// <summary>
    /// Registration maps to cmdidPriveLixRegistration; the name here drops the product prefix.
    /// </summary>
    public const int Registration = C.cmdidPriveLixRegistration;
    public const int AboutPriveLix = C.cmdidAboutPriveLix;
    public const int OpenMainMenu = C.cmdidOpenMainMenu;
    /// <summary>
    /// PendingChanges maps to cmdidPC itself; every other PendingChanges name below maps to a
    /// longer cmdidPC name.
    /// </summary>
    public const int PendingChanges = C.cmdidPC;
    public const int RefreshStatus = C.cmdidRefreshStatus;
    /// <summary>
    /// A Visual Studio combo box uses one id for its value and another to fetch its item list, so
    /// these two map to separate cmdids.
    /// </summary>
    public const int WCRootCombo = C.cmdidWCRootCombo;
    public const int WCRootComboGetList = C.cmdidWCRootComboGetList;
    public const int MainMenuOpenWebInterface = C.cmdidMainMenuOpenWebInterface;
    public const int OnlineHelp = C.cmdidOnlineHelp;
    public const int ReportProblem = C.cmdidReportProblem;

    // Status bar icons and their context menus. ShowInfo and InfoMenu have no cmdid; they take
    // the first free ids after the 0xA30 to 0xA39 group.
    public const int StatusBarStatusMenu = C.cmdidSBStatusMenu;
    /// <summary>
    /// StatusBarStatusMenu, StatusBarLockMenu and StatusBarReleaseLock map to cmdidSB names; the
    /// two ids after them are literals.
    /// </summary>
    public const int StatusBarLockMenu = C.cmdidSBLockMenu;
    public const int StatusBarReleaseLock = C.cmdidSBReleaseLock;
    /// <summary>
    /// 0xA3A is 2618; if a cmdid in guidCommandSet ever took this value, two commands would share
    /// one id.
    /// </summary>
    public const int StatusBarShowInfo = 0xA3A;
    /// <summary>
    /// 0xA3B is 2619, one above ShowInfo; the same clash rule applies.
    /// </summary>
    public const int StatusBarInfoMenu = 0xA3B;

    // Solution context menu. ContextCleanup has no cmdid; it takes 0x110, the free solution id.
    public const int SolutionShowChanges = C.cmdidSolutionStatus;
    /// <summary>
    /// SolutionShowChanges above maps to cmdidSolutionStatus. The solution group has patch commands
    /// but no Blame, which the item, Folder View, code and Pending Changes groups all have.
    /// </summary>
    public const int SolutionUpdate = C.cmdidSolutionUpdate;
    public const int SolutionCommit = C.cmdidSolutionCommit;
    public const int SolutionCreatePatch = C.cmdidSolutionCreatePatch;
    public const int SolutionApplyPatch = C.cmdidSolutionApplyPatch;
    public const int SolutionGetLock = C.cmdidSolutionGetLock;
    public const int SolutionReleaseLock = C.cmdidSolutionReleaseLock;
    public const int SolutionShowHistory = C.cmdidSolutionShowHistory;
    public const int SolutionDiskBrowser = C.cmdidSolutionDiskBrowser;
    public const int SolutionRepoBrowser = C.cmdidSolutionRepoBrowser;
    public const int SolutionRepoCfg = C.cmdidSolutionRepoCfg;
    public const int SolutionMerge = C.cmdidSolutionMerge;
    public const int SolutionUpdateToRevision = C.cmdidSolutionUpdateToRevision;
    public const int SolutionRevertChanges = C.cmdidSolutionRevert;
    public const int SolutionProperties = C.cmdidSolutionProps;
    public const int SolutionOpenWebInterface = C.cmdidSolutionOpenWebInterface;
    /// <summary>
    /// ContextAddSolution and ContextUpgradeWcFormat are the solution context menu counterparts of
    /// AddSolution and UpgradeWcFormat in the main group, each with its own cmdid.
    /// </summary>
    public const int ContextAddSolution = C.cmdidContextAddSolution;
    public const int ContextUpgradeWcFormat = C.cmdidContextUpgradeWcFormat;
    /// <summary>
    /// 0x110 is 272. CleanupWorkingCopy in the main group maps to cmdidCleanup, so it is a separate
    /// id and code keyed on one does not see the other.
    /// </summary>
    public const int ContextCleanup = 0x110;

    // Item context menu.
    public const int ItemShowChanges = C.cmdidItemStatus;
    /// <summary>
    /// ItemShowChanges above maps to cmdidItemStatus. The item, Folder View and Pending Changes
    /// groups have Add and Exclude; the solution and code groups do not.
    /// </summary>
    public const int ItemUpdate = C.cmdidItemUpdate;
    public const int ItemCommit = C.cmdidItemCommit;
    public const int ItemShowHistory = C.cmdidItemShowHistory;
    public const int ItemBlame = C.cmdidItemBlame;
    public const int ItemDiskBrowser = C.cmdidItemDiskBrowser;
    public const int ItemRepoBrowser = C.cmdidItemRepoBrowser;
    public const int ItemRepoCfg = C.cmdidItemRepoCfg;
    public const int ItemGetLock = C.cmdidItemGetLock;
    public const int ItemReleaseLock = C.cmdidItemReleaseLock;
    public const int ItemMerge = C.cmdidItemMerge;
    public const int ItemUpdateToRevision = C.cmdidItemUpdateToRevision;
    public const int ItemAdd = C.cmdidItemAdd;
    public const int ItemExclude = C.cmdidItemExclude;
    public const int ItemEditConflicts = C.cmdidItemEditConflicts;
    public const int ItemResolved = C.cmdidItemResolved;
    public const int ItemRevert = C.cmdidItemRevert;
    public const int ItemProperties = C.cmdidItemProps;
    public const int ItemOpenWebInterface = C.cmdidItemOpenWebInterface;

    // Folder View (workspace explorer) context menu. cmdidWSEItemPriveLix is the submenu, as cmdidItemPriveLix.
    public const int WSEItemShowChanges = C.cmdidWSEItemStatus;
    /// <summary>
    /// WSEItemShowChanges above maps to cmdidWSEItemStatus. This group holds the same nineteen
    /// commands as the item group, each under its own WSE cmdid, plus WSEContextUpgradeWcFormat.
    /// </summary>
    public const int WSEItemUpdate = C.cmdidWSEItemUpdate;
    public const int WSEItemCommit = C.cmdidWSEItemCommit;
    public const int WSEItemShowHistory = C.cmdidWSEItemShowHistory;
    public const int WSEItemBlame = C.cmdidWSEItemBlame;
    public const int WSEItemDiskBrowser = C.cmdidWSEItemDiskBrowser;
    public const int WSEItemRepoBrowser = C.cmdidWSEItemRepoBrowser;
    public const int WSEItemRepoCfg = C.cmdidWSEItemRepoCfg;
    public const int WSEItemGetLock = C.cmdidWSEItemGetLock;
    public const int WSEItemReleaseLock = C.cmdidWSEItemReleaseLock;
    public const int WSEItemMerge = C.cmdidWSEItemMerge;
    public const int WSEItemUpdateToRevision = C.cmdidWSEItemUpdateToRevision;
    public const int WSEItemAdd = C.cmdidWSEItemAdd;
    public const int WSEItemExclude = C.cmdidWSEItemExclude;
    public const int WSEItemEditConflicts = C.cmdidWSEItemEditConflicts;
    public const int WSEItemResolved = C.cmdidWSEItemResolved;
    public const int WSEItemRevert = C.cmdidWSEItemRevert;
    public const int WSEItemProperties = C.cmdidWSEItemProps;
    public const int WSEItemOpenWebInterface = C.cmdidWSEItemOpenWebInterface;
    /// <summary>
    /// Besides ContextUpgradeWcFormat in the solution group, this is the only upgrade command among
    /// the context groups.
    /// </summary>
    public const int WSEContextUpgradeWcFormat = C.cmdidWSEContextUpgradeWcFormat;

    // Code window context menu and quick diff.
    public const int CodeShowChanges = C.cmdidCodeStatus;
    /// <summary>
    /// CodeShowChanges above maps to cmdidCodeStatus. The code group repeats the item group without
    /// Add and Exclude, seventeen commands, followed by four quick diff ids.
    /// </summary>
    public const int CodeUpdate = C.cmdidCodeUpdate;
    public const int CodeCommit = C.cmdidCodeCommit;
    public const int CodeShowHistory = C.cmdidCodeShowHistory;
    public const int CodeBlame = C.cmdidCodeBlame;
    public const int CodeDiskBrowser = C.cmdidCodeDiskBrowser;
    public const int CodeRepoBrowser = C.cmdidCodeRepoBrowser;
    public const int CodeRepoCfg = C.cmdidCodeRepoCfg;
    public const int CodeGetLock = C.cmdidCodeGetLock;
    public const int CodeReleaseLock = C.cmdidCodeReleaseLock;
    public const int CodeMerge = C.cmdidCodeMerge;
    public const int CodeUpdateToRevision = C.cmdidCodeUpdateToRevision;
    public const int CodeEditConflicts = C.cmdidCodeEditConflicts;
    public const int CodeResolved = C.cmdidCodeResolved;
    public const int CodeRevert = C.cmdidCodeRevert;
    public const int CodeProperties = C.cmdidCodeProps;
    public const int CodeOpenWebInterface = C.cmdidCodeOpenWebInterface;
    /// <summary>
    /// The four quick diff ids carry no Code prefix but belong to this group and map to
    /// cmdidQuickDiff names.
    /// </summary>
    public const int QuickDiffNext = C.cmdidQuickDiffNext;
    public const int QuickDiffPrev = C.cmdidQuickDiffPrev;
    public const int QuickDiffRevert = C.cmdidQuickDiffRevert;
    public const int QuickDiffCommit = C.cmdidQuickDiffCommit;

    // Pending Changes window: context menu, toolbar and list actions.
    public const int PendingChangesShowChanges = C.cmdidPCStatus;
    /// <summary>
    /// PendingChangesShowChanges above maps to cmdidPCStatus. Besides the item commands, this group
    /// holds Branch, Switch, RevertProperties, toolbar ids and list actions.
    /// </summary>
    public const int PendingChangesUpdate = C.cmdidPCUpdate;
    public const int PendingChangesCommit = C.cmdidPCCommit;
    public const int PendingChangesShowHistory = C.cmdidPCShowHistory;
    public const int PendingChangesDiskBrowser = C.cmdidPCDiskBrowser;
    public const int PendingChangesRepoBrowser = C.cmdidPCRepoBrowser;
    public const int PendingChangesRepoCfg = C.cmdidPCRepoCfg;
    public const int PendingChangesGetLock = C.cmdidPCGetLock;
    public const int PendingChangesReleaseLock = C.cmdidPCReleaseLock;
    public const int PendingChangesMerge = C.cmdidPCMerge;
    public const int PendingChangesUpdateToRevision = C.cmdidPCUpdateToRevision;
    public const int PendingChangesBlame = C.cmdidPCBlame;
    public const int PendingChangesEditConflicts = C.cmdidPCEditConflicts;
    public const int PendingChangesResolved = C.cmdidPCResolved;
    public const int PendingChangesRevert = C.cmdidPCRevert;
    /// <summary>
    /// RevertProperties appears only in this group; no other group has a properties-only revert id.
    /// </summary>
    public const int PendingChangesRevertProperties = C.cmdidPCRevertProperties;
    public const int PendingChangesProperties = C.cmdidPCProps;
    public const int PendingChangesBranch = C.cmdidPCBranch;
    public const int PendingChangesSwitch = C.cmdidPCSwitch;
    public const int PendingChangesOpenWebInterface = C.cmdidPCOpenWebInterface;
    public const int PendingChangesAdd = C.cmdidPCAdd;
    public const int PendingChangesExclude = C.cmdidPCExclude;
    public const int PendingChangesOpen = C.cmdidPCOpen;
    public const int PendingChangesAddToIgnoreList = C.cmdidPCAddToIgnoreList;
    public const int PendingChangesDelete = C.cmdidPCDelete;
    public const int PendingChangesViewInSolutionExplorer = C.cmdidPCViewInSolutionExplorer;
    /// <summary>
    /// Primary and Secondary map to cmdidPCPrimary and cmdidPCSecondary; their names do not say
    /// which command either one runs.
    /// </summary>
    public const int PendingChangesPrimaryAction = C.cmdidPCPrimary;
    public const int PendingChangesSecondaryAction = C.cmdidPCSecondary;
    public const int PendingChangesShowUnversioned = C.cmdidPCShowUnversioned;
    /// <summary>
    /// The toolbar has its own Open and ShowChanges ids, separate from PendingChangesOpen and
    /// PendingChangesShowChanges, so code that matches one does not match the other.
    /// </summary>
    public const int PendingChangesToolbarOpen = C.cmdidPCToolbarOpen;
    public const int PendingChangesToolbarShowChanges = C.cmdidPCToolbarStatus;
    public const int PendingChangesToolbarPreviousFile = C.cmdidPCToolbarPrevious;
    public const int PendingChangesToolbarNextFile = C.cmdidPCToolbarNext;
    public const int PendingChangesToolbar = C.cmdidPCToolbar;
    /// <summary>
    /// PendingChangesMenu maps to cmdidPCMenu, while PendingCommitsMenu below is the literal 0x0774
    /// (1908), one above 0x773 (1907); a cmdid added at 0x774 would clash with it.
    /// </summary>
    public const int PendingChangesMenu = C.cmdidPCMenu;

    // Context menu of the older Pending Commits window; no cmdid, so the first free id after
    // cmdidVSVNToolbar 0x773.
    public const int PendingCommitsMenu = 0x0774;
  }
}
