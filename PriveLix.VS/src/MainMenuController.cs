/*
 * Keeps an enabled flag for the top-level menu. On Attach, it wraps the main window's existing UI
 * data source in a MainWindowDataSource and installs the wrapper as the window's DataContext. If
 * the flag is set before Attach, it is stored and copied in when the wrapper is created; if set
 * after, it is forwarded at once.
 */
using Microsoft.VisualStudio.Shell.Interop;
using System.Reflection;
using System.Windows;
using Microsoft.Internal.VisualStudio.PlatformUI;

namespace PriveLix.VS
{
    internal class MainMenuController
    {
        private readonly Services services;
        private MainWindowDataSource mainWindowDataSource;

        private bool topLevelMenuEnabled;
        public bool TopLevelMenuEnabled 
        {
            get
            {
                return this.topLevelMenuEnabled;
            }
            set
            {
                this.topLevelMenuEnabled = value;
                if (this.mainWindowDataSource != null)
                {
                    this.mainWindowDataSource.TopLevelMenuEnabled = value;
                }
            }
        }

        public MainMenuController(Services services)
        {
            this.services = services;
            this.mainWindowDataSource = null;
            this.topLevelMenuEnabled = false;
        }

        /// <summary>
        /// Acts only once; later calls find mainWindowDataSource set and do nothing. It needs the
        /// main window to exist and runs on the UI thread, since it reads
        /// Application.Current.MainWindow.
        /// </summary>
        public void Attach()
        {
            if (this.mainWindowDataSource == null)
            {
                Window mainWindow = System.Windows.Application.Current.MainWindow;
                MainWindowDataSource mainWindowDataSource = new MainWindowDataSource(this.services.GuidTable, (IVsUIDataSource)mainWindow.DataContext);

                mainWindowDataSource.TopLevelMenuEnabled = this.TopLevelMenuEnabled;

                DataSource dataSource = DataSource.CreateInstance((IVsUIDataSource)mainWindowDataSource, mainWindow, (System.IServiceProvider)null);
                FieldInfo dataSourceField = mainWindow.GetType().GetField("_dataSource", BindingFlags.NonPublic | BindingFlags.Instance);
                // The window's non-public _dataSource field is located by reflection and cleared
                // before DataContext is replaced.
                dataSourceField.SetValue(mainWindow, null);
                mainWindow.DataContext = dataSource;

                this.mainWindowDataSource = mainWindowDataSource;
            }
        }
    }
}
