/*
 * Declares the unversioned files toggle and stepping between changed files, guarded by
 * IsGoToAvailable.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public interface IPendingChangesCommandExecutor
    {
        bool IsShowUnversionedFilesEnabled();
        void SetShowUnversionedFilesEnabled(bool enabled);

        bool IsGoToAvailable { get; }
        void GoToNextChangedFile();
        void GoToPreviousChangedFile();
    }
}
