namespace PriveLix.VS.Interface
{
    public enum ItemType
    {
        Unknown,
        Project,
        PhysicalFile,
        PhysicalFolder,
        VirtualFolder,
        SubProject,

        // Other names the host and the commands use for the same kinds.
        Undefined = Unknown,
        File = PhysicalFile,
        Directory = PhysicalFolder,
        Folder = PhysicalFolder,
        Solution = Project,
        Miscellaneous = SubProject,
        SolutionFolder = PhysicalFolder,
        Child = PhysicalFile,
        ProjectItem = VirtualFolder,

    }
}
