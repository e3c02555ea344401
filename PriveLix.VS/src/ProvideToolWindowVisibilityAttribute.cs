/*
 * Registration attribute, which can be applied several times to one class. It writes a Visibility
 * key under a tool window's registry entry, holding one value named after commandGuid and set to
 * 0; Unregister deletes that key.
 */
using System;
using System.Globalization;
using Microsoft.VisualStudio.VSIP.Helper;

namespace PriveLix.VS
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    internal class ProvideToolWindowVisibilityAttribute : RegistrationAttribute
    {
        private readonly Guid toolWindowGuid;
        private readonly string commandGuid;

        public ProvideToolWindowVisibilityAttribute(object toolWindow, string commandGuid)
        {
            // The tool window may be named by a GUID string, by a Type whose GUID is used, or by a
            // Guid; anything else is rejected.
            if (toolWindow is string)
                this.toolWindowGuid = new Guid((string)toolWindow);
            else if (toolWindow is Type)
                this.toolWindowGuid = ((Type)toolWindow).GUID;
            else if (toolWindow is Guid)
                this.toolWindowGuid = (Guid)toolWindow;
            else
                throw new ArgumentException("Bad parameter", "toolWindow");

            this.commandGuid = commandGuid;
        }

        public override void Register(RegistrationContext context)
        {
            context.Log.WriteLine(string.Format("ProvideToolWindowVisibilityAttribute: {0}/{1}", this.toolWindowGuid.ToString("B"), this.commandGuid));
            using (Key registrationKey = context.CreateKey(KeyName))
            {
                registrationKey.SetValue(this.commandGuid, 0);
            }
        }

        public override void Unregister(RegistrationContext context)
        {
            context.RemoveKey(KeyName);
        }

        private string KeyName
        {
            get 
            { 
                // Format "B" puts braces around the GUID, giving a path like
                // ToolWindows\{...}\Visibility, built with invariant formatting.
                return string.Format(CultureInfo.InvariantCulture, "ToolWindows\\{0}\\Visibility", this.toolWindowGuid.ToString("B"));
            }
        }
    }
}
