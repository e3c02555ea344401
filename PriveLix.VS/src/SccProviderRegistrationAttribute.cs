using System;
using Microsoft.VisualStudio.VSIP.Helper;

namespace PriveLix.VS {
    /// <summary>
    /// Registers provider in the Visual Studio registry.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    internal sealed class SccProviderRegistrationAttribute : RegistrationAttribute {
        private readonly string name;

        /// <summary>
        /// Initializes a new instance of the <see cref="SccProviderRegistrationAttribute"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public SccProviderRegistrationAttribute(string name) {
            this.name = name;
        }

        /// <summary>
        /// Registers the source control provider.
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Register(RegistrationContext context) {
            context.Log.WriteLine(string.Format("SccProviderRegistrationAttribute: '{0} - {1}'", name, Guids.SccProvider.ToString("B")));

            using (Key key = context.CreateKey(KeyName)) {
                key.SetValue(string.Empty, name);

                // The GUID of the SourceControl service implementation.
                key.SetValue("Service", typeof(SSccProviderService).GUID.ToString("B"));

                // Use our package to provider user-friendly name.
                using (Key subkey = key.CreateSubkey("Name")) {
                    subkey.SetValue(string.Empty, name);
                    subkey.SetValue("Package", Guids.Package.ToString("B"));
                }
            }
        }

        public override void Unregister(RegistrationContext context) {
            context.RemoveKey(KeyName);
        }

        private string KeyName {
            get { return string.Format(@"SourceControlProviders\{0}", Guids.SccProvider.ToString("B")); }
        }
    }
}
