/*
 * XML shape of the downloaded version file: a versionInfo root with version, url and description
 * elements, where the version text is parsed into a System.Version.
 */
using System;
using System.Xml.Serialization;

namespace PriveLix.Core
{
    [XmlRoot("versionInfo")]
    public class VersionInfo
    {
        [XmlIgnore]
        public System.Version Version;

        [XmlElement("version")]
        public string VersionString
        {
            get { return Version.ToString(); }
            // Text that System.Version cannot parse throws here and fails the whole
            // deserialization.
            set { Version = new System.Version(value); }
        }

        [XmlElement("url")]
        public string Url;

        [XmlElement("description")]
        public string Description;
    }
}
