namespace PriveLix.Core
{
    public class ProjectWalkingInInitialState : AbstractProjectWalkingState
    {
        public ProjectWalkingInInitialState(FileOperationsController context)
            : base(context)
        {
        }

        protected override void RestorePreviousState()
        {
            Context.ToInitialState();
        }
    }
}
