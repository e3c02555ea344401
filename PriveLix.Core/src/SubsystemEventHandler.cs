/*
 * Declares a delegate type for callbacks that take no arguments and return nothing.
 */
namespace PriveLix.Core
{
    #region Using Directives


    #endregion

    #region SubsystemEventHandler delegate

    /// <summary>
    /// Handlers receive no sender or data, so they must capture any needed context themselves.
    /// </summary>
    public delegate void SubsystemEventHandler();

    #endregion
}
