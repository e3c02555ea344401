/*
 * Declares a licence checker: the current licence, registration by key returning a bool, key
 * parsing into a License, domain join status, and an event carrying the sender.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using PriveLix.Core.Licensing;

namespace PriveLix.Core
{
    public enum LockStatusKind
    {
        None,
        NeedsLock,
        IsLocked,
    }

    /// <summary>
    /// The event passes the IProtector itself, so handlers can query the new state from it.
    /// </summary>
    public delegate void RegistrationChangedEventHandler(IProtector sender);

    public interface IProtector
    {
        License GetCurrentLicense();

        bool IsRegistered ();
        bool RegisterKey (string key);

        License ParseKey (string key);

        DomainJoinStatus GetDomainJoinStatus();

        event RegistrationChangedEventHandler RegistrationChanged;
    }
}
