/*
 * Saves all open documents in Visual Studio and, only if that succeeds, starts a TortoiseSVN blame
 * of the first target at the active document's selected line.
 */
using System.Windows.Forms;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class BlameActiveDocumentCommand : BlameCommand
	{
		public BlameActiveDocumentCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
			: base(ctx, targetProvider)
		{
		}

		protected override void ExecTortoise()
		{
			if (!Context.VisualStudio.SaveAll())
				return;

			var te = Context.TortoiseSvn.BlameSync(TargetProvider.GetTargets()[0].Path, Context.VisualStudio.GetActiveDocumentSelectedLine());
            te.Start();
		}
	}
}
