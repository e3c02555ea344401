using System;

namespace PriveLix.Core
{
    /// <summary>
    /// What commands read about the connected working-copy root: its state and URLs.
    /// </summary>
    public interface IWCRootInfoProvider
    {
        WcPathState IntegralWcRootState { get; }
        string WCRootURL { get; }
        string ReposRootURL { get; }

        event Action WCURLChanged;
    }
}
