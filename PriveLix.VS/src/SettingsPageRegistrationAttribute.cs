/*
 * Registration attribute that adds a Tools Options page under a category key when the package is
 * registered and removes that key when it is unregistered. The page GUID can come from a string, a
 * Type or a Guid. The category key and the page key both get a resource reference, built from the
 * two resource ids, and the registering package's GUID.
 */
using System;
using System.Globalization;
using Microsoft.VisualStudio.VSIP.Helper;
using PriveLix.VS.Interop;

namespace PriveLix.VS
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class SettingsPageRegistrationAttribute : RegistrationAttribute
    {
        private string KeyName
        {
            get
            {
                // With category "Source" the key is ToolsOptionsPages\Source.
                return string.Format(CultureInfo.InvariantCulture, @"ToolsOptionsPages\{0}", category);
            }
        }

        private Guid pageGuid;
        private readonly string category;
        private readonly string pageName;
        private readonly short catResId;
        private readonly short pageResId;

        public SettingsPageRegistrationAttribute(object pageType, string category, string pageName, short catResId, short pageResId)
        {
            // A string must parse as a GUID, or the Guid constructor throws FormatException; any
            // other argument type throws ArgumentException.
            if (pageType is string)
                this.pageGuid = new Guid((string)pageType);
            else if (pageType is Type)
                this.pageGuid = ((Type)pageType).GUID;
            else if (pageType is Guid)
                this.pageGuid = (Guid)pageType;
            else
                throw new ArgumentException("Bad parameter", "pageType");
            this.category = category;
            this.pageName = pageName;
            this.catResId = catResId;
            this.pageResId = pageResId;
        }

        public override void Register(RegistrationContext context)
        {
            context.Log.WriteLine(string.Format("SettingsPageRegistrationAttribute: {0}/{1} - {2}", category, pageName, this.pageGuid.ToString("B")));
            using (Key childKey = context.CreateKey(this.KeyName))
            {
                // Resource ids are written as "#" followed by the number, so catResId 110 becomes
                // "#110".
                childKey.SetValue(string.Empty, string.Format("#{0}", catResId));
                childKey.SetValue("Package", context.ComponentType.GUID.ToString("B"));
                using (Key subChildKey = childKey.CreateSubkey(this.pageName))
                {
                    subChildKey.SetValue(string.Empty, string.Format("#{0}", pageResId));
                    subChildKey.SetValue("Package", context.ComponentType.GUID.ToString("B"));
                    subChildKey.SetValue("Page", this.pageGuid.ToString("B"));
                }
            }
        }

        public override void Unregister(RegistrationContext context)
        {
            // Removes the whole category key, which every attribute with the same category shares.
            context.RemoveKey(this.KeyName);
        }
    }
}
