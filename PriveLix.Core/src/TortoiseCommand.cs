/*
 * Base for commands that run the external tool. Exec checks that the tool is installed at least at
 * its minimal version, offers a download prompt otherwise, then calls ExecTortoise and shows any
 * failure in a message box. Subclasses call Exec(executor, runModal) to run through
 * TortoiseModalWork or to save and start the executor directly.
 */
using System;
using System.Diagnostics;

using PriveLix.VS.Interface;
using PriveLix.TSVN;
using PriveLix.Utils;

namespace PriveLix.Core
{
	// Base for commands that actions in TSVN.
	public abstract class TortoiseCommand : TargettedCommand
	{
		/// <summary>
		/// Read by both modes of Exec(executor, runModal); in the direct mode, a failed save
		/// cancels the start.
		/// </summary>
		public bool SaveAll = true; // By default we save all files before running TSVN.

		protected TortoiseCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
			: base(ctx, targetProvider)
		{
		}

		// This method must run TSVN.
		protected abstract void ExecTortoise();

		// Performs some checks and calls ExecTortoise.
		public override void Exec()
		{
			Version tsvnVersion = Context.TortoiseSvn.GetNewestVersion();
			// Null means no installation was found; otherwise Version ordering decides, e.g. 1.6.5
			// is below 1.7.0 and gets the prompt.
			if (null == tsvnVersion)
			{
				SuggestToDownloadTSVN(TortoisePrompts.IsNotInstalled());
				return;
			}

			Version tsvnMinimalVersion = Context.TortoiseSvn.GetMinimalVersion();
			if (tsvnVersion < tsvnMinimalVersion)
			{
				SuggestToDownloadTSVN(TortoisePrompts.IncorrectVersion(tsvnVersion, tsvnMinimalVersion));
				return;
			}

			try
			{
				ExecTortoise();
			}
			catch (CorruptedTortoiseSvnException)
			{
				System.Windows.Forms.MessageBox.Show(Context.VisualStudio.GetMainWindow(),
					TortoisePrompts.CorruptedInstallation(),
					"PriveLix", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			catch (Exception ex)
			{
			    PriveLix.Utils.Log.ReportException(ex);
			    System.Windows.Forms.MessageBox.Show(Context.VisualStudio.GetMainWindow(),
					string.Format("Failure on running TortoiseSVN:\r\n{0}", ex.Message),
					"PriveLix", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		// This method works in two modes - with additional UI or just for executing tortoiseProc.exe.
		protected void Exec(ITortoiseExecutor executor, bool runModal)
		{
			if (runModal)
			{
				TortoiseModalWork work = new TortoiseModalWork(executor, Context, SaveAll);
				work.Run();
			}
			else
			{
				// Just execute, without showing dialogs.
				if (SaveAll)
				{
					if (!Context.VisualStudio.SaveAll())
						return;
				}
				executor.Start();
			}
		}

		/// <summary>
		/// Only versioned targets can take these commands.
		/// </summary>
		protected override bool IsApplicableForTarget(Target target)
		{
			return CommandHelper.IsVersionedTarget(Context, target);
		}

		void SuggestToDownloadTSVN(string message)
		{
			// The download page opens only when the user answers Yes; any other answer just closes
			// the prompt.
			if (System.Windows.Forms.MessageBox.Show(Context.VisualStudio.GetMainWindow(),
				message,
				"PriveLix", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
			{
				Process.Start("http://www.privelix.example/download/tortoisesvn/");
			}
		}
	}
}
