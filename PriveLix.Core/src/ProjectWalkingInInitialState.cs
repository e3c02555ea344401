/*
 * Project walking state whose restore step returns the file operations controller to its initial
 * state.
 */
namespace PriveLix.Core
{
    public class ProjectWalkingInInitialState : ProjectWalkingState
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
