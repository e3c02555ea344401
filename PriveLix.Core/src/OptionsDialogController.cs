/*
 * Shows the options dialog modally, filled with the status-icon style and new-project ignore list
 * read from the accessor. After OK, it writes back only the values that changed. The dialog's OK
 * handler checks the fields before closing. The settings button runs the Tortoise settings
 * command. The dialog field is set only while Exec runs, and Dispose releases it if Exec did not
 * reach its own cleanup.
 */
using System;
using System.Windows.Forms;
using PriveLix.VS.Interface;
using PriveLix.UI;

namespace PriveLix.Core {
	public class OptionsDialogController : IDisposable {
		private readonly OptionsAccessor accessor;
		private readonly CommandContext context;
		private OptionsDialog dialog;

		public OptionsDialogController(OptionsAccessor accessor, CommandContext context) {
			this.accessor = accessor;
			this.context = context;
			this.dialog = null;
		}

		public void Dispose() {
			if(dialog != null) {
				dialog.Dispose();
				dialog = null;
			}
		}

		public void Exec() {
			IVisualStudioStatusIcons iconsProvider = context.VisualStudio.VisualStudioStatusIcons;
			System.Drawing.Icon[] icons = iconsProvider.GetSolutionExplorerIcons(false);
			System.Drawing.Icon[] brightIcons = iconsProvider.GetSolutionExplorerIcons(true);

			StatusIconsStyle oldStatusIconsStyle = accessor.GetStatusIconsStyle();
			string[] oldNewProjectIgnores = accessor.GetNewProjectIgnores();

			dialog = new OptionsDialog(icons, brightIcons);
			dialog.StatusIconsStyle = oldStatusIconsStyle;
			dialog.NewProjectIgnores = oldNewProjectIgnores;

			// Handlers are attached before ShowDialog so they are active while the dialog is
			// modal.
			dialog.OkButtonClicked += OnOkButtonClicked;
			dialog.ShowTortoiseSetting += OnShowTortoiseSetting;
			// The dialog closes with OK only when the field check passes, so a rejected entry
			// keeps it open.
			if(dialog.ShowDialog(this.context.VisualStudio.GetMainWindow()) == DialogResult.OK) {
				StatusIconsStyle newStatusIconsStyle = dialog.StatusIconsStyle;
				string[] newNewProjectIgnores = dialog.NewProjectIgnores;
				if(oldStatusIconsStyle != newStatusIconsStyle) {
					accessor.SetStatusIconsStyle(newStatusIconsStyle);
					// A style change also tells the icon provider whether to use high-contrast
					// icons.
					iconsProvider.SetHighContrastIcons(StatusIconsStyle.HighContrast == newStatusIconsStyle);
				}

				if(! CompareArrays(oldNewProjectIgnores, newNewProjectIgnores)) {
					accessor.SetNewProjectIgnores(newNewProjectIgnores);
				}
			}
			// Handlers are removed before Dispose so the controller holds no links to the released
			// dialog.
			dialog.OkButtonClicked -= OnOkButtonClicked;
			dialog.ShowTortoiseSetting -= OnShowTortoiseSetting;
			dialog.Dispose();
			dialog = null;
		}

		private void OnOkButtonClicked() {
			if(VerifyDialogFields()) {
				dialog.CloseDialog();
			}
		}

		private void OnShowTortoiseSetting() {
			TortoiseSettingsCommand cmd = new TortoiseSettingsCommand(context);
			cmd.Exec();
		}

		private bool VerifyDialogFields() {
			return OptionsVerificator.VerifyDialogFields(dialog);
		}

		/// <summary>
		/// Element-by-element and order-sensitive: {"a","b"} against {"b","a"} returns false, so a
		/// reordered list alone is saved. Both arrays must be non-null.
		/// </summary>
		private static bool CompareArrays(string[] a, string[] b) {
			if(a.Length != b.Length)
				return false;
			for(int i = 0; i !=  a.Length; ++i) {
				if(a[i] != b[i])
					return false;
			}
			return true;
		}
	}
}
