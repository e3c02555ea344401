/*
 * A license as the Protector hands it out: either read from a verified license key or the
 * evaluation license that starts on the install date. The key payload (after the decoders) holds,
 * little-endian: Type byte, Binding byte, Capacity int32, CustomerId int64, MajorVersion byte,
 * StartTime ticks int64, EndTime ticks int64, UpgradeEvaluation byte, then User and Organization
 * as length-prefixed UTF-8 strings.
 */
using System;
using System.IO;
using System.Text;

namespace PriveLix.Core.Licensing {
    public class License {
        public LicenseType Type { get; private set; }
        public LicenseBinding Binding { get; private set; }
        public int Capacity { get; private set; }
        public long CustomerId { get; private set; }
        public int MajorVersion { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        public bool UpgradeEvaluation { get; private set; }
        public string User { get; private set; }
        public string Organization { get; private set; }

        /// <summary>
        /// The key the license was read from; null for the evaluation license the product makes itself.
        /// </summary>
        public string Key { get; private set; }

        public static License FromBytes(byte[] data, string key) {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8)) {
                License license = new License();
                license.Type = (LicenseType)reader.ReadByte();
                license.Binding = (LicenseBinding)reader.ReadByte();
                license.Capacity = reader.ReadInt32();
                license.CustomerId = reader.ReadInt64();
                license.MajorVersion = reader.ReadByte();
                license.StartTime = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
                license.EndTime = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
                license.UpgradeEvaluation = reader.ReadByte() != 0;
                license.User = reader.ReadString();
                license.Organization = reader.ReadString();
                license.Key = key;
                return license;
            }
        }

        public static License CreateEvaluation(DateTime startTime, int days) {
            License license = new License();
            license.Type = LicenseType.Evaluation;
            license.Binding = LicenseBinding.User;
            license.Capacity = 1;
            license.MajorVersion = CurrentMajorVersion;
            license.StartTime = startTime;
            license.EndTime = startTime.AddDays(days);
            license.User = "Evaluation User";
            license.Organization = String.Empty;
            return license;
        }

        public static int CurrentMajorVersion {
            get { return typeof(License).Assembly.GetName().Version.Major; }
        }
    }
}
