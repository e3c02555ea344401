using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public delegate void SetLineDelegate(int line, string text);

    public interface IOperationExecutorSite
    {
        IOutputWindow OutputWindow {get;}

        void ShowErrorMessageBox(string text);
        
        void SetProgress(int lineNumber, string lineText);
    }
}
