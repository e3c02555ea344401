/*
 * Declares a combo box command: getting and setting text, the item list, command status and a
 * licence check.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public interface IVisualStudioCombobox
    {
        void SetText(string value);
        string GetText();

        string[] GetList();

        CommandStatus GetStatus();

        bool IsLicensed();        
    }
}
