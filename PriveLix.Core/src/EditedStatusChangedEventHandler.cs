/*
 * Callback signature for edited-status changes that accepts any number of paths through params.
 */
namespace PriveLix.Core
{
    public delegate void EditedStatusChangedEventHandler(params string[] paths);
}
