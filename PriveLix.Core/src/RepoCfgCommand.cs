/*
 * Menu command that launches the repository configurator, either without a URL or with the
 * repository URL of the first selected target. GetStatus disables it when the configurator is not
 * installed; otherwise it defers to the base status and then to VirtualSingleHelper over the
 * current targets. GetText builds the caption through the same helper. Exec binds a
 * RepoCfgController to the main window, so protocol errors appear as message boxes.
 */
using PriveLix.VS.Interface;
using ManagedSVN;
using System.Windows.Forms;

namespace PriveLix.Core
{
    public class RepoCfgCommand : TargettedCommand
    {
        public RepoCfgCommand(CommandContext ctx, ICommandTargetProvider targetProvider) : base(ctx, targetProvider)
        {
        }

        public override void Exec()
        {
            IWin32Window window = Context.VisualStudio.GetMainWindow();
            RepoCfgController configurator = new RepoCfgController(Context.RepositoryConfigurator, new MessageBoxExecutor(window));

            Target[] selection = TargetProvider.GetTargets();
            if (selection.Length == 0)
                configurator.StartConfigurator();
            else
            {
                using (Client client = new Client())
                {
                    // Only the first target is resolved to a URL. The Client stays open until
                    // StartConfigurator returns and is disposed after that.
                    string url = client.GetURL(selection[0].Path);
                    configurator.StartConfigurator(url);
                }
            }
        }

        public override CommandStatus GetStatus()
        {
            if (!Context.RepositoryConfigurator.IsInstalled)
                return CommandStatus.Disabled;

            CommandStatus status = base.GetStatus();
            if (status != CommandStatus.Enabled)
                return status;

            Target[] targets = TargetProvider.GetTargets();
            return VirtualSingleHelper.GetStatus(targets);
        }

        public override string GetText()
        {
            Target[] targets = TargetProvider.GetTargets();

            return VirtualSingleHelper.GetVirtualSingleCommandName(targets, "Repository Configurator{0}");
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            return CommandHelper.IsVersionedTarget(Context, target);
        }

        protected override bool IsMultiSelectionSupported()
        {
            return true;
        }
    }
}
