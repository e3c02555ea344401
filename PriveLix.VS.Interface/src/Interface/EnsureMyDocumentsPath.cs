/*
 * Lets any implementer be awaited through the awaiter pattern; the await yields no value.
 */
namespace PriveLix.VS.Interface
{
    public interface IAwaitable
    {
        IAwaiter GetAwaiter();
    }

    public interface IAwaiter : System.Runtime.CompilerServices.INotifyCompletion
    {
        bool IsCompleted { get; }

        void GetResult();
    }
}
