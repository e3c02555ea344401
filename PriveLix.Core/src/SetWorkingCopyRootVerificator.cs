/*
 * Checks a working-copy root chosen in a dialog before it is accepted. The path is resolved
 * against the solution path, and it must be versioned and an ancestor of the solution. Each failed
 * check marks the dialog field and asks a yes/no question, and the answer decides whether to
 * continue.
 */
using System.IO;

using ManagedSVN;

using PriveLix.UI;
using PriveLix.Utils;

namespace PriveLix.Core
{
	class SetWorkingCopyRootVerificator
	{
		public static bool Verify(WorkingCopyRootDialog dialog, string wcPath, string solutionPath)
		{
			// Path.Combine returns wcPath unchanged when it is rooted, so absolute and relative
			// entries both work; e.g. C:\s with ..\ resolves to C:\.
			string wcFullPath = Path.GetFullPath(Path.Combine(solutionPath, wcPath));

			// The second check runs only if the first passes or the user answers yes.
			if (!VerifyPathIsUnderSVN(dialog, wcFullPath, solutionPath))
				return false;
			
			if (!VerifyPathIsSolutionParent(dialog, wcFullPath, solutionPath))
				return false;

			return true;
		}

		private static bool VerifyPathIsUnderSVN(WorkingCopyRootDialog dialog, string wcPath, string solutionPath)
		{
			// Errors from an earlier check are cleared first, so only the current failure stays
			// marked.
			dialog.ClearErrors();

			using (Client client = new Client())
			{
				if (!client.IsVersionedPath(wcPath))
				{
					string message = SetWorkingCopyRootPrompts.WcRootIsNotUnderSVN();

					dialog.SetError(WorkingCopyRootDialog.DialogField.WcPath, message);
					return dialog.ShowYesNoMessageBox(message);
				}
			}

			return true;
		}

		private static bool VerifyPathIsSolutionParent(WorkingCopyRootDialog dialog, string wcPath, string solutionPath)
		{
			dialog.ClearErrors();

			// The solution path is not resolved to a full path here, so the comparison uses it
			// exactly as it was passed in.
			if (!FileUtils.IsPathDescendant(wcPath, solutionPath))
			{
				string message = SetWorkingCopyRootPrompts.WcRootIsNotSolutionParent();
				dialog.SetError(WorkingCopyRootDialog.DialogField.WcPath, message);
				return dialog.ShowYesNoMessageBox(message);
			}

			return true;
		}
	}
}
