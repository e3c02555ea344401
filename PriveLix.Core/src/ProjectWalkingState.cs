namespace PriveLix.Core;

// VS-specific
public class ProjectWalkingState : StateBase
{
    /// <summary>
    /// BeginProjectWalk/EndProjectWalk pair may be nested so we count them
    /// </summary>
    private int level;

    public ProjectWalkingState(FileOperationsController context) : base(context)
    {
    }

    public override void ProcessMessage(IFileOpMessageProxy msg)
    {
        if (msg.BeginProjectWalk != null)
        {
            level++;
        }
        // assume that first EndProjectWalk is just for out active one,
        // but is some confusions occurred with nested BeginProjectWalk/EndProjectWalk and we get here unexpectedly,
        // let's just do our best and process message assuming we are at top level
        else if (msg.EndProjectWalk != null && level == 0)
        {
            RestorePreviousState();
        }
        else if (msg.EndProjectWalk != null && level != 0)
        {
            level--;
        }
        else if (msg.QueryAdd == null && msg.QueryAddEx == null && msg.AfterAdd == null)
        {
            Utils.Log.Error("Unexpected message: {0}", msg.Message.GetType().Name);
        }
    }

    protected virtual void RestorePreviousState()
    {
        Context.ToInitialState();
    }
}
