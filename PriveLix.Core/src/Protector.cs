/*
 * Decides whether PriveLix may run. The license comes from a key stored for the user, else from a
 * key stored for the machine; a key counts only if the decoders (RSA signature check, XOR) accept it.
 * With no usable key the product runs on an evaluation license of EvaluationDays days from the
 * install date. IsRegistered is true while the current license is valid.
 */
using System;
using Controller;
using Controller.Licensing;
using PriveLix.Core.Licensing;

namespace PriveLix.Core
{
    public class Protector : IProtector
    {
        /// <summary>
        /// Licensing scheme of these keys; the older scheme (Controller.Protector) kept its key in the
        /// value "License".
        /// </summary>
        private const int LicensingMilestone = 2;
        private const int EvaluationDays = 30;

        private readonly ILicenseStorer licenseStorer;
        private readonly ILicenseStorer licenseStorerMachineMode;
        private readonly IDecoder decoder;
        private readonly IDomainJoinChecker domainJoinChecker;
        private readonly IInstallDateProvider installDateProvider = new InstallDateProvider();

        public Protector(ILicenseStorer licenseStorer, ILicenseStorer licenseStorerMachineMode, IDecoder decoder,
            IDomainJoinChecker domainJoinChecker)
        {
            this.licenseStorer = licenseStorer;
            this.licenseStorerMachineMode = licenseStorerMachineMode;
            this.decoder = decoder;
            this.domainJoinChecker = domainJoinChecker;
        }

        public event RegistrationChangedEventHandler RegistrationChanged = delegate { };

        public License GetCurrentLicense()
        {
            License license = LoadLicense(licenseStorer) ?? LoadLicense(licenseStorerMachineMode);
            if (license != null)
                return license;

            return License.CreateEvaluation(installDateProvider.GetInstallDate(), EvaluationDays);
        }

        public bool IsRegistered()
        {
            return LicenseVerificator.IsValid(GetCurrentLicense(), DateTime.UtcNow);
        }

        /// <summary>
        /// Stores the key for the user only when it decodes to a correct license.
        /// </summary>
        public bool RegisterKey(string key)
        {
            License license = ParseKey(key);
            if (!LicenseVerificator.IsCorrect(license))
                return false;

            licenseStorer.SaveKey(KeyStringFormatter.ParseKey(key), LicensingMilestone);
            RegistrationChanged(this);
            return IsRegistered();
        }

        /// <summary>
        /// Returns null for a key that is empty, of the plain (old evaluation) kind, or not accepted by
        /// the decoders.
        /// </summary>
        public License ParseKey(string key)
        {
            try
            {
                string plainKey = KeyStringFormatter.ParseKey(key);
                if (plainKey.Length == 0 || LicenseConverter.GetKeyType(plainKey) != LicenseConverter.KeyType.Coded)
                    return null;

                byte[] data = decoder.Decode(LicenseConverter.KeyToLicense(LicenseConverter.GetKeyBody(plainKey)));
                return License.FromBytes(data, plainKey);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public DomainJoinStatus GetDomainJoinStatus()
        {
            return domainJoinChecker.GetStatus();
        }

        private License LoadLicense(ILicenseStorer storer)
        {
            string key = storer.LoadKey(LicensingMilestone);
            if (String.IsNullOrEmpty(key))
                return null;
            return ParseKey(key);
        }
    }
}
