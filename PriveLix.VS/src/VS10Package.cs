using System;
using System.ComponentModel.Design;
using System.Runtime;
using System.Windows;
using System.Windows.Media;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.Utils;
using Microsoft.VisualStudio.Workspace.VSIntegration;
using System.Security.Policy;

namespace PriveLix.VS
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    /// </summary>
    // These attributes tell the registration utility (regpkg.exe) that this class needs
    // to be registered as package.
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideService(typeof(SInternalMergeService))]
    [ProvideService(typeof(SInternalDiffService))]
    [ProvideService(typeof(SCPSProjectTrackChangesService))]
    [ProvideService(typeof(SQuickDiffService))]
    [ProvideService(typeof(SStatusBarIconManager))]
    public sealed class VS10Package : Package
    {
        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require
        /// any Visual Studio service because at this point the package object is created but
        /// not sited yet inside Visual Studio environment. The place to do all the other
        /// initialization is the Initialize method.
        /// </summary>
        public VS10Package()
        {
        }

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            AddService(typeof(SQuickDiffService), () =>
            {
                return new QuickDiffService(this);
            });
            AddService(typeof(SStatusBarIconManager), () =>
            {
                return new VS10StatusBarIconManager();
            });
            AddService(typeof(SMainMenuService), () =>
            {
                return new MainMenuService();
            });

            AddService(typeof(SInternalDiffService), () =>
            {
                return new InternalDiffService(this);
            });

            AddService(typeof(SInternalMergeService), () =>
            {
                return new InternalMergeService(this);
            });

            AddService(typeof(SCPSProjectTrackChangesService), () =>
            {
                return new CPSProjectTrackChangesService();
            });
        }

        void AddService(Type serviceType, Func<object> creatorCallback)
        {
            IServiceContainer serviceContainer = this;
            serviceContainer.AddService(
                serviceType,
                (container, type) =>
                {
                    if (container != this)
                    {
                        return null;
                    }

                    return creatorCallback();
                },
                promote: true);
        }
    }
}
