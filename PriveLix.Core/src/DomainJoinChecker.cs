/*
 * Reports whether this computer is joined to a domain. It queries the Win32 join status on the
 * first call and caches the answer for every later call. A failed query is logged and yields
 * Unknown. NotJoined and Unsecure both map to Unjoined.
 */
using PriveLix.Utils;

namespace PriveLix.Core
{
    internal class DomainJoinChecker : IDomainJoinChecker
    {
        private DomainJoinStatus status = DomainJoinStatus.Unknown;
        private bool initialized;

        public DomainJoinStatus GetStatus()
        {
            if (!initialized)
            {
                // The flag is set before the query, so an Unknown result is cached too and never
                // retried for the object's lifetime.
                initialized = true;
                status = GetStatusImpl();
            }
            return status;
        }

        private DomainJoinStatus GetStatusImpl()
        {
            Win32.NetJoinStatus nstatus;
            try
            {
                nstatus = Win32.GetNetJoinStatus(null);
            }
            catch (System.Exception e)
            {
                Log.ReportException(e);
                return DomainJoinStatus.Unknown;
            }
            switch (nstatus)
            {
                case Win32.NetJoinStatus.NotJoined:
                case Win32.NetJoinStatus.Unsecure:
                    return DomainJoinStatus.Unjoined;
                case Win32.NetJoinStatus.Joined:
                    return DomainJoinStatus.Joined;
                case Win32.NetJoinStatus.Unknown:
                    // Unknown and unexpected values are logged and fall through to the final
                    // Unknown return.
                    Log.Error("GetNetJoinStatus() returned Unknown status");
                    break;
                default:
                    Log.Error("GetNetJoinStatus() returned unexpected status");
                    break;
            }
            return DomainJoinStatus.Unknown;
        }
    }
}
