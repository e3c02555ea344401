/*
 * Model of the dialog that asks whether to trust a server's SSL certificate. It shows the host,
 * which certificate checks failed and the certificate's details; Accepted and MaySave return the
 * user's choice.
 */
using System.ComponentModel;

namespace PriveLix.VS.Interface
{
    public interface ISSLServerTrustViewModel : INotifyPropertyChanged
    {
        string HostName { get; }

        bool IsCertUnknownCA { get; }

        bool IsCertCNMismatch { get; }

        bool IsCertNotYetValid { get; }

        bool IsCertExpired { get; }

        bool IsCertOtherError { get; }

        string CertIssuedTo { get; }

        string CertIssuedBy { get; }

        string CertValidUntil { get; }

        string CertThumbprint { get; }

        string MoreInformationLink { get; }

        bool MaySave { get; set; }

        bool Accepted { get; set; }
    }
}
