/*
 * Delegates and enums through which the host reports saves, text view and buffer changes,
 * selection, project walks, property sets and query-edit checks. The query-edit enums follow
 * Visual Studio's values, with extra members for unset states.
 */
using System;

namespace PriveLix.VS.Interface
{
    public delegate void SaveItemEventHandler(String[] items, Boolean isSaveAs, Boolean canceled, Boolean isBegin);
    public delegate void ViewEventHandler(ITextView textView);
    public delegate void SetBufferEventHandler(ITextView textView, ITextBuffer textBuffer);

    /// <summary>
    /// All three members equal 0, so they compare equal and a switch can use only one of them as a
    /// case label.
    /// </summary>
    public enum UIContext : int
    {
        SubsystemsConnected = 0,
        SingleSolution = SubsystemsConnected,
        VersionControlSubsystemsConnected = SubsystemsConnected
    }
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    public delegate void WalkProjectEventHandler();
    public delegate void SetPropertyHandler(String targetPath, uint itemid, ItemPropertyType propType, Boolean isBegin);

    /// <summary>
    /// Values combine with |; for example, QEF_SilentMode | QEF_NoReload is 0x24.
    /// QEF_AllowInMemoryEdits is 0, meaning no flag, so HasFlag on it is always true.
    /// </summary>
    [Flags]
    public enum VSQueryEditFlags
    {
        QEF_AllowInMemoryEdits = 0,
        QEF_ForceInMemoryEdits = 0x1,
        QEF_DisallowInMemoryEdits = 0x2,
        QEF_SilentMode = 0x4,
        QEF_ImplicitEdit = 0x8,
        QEF_ReportOnly = 0x10,
        QEF_NoReload = 0x20,
        QEF_ForceEdit_NoPrompting = 0x40,
        QEF_AllowUnopenedProjects = 0x80,
        QEF_CheckoutLocalVersion = 0x100,
        QEF_CheckoutLatestVersion = 0x200,
        QEF_DetectAnyChangedFile = 0x400,
        // Not a Visual Studio flag: the next free bit after the __VSQueryEditFlags2 values.
        QEF_SuppressNotifications = 0x800,
    }
    public enum VSQueryEditResult
    {
        QER_EditOK = 0,
        /// <summary>
        /// Shares value 1 with QER_EditNotOK, so a stored verdict cannot tell the two apart.
        /// </summary>
        QER_NoEdit_UserCanceled = 1,
        QER_EditNotOK = 1,
        // Not a Visual Studio value: the verdict before a QueryEditFiles handler has set one.
        QER_Unknown = -1
    }
    [Flags]
    public enum VSQueryEditResultFlags
    {
        // No flag: the state before a QueryEditFiles handler has set any.
        QER_Unknown = 0,
        QER_MaybeCheckedout = 0x0001,
        QER_MaybeChanged = 0x0002,
        QER_InMemoryEdit = 0x0004,
        QER_InMemoryEditNotAllowed = 0x0008,
        /// <summary>
        /// QER_NoisyPromptRequired below has this same bit, 0x0010.
        /// </summary>
        QER_NoisyCheckoutRequired = 0x0010,
        QER_NoisyPromptRequired = 0x0010,
        QER_CheckoutCanceledOrFailed = 0x0020,
        QER_EditNotPossible = 0x0040,
        QER_ReadOnlyNotUnderScc = 0x0080,
        QER_ReadOnlyUnderScc = 0x0100,
        QER_Reloaded = 0x0200,
        QER_Changed = 0x0400,
    }
    /// <summary>
    /// Handlers may change editVerdict and moreInfo in place, and must assign skipOriginal before
    /// they return.
    /// </summary>
    public delegate void QueryEditFilesHandler( VSQueryEditFlags rgfQueryEdit, string[] rgpszMkDocuments, ref VSQueryEditResult editVerdict, ref VSQueryEditResultFlags moreInfo, out bool skipOriginal );
}
