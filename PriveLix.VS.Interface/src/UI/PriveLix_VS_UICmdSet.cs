/*
 * Identifies this package's commands to the host's command system. Each class holds a GUID as a
 * braced const string, and guidCommandSet lists integer command IDs within its set. A command is
 * addressed by GUID and ID together, so the same number means different things under different
 * GUIDs. IDs are grouped by hex range per menu surface: 0x1xx solution, 0x2xx, 0x4xx item, 0x5xx
 * code, 0x6xx and 0x7xx PC, 0x8xx windows and toolbar, 0xAxx general and main menu, 0xBxx WSE.
 */
namespace PriveLix.VS.UI {
  using System;

  /// <summary>
  /// The GUID is kept as a const string so it can appear in attribute arguments and be parsed into
  /// a System.Guid.
  /// </summary>
  public class guidPackage {
    public const string Guid_string = "{133240D5-FAFA-4868-8FD7-5190A259E676}";
  }
  /// <summary>
  /// IDs must be unique within this class. They are const, so their values are inlined into the
  /// assemblies that use them; changing one requires rebuilding those consumers.
  /// </summary>
  public class guidCommandSet {
    public const string Guid_string = "{161ABEEC-5930-4CD8-A5A6-069F6BEB75B1}";
    /// <summary>
    /// The solution IDs are not in numeric order, for example RepoCfg 0x111 sits between 0x106 and
    /// 0x107. Check the whole range before adding an ID: 0x10D to 0x10F are taken, while 0x110 is
    /// free.
    /// </summary>
    public const int cmdidPriveLix = 0x100;
    public const int cmdidSolutionStatus = 0x101;    
    public const int cmdidSolutionUpdate = 0x102;
    public const int cmdidSolutionCommit = 0x103;
    public const int cmdidSolutionShowHistory = 0x104;    
    public const int cmdidSolutionDiskBrowser = 0x105;    
    public const int cmdidSolutionRepoBrowser = 0x106;
    public const int cmdidSolutionRepoCfg = 0x111;
    public const int cmdidSolutionOpenWebInterface = 0x112;
    public const int cmdidSolutionCreatePatch = 0x107;
    public const int cmdidSolutionApplyPatch = 0x108;
    public const int cmdidSolutionGetLock = 0x10E;
    public const int cmdidSolutionReleaseLock = 0x10F;
    public const int cmdidSolutionMerge = 0x109;
    public const int cmdidSolutionUpdateToRevision = 0x10A;
    public const int cmdidSolutionRevert = 0x10B;
    public const int cmdidSolutionProps = 0x10C;
    public const int cmdidContextAddSolution = 0x10D;

    
    /// <summary>
    /// General commands share the 0xAxx range with the main menu, status bar and quick-diff groups,
    /// with values interleaved, such as cmdidOptions 0xA15 among the main menu IDs.
    /// </summary>
    public const int cmdidCleanup = 0xA01;
    public const int cmdidAddSolution = 0xA02;
    public const int cmdidConfigureDirs = 0xA03;
    public const int cmdidOptions = 0xA15;

    public const int cmdidPriveLixRegistration = 0xA04;
    public const int cmdidOnlineHelp = 0xA37;
    public const int cmdidReportProblem = 0xA38;
    public const int cmdidAboutPriveLix = 0xA05;
    public const int cmdidUpgradeWcFormat = 0xA06;
    public const int cmdidContextUpgradeWcFormat = 0xA40;

    /// <summary>
    /// Quick-diff IDs run from 0xA16 to 0xA1A, but 0xA19 between them belongs to
    /// cmdidMainMenuRepoCfg.
    /// </summary>
    public const int cmdidQuickDiffNext = 0xA16;
    public const int cmdidQuickDiffPrev = 0xA17;
    public const int cmdidQuickDiffRevert = 0xA18;
    public const int cmdidQuickDiffCommit = 0xA1A;

    /// <summary>
    /// Main menu IDs mostly run from 0xA07 to 0xA14, but ReleaseLock, RepoCfg and OpenWebInterface
    /// use 0xA35, 0xA19 and 0xA1B.
    /// </summary>
    public const int cmdidMainMenuBranch = 0xA07;
    public const int cmdidMainMenuSwitch = 0xA08;
    public const int cmdidMainMenuStatus = 0xA09;
    public const int cmdidMainMenuUpdate = 0xA0A;
    public const int cmdidMainMenuCommit = 0xA0B;
    public const int cmdidMainMenuProps = 0xA0C;
    public const int cmdidMainMenuReleaseLock = 0xA35;
    public const int cmdidMainMenuShowHistory = 0xA0D;
    public const int cmdidMainMenuDiskBrowser = 0xA0E;
    public const int cmdidMainMenuRepoBrowser = 0xA0F;
    public const int cmdidMainMenuRepoCfg = 0xA19;
    public const int cmdidMainMenuOpenWebInterface = 0xA1B;
    public const int cmdidMainMenuCreatePatch = 0xA10;
    public const int cmdidMainMenuApplyPatch = 0xA11;
    public const int cmdidMainMenuMerge = 0xA12;
    public const int cmdidMainMenuUpdateToRevision = 0xA13;
    public const int cmdidMainMenuRevert = 0xA14;

    /// <summary>
    /// These use 0xA30 to 0xA39, which also hold cmdidOnlineHelp 0xA37 and cmdidReportProblem 0xA38
    /// declared above.
    /// </summary>
    public const int cmdidStatusIconClick = 0xA30;
    public const int cmdidSBStatusMenu = 0xA34;
    public const int cmdidSBReleaseLock = 0xA32;
    public const int cmdidSBLockMenu = 0xA33;
    public const int cmdidSBBranchMenu = 0xA36;
    public const int cmdidGetSolution = 0xA31;
    public const int cmdidFileMenuGetSolution = 0xA39;
    
    public const int cmdidSolutionPriveLix = 0x200;
    /// <summary>
    /// Item IDs mostly share their low byte with the code IDs, such as Status 0x401 and 0x501 or
    /// Blame 0x403 and 0x503. They diverge later, such as Merge 0x40E versus 0x50D and Update 0x440
    /// versus 0x520.
    /// </summary>
    public const int cmdidItemPriveLix = 0x400;
    public const int cmdidItemStatus = 0x401;
    public const int cmdidItemShowHistory = 0x404;
    public const int cmdidItemBlame = 0x403;
    public const int cmdidItemDiskBrowser = 0x405;
    public const int cmdidItemRepoBrowser = 0x406;
    public const int cmdidItemRepoCfg = 0x407;
    public const int cmdidItemOpenWebInterface = 0x408;
    public const int cmdidItemGetLock = 0x409;
    public const int cmdidItemReleaseLock = 0x410;
    public const int cmdidItemMerge = 0x40E;
    public const int cmdidItemUpdateToRevision = 0x40F;
    public const int cmdidItemEditConflicts = 0x41A;
    public const int cmdidItemResolved = 0x41B;
    public const int cmdidItemRevert = 0x040B;
    public const int cmdidItemProps = 0x040D;    
    public const int cmdidItemAdd = 0x0420;
    public const int cmdidItemExclude = 0x0421;
    public const int cmdidItemUpdate = 0x0440;
    public const int cmdidItemCommit = 0x0441;
    
    /// <summary>
    /// Code-window IDs run from 0x500 to 0x522. Do not derive one from its item counterpart by
    /// swapping the high nibble.
    /// </summary>
    public const int cmdidCodePriveLix = 0x500;
    public const int cmdidCodeStatus = 0x501;
    public const int cmdidCodeShowHistory = 0x504;
    public const int cmdidCodeBlame = 0x503;
    public const int cmdidCodeDiskBrowser = 0x505;
    public const int cmdidCodeRepoBrowser = 0x506;
    public const int cmdidCodeRepoCfg = 0x507;
    public const int cmdidCodeOpenWebInterface = 0x508;
    public const int cmdidCodeGetLock = 0x509;
    public const int cmdidCodeReleaseLock = 0x510;
    public const int cmdidCodeMerge = 0x50D;
    public const int cmdidCodeUpdateToRevision = 0x50E;
    public const int cmdidCodeEditConflicts = 0x51A;
    public const int cmdidCodeRevert = 0x50B;
    public const int cmdidCodeResolved = 0x50C;
    public const int cmdidCodeUpdate = 0x0520;
    public const int cmdidCodeCommit = 0x0521;
    public const int cmdidCodeProps = 0x0522;

    /// <summary>
    /// The 0x6xx range holds only these three IDs.
    /// </summary>
    public const int cmdidRefreshStatus = 0x0601;

    public const int cmdidPC = 0x0602;
    public const int cmdidOpenMainMenu = 0x0603;

    /// <summary>
    /// PC IDs are grouped by hex tens: 0x700s for status, update and commit, 0x710s for history and
    /// browsers, 0x720s for locks, 0x730s for merge and blame, 0x740s for conflicts and revert,
    /// 0x750 for props, and 0x760s for item actions through 0x770.
    /// </summary>
    public const int cmdidPCStatus = 0x0700;
    public const int cmdidPCUpdate = 0x0701;
    public const int cmdidPCCommit = 0x0702;
    public const int cmdidPCShowHistory = 0x0710;
    public const int cmdidPCDiskBrowser = 0x0711;
    public const int cmdidPCRepoBrowser = 0x0712;
    public const int cmdidPCRepoCfg = 0x0713;
    public const int cmdidPCOpenWebInterface = 0x0714;
    public const int cmdidPCGetLock = 0x0720;
    public const int cmdidPCReleaseLock = 0x0721;
    public const int cmdidPCMerge = 0x0730;
    public const int cmdidPCUpdateToRevision = 0x0731;
    public const int cmdidPCBlame = 0x0732;
    public const int cmdidPCEditConflicts = 0x0740;
    public const int cmdidPCResolved = 0x0741;
    public const int cmdidPCRevert = 0x0742;
    public const int cmdidPCRevertProperties = 0x0743;
    public const int cmdidPCProps = 0x0750;    
    public const int cmdidPCAdd = 0x0760;
    public const int cmdidPCExclude = 0x0761;
    public const int cmdidPCOpen = 0x0762;
    public const int cmdidPCAddToIgnoreList = 0x0766;
    public const int cmdidPCDelete = 0x0767;
    public const int cmdidPCViewInSolutionExplorer = 0x0768;
    public const int cmdidPCBranch = 0x0769;
    public const int cmdidPCSwitch = 0x0770;

    /// <summary>
    /// These three fill 0x763 to 0x765, the gap left in the PC item actions above.
    /// </summary>
    public const int cmdidPCPrimary = 0x0763;
    public const int cmdidPCSecondary = 0x0764;
    public const int cmdidPCShowUnversioned = 0x0765;

    /// <summary>
    /// The toolbar button IDs 0x810 to 0x813 sit just above the window and help menu IDs 0x800 and
    /// 0x801.
    /// </summary>
    public const int cmdidPCToolbarOpen = 0x0810;
    public const int cmdidPCToolbarStatus = 0x0811;
    public const int cmdidPCToolbarPrevious = 0x0812;
    public const int cmdidPCToolbarNext = 0x0813;

    /// <summary>
    /// These follow cmdidPCSwitch 0x770 numerically but are declared out of order.
    /// </summary>
    public const int cmdidVSVNToolbar = 0x0773;
    public const int cmdidPCToolbar = 0x0771;
    public const int cmdidPCMenu = 0x0772;

    /// <summary>
    /// A combo box on this host uses two IDs, one for the combo itself and one the shell queries
    /// for its list.
    /// </summary>
    public const int cmdidWCRootCombo = 0x0790;
    public const int cmdidWCRootComboGetList = 0x0795;

    public const int cmdidPriveLixWindows = 0x0800;
    public const int cmdidHelpMenu = 0x0801;

    /// <summary>
    /// No other ID in this class uses the 0x9xx range.
    /// </summary>
    public const int cmdidAddSolutionInAddToScc = 0x900;

    /// <summary>
    /// The IDs from 0xB00 to 0xB11 follow the alphabetical order of their suffixes, followed by
    /// 0xB12, 0xB13 and 0xB15. 0xB14 is not assigned here.
    /// </summary>
    public const int cmdidWSEItemAdd = 0xB00;
    public const int cmdidWSEItemBlame = 0xB01;
    public const int cmdidWSEItemCommit = 0xB02;
    public const int cmdidWSEItemDiskBrowser = 0xB03;
    public const int cmdidWSEItemEditConflicts = 0xB04;
    public const int cmdidWSEItemExclude = 0xB05;
    public const int cmdidWSEItemGetLock = 0xB06;
    public const int cmdidWSEItemMerge = 0xB07;
    public const int cmdidWSEItemProps = 0xB08;
    public const int cmdidWSEItemReleaseLock = 0xB09;
    public const int cmdidWSEItemRepoBrowser = 0xB0A;
    public const int cmdidWSEItemRepoCfg = 0xB0B;
    public const int cmdidWSEItemResolved = 0xB0C;
    public const int cmdidWSEItemRevert = 0xB0D;
    public const int cmdidWSEItemShowHistory = 0xB0E;
    public const int cmdidWSEItemStatus = 0xB0F;
    public const int cmdidWSEItemUpdate = 0xB10;
    public const int cmdidWSEItemUpdateToRevision = 0xB11;
    public const int cmdidWSEItemPriveLix = 0xB12;
    public const int cmdidWSEContextUpgradeWcFormat = 0xB13;
    public const int cmdidWSEItemOpenWebInterface = 0xB15;
  };

  public class guidPCKeyBindings {
    public const string Guid_string = "{8997B46C-3897-4D82-8579-FC00D8BB918A}";
  }

  public class guidSubsystemsConnectedContext {
    public const string Guid_string = "{B0EF6201-D709-4533-8F30-FA8C06FEBD9A}";
  }

  /// <summary>
  /// 0x2000 has meaning only when paired with this GUID, not with guidCommandSet.
  /// </summary>
  public class guidVsSccCommandSet {
    public const string Guid_string = "{24FC9963-73A7-4B4D-AAA2-87D424E87BC7}";
    public const Int32 VsAddToSourceControlGroup = 0x2000;
  }

  /// <summary>
  /// idmWSE_ContextMenu 2 is likewise scoped to this GUID.
  /// </summary>
  public class guidWorkspaceExplorerCommandSet {
    public const string Guid_string = "{CFB400F1-5C60-4F3C-856E-180D28DEF0B7}";

    public const Int32 idmWSE_ContextMenu = 2;    
  }
}
