/*
 * Declares a command that executes and reports its status, latched state, licensing and text.
 */
using PriveLix.VS.Interface;


namespace PriveLix.Core
{
    public interface IVisualStudioCommand
    {
        void Exec();

        CommandStatus GetStatus();

        bool IsLatched();
        bool IsLicensed();

        string GetText();
    }
}
