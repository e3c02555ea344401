/*
 * Holds the details of a failed SSL server certificate check for display in a trust prompt. The
 * constructor fills every value once: a host name taken from the realm, one flag per failure kind,
 * and the certificate fields copied as strings. After that, only MaySave and Accepted can change.
 * MaySave raises change notification through SetProperty, while Accepted is a plain property with
 * no notification.
 */
using System;
using System.ComponentModel;
using PriveLix.Subversion;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using SSLAuthFailures = ManagedSVN.SSLAuthFailures;

namespace PriveLix.Core
{
    public class SSLServerTrustViewModel : ObservableObject, ISSLServerTrustViewModel, INotifyPropertyChanged
    {
            public string HostName { get; }

            public bool IsCertUnknownCA { get; }

            public bool IsCertCNMismatch { get; }

            public bool IsCertNotYetValid { get; }

            public bool IsCertExpired { get; }

            public bool IsCertOtherError { get; }

            public string CertIssuedTo { get; }

            public string CertIssuedBy { get; }

            public string CertValidUntil { get; }

            public string CertThumbprint { get; }
            public string MoreInformationLink => "https://www.privelix.com/go/1013";

        /// <summary>
        /// Backing field for MaySave, so SetProperty can compare the new value with the old one and
        /// notify only on a real change.
        /// </summary>
        private bool maySave;
        public bool MaySave
        {
            get => maySave;
            set => SetProperty(ref maySave, value);
        }

            public bool Accepted { get; set; }

            public SSLServerTrustViewModel(string realm, SSLServerCertInfo certInfo, SSLServerTrustCredentials initialCreds)
        {
            maySave = false;

            if (Uri.TryCreate(realm, UriKind.Absolute, out var uri))
            {
                HostName = uri.Host;
            }
            else
            {
                HostName = realm;
            }

            // HasFlag tests each failure bit on its own, so several flags can be true together. A
            // Failures value of zero leaves all five false.
            IsCertUnknownCA = initialCreds.Failures.HasFlag(SSLAuthFailures.UnknownCA);
            IsCertCNMismatch = initialCreds.Failures.HasFlag(SSLAuthFailures.CNMismatch);
            IsCertNotYetValid = initialCreds.Failures.HasFlag(SSLAuthFailures.NotYetValid);
            IsCertExpired = initialCreds.Failures.HasFlag(SSLAuthFailures.Expired);
            IsCertOtherError = initialCreds.Failures.HasFlag(SSLAuthFailures.Other);

            CertIssuedTo = certInfo.Hostname;
            CertIssuedBy = certInfo.IssuerDName;
            CertValidUntil = certInfo.ValidUntil;
            CertThumbprint = certInfo.FingerPrint;

            Accepted = false;
        }
    }
}
