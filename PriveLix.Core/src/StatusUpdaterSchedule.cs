namespace PriveLix.Core
{
    /// <summary>
    /// What a change reported to StatusUpdaterState asks of the updater: nothing, or a status pass
    /// at the normal pace.
    /// </summary>
    public enum StatusUpdaterSchedule
    {
        None,
        Normal
    }
}
