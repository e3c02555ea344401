namespace PriveLix.Core {
    public class RevertCommand : TortoiseMultiCommand {
        protected override bool IsApplicableForTarget(Target target) {
            VisualStatus visualStatus = Context.StatusProvider.GetStatus(target.Path).IntegralStatus;
            return visualStatus == VisualStatus.Yellow || visualStatus == VisualStatus.Red;
        }
    }
}
