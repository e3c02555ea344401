namespace PriveLix.VS.Interface
{
    public enum AddType
    {
        AddExistingFile,
        AddNewFile,
    }
}
