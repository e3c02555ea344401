/*
 * Handles messages while a project loads. AfterProjectOpened reports an added project to the
 * executor and returns to the initial state. BeginProjectWalk moves to the walking-in-loading
 * state.
 */
namespace PriveLix.Core {
  public class ProjectLoadingState : StateBase {
    public ProjectLoadingState(FileOperationsController context) : base(context) {
    }

    public override void ProcessMessage(IFileOpMessageProxy msg) {
      if (msg.AfterProjectOpened != null) {
        if (msg.AfterProjectOpened.IsAdded &&
          msg.AfterProjectOpened.ProjectFileName != null) {
          Context.Executor.AfterProjectAdded(msg.AfterProjectOpened.ProjectFileName,
                  msg.AfterProjectOpened.ProjectFiles,
                  msg.AfterProjectOpened.SccSpecialFiles,
                  msg.AfterProjectOpened.ProjectType);
        }
        Context.ToInitialState();
      } else if (msg.BeginProjectWalk != null) {
        Context.ToProjectWalkingInLoadingState();
      } else {
        // Any other message ends loading. The state is switched first, so the replayed message is
        // handled by the initial state rather than this one.
        Context.ToInitialState();
        Context.ProcessMessage(msg.Message);
      }
    }
  }
}
