using System.Threading.Tasks;

namespace PriveLix.VS.Interface
{
    /// <summary>
    /// Shows running background tasks in the IDE's task status center.
    /// </summary>
    public interface ITaskStatusCenter
    {
        ITaskStatusCenterTaskHandler PreRegister(string title);
    }

    public interface ITaskStatusCenterTaskHandler
    {
        void RegisterTask(Task task);
    }
}
