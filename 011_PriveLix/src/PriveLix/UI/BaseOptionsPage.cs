/*
 * Provides an empty options page that other option pages derive from, plus the container cleanup
 * they inherit. Initialize and Store are the registry load and save hooks, and both do nothing
 * here. Each derived class can override them, but PendingChangesOptionsPage does not.
 */
using System.Windows.Forms;
using Microsoft.Win32;

namespace PriveLix.UI
{
    public class BaseOptionsPage : UserControl, IOptionsPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public BaseOptionsPage()
        {
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region IOptionsPage Members

        /// <summary>
        /// This does nothing unless overridden, so a page that skips the override reads no settings
        /// from the key.
        /// </summary>
        public virtual void Initialize(RegistryKey registryKey)
        {
        }

        public virtual void Store(RegistryKey registryKey)
        {
        }
        #endregion
    }
}
