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

    }
}
