/*
 * Always-enabled command that opens a solution through a dialog. It builds a controller over an
 * executor, the options, the command context, the dialog, a thread switcher over the dialog and
 * the IDE main window, then runs it.
 */
using PriveLix.VS.Interface;
using PriveLix.UI;
using PriveLix.Utils;

namespace PriveLix.Core
{
	public class OpenSolutionCommand : VisualStudioCommand
	{
        public OpenSolutionCommand(CommandContext ctx)
            : base(ctx)
        { 
        }

		public override void Exec()
		{
			using (OpenSolutionDialog dialog = new OpenSolutionDialog())
			{
				IThreadSwitcher threadSwitcher = new UIThreadSwitcher(dialog);
				using (OpenSolutionExecutor executor = new OpenSolutionExecutor())
				{
					// The dialog and executor are disposed when Exec returns, so the controller's
					// work has to finish inside controller.Exec.
					OpenSolutionController controller = new OpenSolutionController(executor, Context.OptionsAccessor, Context, dialog, threadSwitcher, Context.VisualStudio.GetMainWindow());
					controller.Exec();
				}
			}
		}

		public override CommandStatus GetStatus()
		{
			return CommandStatus.Enabled;
		}
	}
}
