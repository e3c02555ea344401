using System;
using Microsoft.VisualStudio.VSIP.Helper;

namespace PriveLix.VS
{
    /// <summary>
    /// Registers a solution property key as persisting to / from .suo and .sln.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    internal sealed class SolutionPropsRegistrationAttribute : RegistrationAttribute
    {
        private readonly string propName;

        public SolutionPropsRegistrationAttribute(string propName)
        {
            this.propName = propName;
        }

        /// <summary>
        /// Registers the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Register(RegistrationContext context)
        {
            context.Log.WriteLine(string.Format("SolutionPropsRegistrationAttribute: '{0}' - {1}", propName, context.ComponentType.GUID.ToString("B")));
            using (Key key = context.CreateKey(KeyName))
            {
                key.SetValue(string.Empty, context.ComponentType.GUID.ToString("B"));
            }
        }

        ///<summary>
        ///Unregisters the registry.
        ///</summary>
        ///
        ///<param name="context">The context.</param>
        public override void Unregister(RegistrationContext context)
        {
            context.RemoveKey(KeyName);
        }

        /// <summary>
        /// Gets the name of the key.
        /// </summary>
        /// <value>The name of the key.</value>
        private string KeyName
        {
            get { return string.Format(@"SolutionPersistence\{0}", propName); }
        }
    }
}
