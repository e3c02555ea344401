/*
 * Callback for an edit conflicts click, which carries a file path.
 */
namespace PriveLix.Core
{
	public interface IStatusInfoBarAdapterEvents
	{
		void OnEditConflictsClicked(string path);
	}
}
