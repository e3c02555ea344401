/*
 * One entry of the solution picker: path, kind, title and icon.
 */
namespace PriveLix.VS.Interface
{
    public interface ISelectSolutionItem
    {
        string Path { get; }

        SelectSolutionItemType Type { get; }

        string Title { get; }

        VsIcon Icon { get; }
    }
}
