/*
 * Moves the pending-changes selection to the next or previous file and opens that file in a
 * preview tab. GoToNext and GoToPrevious both call GoTo, which asks the model for the neighbour of
 * the window's current index and selects it. It then either reports in the status bar why the file
 * cannot be opened or opens it. Deleted items, the open solution file and open project files get a
 * message built from the file name only. Other files open and, when moving forward with the option
 * set, scroll to their first change marker.
 */
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public static class PendingChangesIterationMessages
	{
		public static string DeletionScheduledText(string path)
		{
			return string.Format("File '{0}' is scheduled for deletion and cannot be opened in an editor",
				FileUtils.GetFileName(path));
		}

		public static string EncounteredSolutionFileText(string path)
		{
			return string.Format("File '{0}' is already open as a solution and cannot be opened in an editor",
				FileUtils.GetFileName(path));
		}

		public static string EncounteredProjectFileText(string path)
		{
			return string.Format("File '{0}' is already open as a project and cannot be opened in an editor",
				FileUtils.GetFileName(path));
		}
	}

	public static class PendingChangesIterationExecutor
	{
		public static void GoToNext(IPendingChangesModel model, IPendingChangesWindow window, IVisualStudio visualStudio,
			IQuickDiffCommandExecutor quickDiffCommandExecutor, IOptionsAccessor optionsAccessor)
		{
			GoTo(true, model, window, visualStudio, quickDiffCommandExecutor, optionsAccessor);
		}

		public static void GoToPrevious(IPendingChangesModel model, IPendingChangesWindow window,
			IVisualStudio visualStudio, IQuickDiffCommandExecutor quickDiffCommandExecutor, IOptionsAccessor optionsAccessor)
		{
			GoTo(false, model, window, visualStudio, quickDiffCommandExecutor, optionsAccessor);
		}

		private static void GoTo(bool moveForward, IPendingChangesModel model, IPendingChangesWindow window,
			IVisualStudio visualStudio, IQuickDiffCommandExecutor quickDiffCommandExecutor, IOptionsAccessor optionsAccessor)
		{
			int newItemIndex = GetNewItemIndex(moveForward, model, window);
			// -1 means the model found no further file in that direction, so the selection stays
			// unchanged.
			if (newItemIndex == -1)
				return;

			window.SelectItem(newItemIndex);

			IPendingChangesItem item = model.Items[newItemIndex];
			string filePath = item.FullPath;

			if (GetRawStatus(item).NodeStatus == ManagedSVN.WcStatusKind.Deleted)
			{
				visualStudio.SetStatusText(PendingChangesIterationMessages.DeletionScheduledText(
					filePath), true);
			}
			else if (IsSolutionFile(filePath, visualStudio))
			{
				visualStudio.SetStatusText(PendingChangesIterationMessages.EncounteredSolutionFileText(
					filePath), true);
			}
			else if (IsProjectFile(filePath, visualStudio))
			{
				visualStudio.SetStatusText(PendingChangesIterationMessages.EncounteredProjectFileText(
					filePath), true);
			}
			else
			{
				try
				{
					IWindowFrame windowFrame = visualStudio.OpenDocumentInPreviewTab(filePath);
					// Scrolling to the first change happens only when moving forward; going
					// backward just opens the file.
					if (moveForward && windowFrame != null && optionsAccessor.ScrollToFirstChange())
					{
						ITextView textView = GetTextViewForMarkerCommands(windowFrame);
						if (textView != null)
						{
							quickDiffCommandExecutor.GoToFirstActualMarker(textView);
						}
					}
					visualStudio.SetStatusText(filePath, false);
				}
				catch 
				{
					// The status text is cleared before the rethrow, so a failed open leaves no
					// path showing.
					visualStudio.SetStatusText(string.Empty, false);
					throw;
				} 	
			}
		}

		/// <summary>
		/// Prefers the view that was last active in the frame and falls back to the primary view;
		/// the caller still checks for null.
		/// </summary>
		private static ITextView GetTextViewForMarkerCommands(IWindowFrame windowFrame)
		{
			ITextView textView = windowFrame.GetLastActiveView();

			if (textView != null)
			{
				return textView;
			}

			return windowFrame.GetPrimaryView();
		}

		private static int GetNewItemIndex(bool moveForward, IPendingChangesModel model, IPendingChangesWindow window)
		{
			int startIndex = window.GetCurrentIndex();
			if (!moveForward)
			{
				return model.FindPreviousFile(startIndex);
			}

			return model.FindNextFile(startIndex);
		}

		private static RawStatus GetRawStatus(IPendingChangesItem item)
		{
			// The cast requires every model item to be a PendingChangesItem; any other
			// implementation throws InvalidCastException.
			return ((PendingChangesItem)item).RawStatus;
		}

		private static bool IsSolutionFile(string filePath, IVisualStudio visualStudio)
		{
			return FileUtils.ArePathsEqual(filePath, visualStudio.GetSolutionFileName());
		}

		private static bool IsProjectFile(string filePath, IVisualStudio visualStudio)
		{
			foreach (string projectFileName in visualStudio.GetOpenProjectsFileNames())
			{
				if (FileUtils.ArePathsEqual(projectFileName, filePath))
				{
					return true;
				}
			}

			return false;
		}
	}
}
