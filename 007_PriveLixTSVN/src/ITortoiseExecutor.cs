namespace PriveLix.TSVN
{
    public delegate void TortoiseExecutorFinishedDelegate();

    public interface ITortoiseExecutor
    {
        void Start();
        void Start(TortoiseExecutorFinishedDelegate executorFinished);
        bool TryFocus();
    }
}
