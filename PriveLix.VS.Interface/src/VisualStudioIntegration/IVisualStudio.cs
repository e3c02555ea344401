/*
 * Defines how the rest of the program talks to the Visual Studio host. It covers queries about the
 * solution, selection, projects and running documents, and actions such as saving, reloading,
 * closing, renaming and logging output. It also declares events for selection changes, command
 * execution and status, file renames, and a solution opening or closing.
 */
namespace VisualStudioIntegration
{
    public interface IVisualStudio
    {
        void ConnectEvents();
        void DisconnectEvents();

        bool IsSolutionOpen();
        string GetActiveDocumentFileName();
        string GetSelectedItemFullName();

        string GetSelectedProjectKind();

        string GetSelectedItemKind();

        void RenameSelectedItem(string newName);

        string GetSolutionFileName();

        string GetSolutionDirectory();

        string GetSolutionName();

        string GetProjectsDirectory();

        /// <summary>
        /// Solution globals are read and written by string name, with string values.
        /// </summary>
        string GetSolutionGlobalsVariable(string variableName);

        void SetSolutionGlobalsVariable(string variableName, string value);

        event SelectionChangedEventHandler SelectionChanged;
        event CommandExecEventHandler CommandExec;
        /// <summary>
        /// Handlers of this event answer with a CommandStatus for the given command id.
        /// </summary>
        event CommandQueryStatusEventHandler CommandQueryStatus;
        /// <summary>
        /// QueryRenameFiles hands handlers entries whose result flags they can change, while
        /// FilesRenamed only reports the names.
        /// </summary>
        event QueryRenameFilesEventHandler QueryRenameFiles;
        event FilesRenamedEventHandler FilesRenamed;
        event System.EventHandler SolutionOpened;
        event System.EventHandler SolutionClosing;

        void SaveAll();

        void DisableFileReload(bool disable);

        string[] GetRunningDocuments();

        string[] GetOpenProjectsFileNames();

        bool ReloadSolution();

        void ReloadDocuments(string[] documentFileNames);

        void LogOutput(string text);

        System.IntPtr GetMainWindowHandle();

        string GetMainWindowCaption();

        void EnableModeless(bool enable);

        void CloseDocuments(string[] documentFileNames);
    }
}
