namespace PriveLix.Core
{
    /// <summary>
    /// The licence info bar LicenseNotificationController shows; a bar the user closed stays closed for the same kind
    /// and licence (IOptionsAccessor.SetLicenseNotificationState / CheckLicenseNotificationState).
    /// </summary>
    public enum LicenseNotificationKind
    {
        Invalid,
        Expired,
        ExpiringSoon,
        ExpiringToday,
        EvaluationStarted
    }
}
