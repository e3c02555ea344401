namespace PriveLix.Core
{
    /// <summary>
    /// A message to notify that Visual Studio creates a project (a new one, or one that is not shown in
    /// Solution Explorer).
    /// </summary>
    public class CreateProjectMessage : IMessage
    {
        public string ProjectFileName;
        public bool IsNotInSolutionExplorer;

        public CreateProjectMessage(string projectFileName, bool isNotInSolutionExplorer)
        {
            ProjectFileName = projectFileName;
            IsNotInSolutionExplorer = isNotInSolutionExplorer;
        }
    }
}
