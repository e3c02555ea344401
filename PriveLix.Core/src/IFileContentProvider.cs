/*
 * Declares a reader that returns a file's pristine lines through a client, decoded with the given
 * encoding.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public interface IFileContentProvider
    {
        LineData[] GetPristineContent(ManagedSVN.Client client, string fileName, System.Text.Encoding encoding);
    }
}
