/*
 * Copies the built-in UI options (internal update, diff and merge, and the always-show command log
 * flag) from the options store onto the page when it is activated, and writes them back when the
 * page raises SaveChanges. The constructor subscribes the save handler, so the page is live from
 * construction on. On save, each option is compared with the stored value and written only when it
 * differs.
 */
using PriveLix.UI;

namespace PriveLix.Core
{
	internal class BuiltInUserInterfaceOptionsPageController
	{
		private readonly IOptionsAccessor optionsAccessor;
		private readonly BuiltInUserInterfaceOptionsPage page;

		public BuiltInUserInterfaceOptionsPageController(IOptionsAccessor optionsAccessor, BuiltInUserInterfaceOptionsPage page)
		{
			this.optionsAccessor = optionsAccessor;
			this.page = page;
			page.SaveChanges += OnSaveChanges;
		}

		public void ActivatePage()
		{
			this.page.InternalUpdateEnabled = this.optionsAccessor.IsInternalUpdateEnabled();
			this.page.InternalDiffEnabled = this.optionsAccessor.IsInternalDiffEnabled();
			this.page.InternalMergeEnabled = this.optionsAccessor.IsInternalMergeEnabled();
			this.page.AlwaysShowCommandLog = this.optionsAccessor.GetAlwaysShowCommandLogFlag();
		}

		/// <summary>
		/// The comparison means unchanged options are never rewritten; the handler returns true in
		/// every case, even when nothing changed.
		/// </summary>
		private bool OnSaveChanges(BaseOptionsPage sender)
		{
			if (this.optionsAccessor.IsInternalDiffEnabled() != this.page.InternalDiffEnabled)
				this.optionsAccessor.SetInternalDiffEnabled(this.page.InternalDiffEnabled);

			if (this.optionsAccessor.IsInternalMergeEnabled() != this.page.InternalMergeEnabled)
				this.optionsAccessor.SetInternalMergeEnabled(this.page.InternalMergeEnabled);

			if (this.optionsAccessor.IsInternalUpdateEnabled() != this.page.InternalUpdateEnabled)
				this.optionsAccessor.SetInternalUpdateEnabled(this.page.InternalUpdateEnabled);

			if (this.optionsAccessor.GetAlwaysShowCommandLogFlag() != this.page.AlwaysShowCommandLog)
				this.optionsAccessor.SetAlwaysShowCommandLogFlag(this.page.AlwaysShowCommandLog);

			return true;
		}
	}
}
