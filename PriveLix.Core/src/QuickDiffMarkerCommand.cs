/*
 * Navigates to the next or previous difference in a single selected file, using one of two
 * navigators. The command is enabled only when the base status is Enabled and at least one
 * executor reports that go-to is possible. On execution the internal diff executor is used
 * whenever it can navigate, otherwise the quick diff executor. The Kind given at construction
 * fixes the direction.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class QuickDiffMarkerCommand : TargettedCommand
    {
        #region Fields
        private readonly Kind kind;
        private readonly IQuickDiffCommandExecutor quickDiffCommandExecutor;
        private readonly IInternalDiffCommandExecutor internalDiffCommandExecutor;
        #endregion

        #region Constructors
        public QuickDiffMarkerCommand(Kind kind, 
            CommandContext ctx, 
            ICommandTargetProvider targetProvider,
            IQuickDiffCommandExecutor quickDiffCommandExecutor,
            IInternalDiffCommandExecutor internalDiffCommandExecutor)
            : base(ctx, targetProvider)
        {
            this.kind = kind;
            this.quickDiffCommandExecutor = quickDiffCommandExecutor;
            this.internalDiffCommandExecutor = internalDiffCommandExecutor;
        }
        #endregion

        #region Public methods

        public override CommandStatus GetStatus()
        {
            CommandStatus s = base.GetStatus();
            // Any base status other than Enabled is returned unchanged.
            if (s != CommandStatus.Enabled)
            {
                return s;
            }

            if (internalDiffCommandExecutor.IsGoToAvailable || quickDiffCommandExecutor.IsGoToAvailable)
            {
                return CommandStatus.Enabled;
            }

            return CommandStatus.Disabled;
        }

        public override void Exec()
        {
            // Availability of the quick diff executor is not checked again here; Exec relies on
            // GetStatus having found one of the two available.
            if (internalDiffCommandExecutor.IsGoToAvailable)
            {
                ExecuteViaInternalDiffExecutor();
            }
            else
            {
                ExecuteViaQuickDiffExecutor();
            }
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            // Only file targets qualify; any other target kind is rejected.
            return target.Kind == TargetKind.File;
        }

        protected override bool IsMultiSelectionSupported()
        {
            return false;
        }
        #endregion

        #region Private methods
        private void ExecuteViaInternalDiffExecutor()
        {
            // Both Kind values have a case, so each direction maps to exactly one executor call.
            switch (kind)
            {
                case Kind.NextMarker:
                    internalDiffCommandExecutor.GoToNextDifference();
                    break;
                case Kind.PreviousMarker:
                    internalDiffCommandExecutor.GoToPreviousDifference();
                    break;
            }
        }

        private void ExecuteViaQuickDiffExecutor()
        {
            switch (kind)
            {
                case Kind.NextMarker:
                    quickDiffCommandExecutor.GoToNextMarker();
                    break;
                case Kind.PreviousMarker:
                    quickDiffCommandExecutor.GoToPreviousMarker();
                    break;
            }
        }
        #endregion

        #region Classes

        public enum Kind
        {
            NextMarker,
            PreviousMarker
        }
        #endregion
    }
}
