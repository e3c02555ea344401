namespace PriveLix.Core
{
    /// <summary>
    /// What a change reported to a QuickDiffTextBufferController asks of the quick diff updater:
    /// nothing, a pass at the normal pace, or a pass at once (a document that has just opened).
    /// </summary>
    public enum QuickDiffUpdaterSchedule
    {
        None,
        Normal,
        Immediate
    }
}
