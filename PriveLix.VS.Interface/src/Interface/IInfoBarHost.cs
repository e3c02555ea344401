namespace PriveLix.VS.Interface
{
    /// <summary>
    /// Adds the product's info bars to a window (a document frame or the main window).
    /// </summary>
    public interface IInfoBarHost
    {
        IInfoBar AddLicenseNotificationInfoBar(VsIcon icon, string text, string actionLink);
        IInfoBar AddConflictInfoBar(ConflictInfoBarKind kind, string fileName);
        IInfoBar AddRatingPromptInfoBar();
        IInfoBar AddQuickDiffErrorInfoBar(string text);
    }
}
