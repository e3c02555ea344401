/*
 * Runs one prepared TortoiseSVN process, with an optional exit callback and a focus attempt.
 */
namespace PriveLix.TSVN
{
    public delegate void TortoiseExecutorFinishedDelegate();

    public interface ITortoiseExecutor : ITortoiseSvnExecutor
    {
        void Start(TortoiseExecutorFinishedDelegate executorFinished);
        bool TryFocus();
    }
}
