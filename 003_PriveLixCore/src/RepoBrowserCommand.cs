namespace PriveLix.Core
{
    public class RepoBrowserCommand : TortoiseVirtualSingleCommand
    {
        protected override string CommandNamePattern
        {
            get { return "R&epo-Browser{0}"; }
        }
    }
}
