namespace PriveLix.Core
{
    public class ShowLogCommand : TortoiseVirtualSingleCommand
    {
        protected override string CommandNamePattern
        {
            get { return "Show &Log{0}..."; }
        }
    }
}
