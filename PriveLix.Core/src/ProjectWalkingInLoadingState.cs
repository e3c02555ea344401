using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    /// <summary>
    /// Class represents state of walking in Loading state.
    /// The proper event recommends to pretend as loading state for a moment.
    /// </summary>
    public class ProjectWalkingInLoadingState : ProjectWalkingState
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectWalkingInLoadingState"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public ProjectWalkingInLoadingState(FileOperationsController context) : base(context)
        {
        }

        /// <summary>
        /// Maintains transition to previous state.
        /// </summary>
        protected override void RestorePreviousState()
        {
            Context.ToProjectLoadingState();
        }

    }
}
