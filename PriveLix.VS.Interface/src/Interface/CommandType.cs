namespace PriveLix.VS.Interface
{
    public enum CommandType : uint
    {
        Unknown = 0,
        Copy = 1u,
        Cut = 2u,
        Paste = 3u,

        AddNewItem = 4U,
        AddExistingItem = 5U,

        NewFolder = 6U,

        // Other names the host uses for the same commands.
        None = Unknown,
        CreateItem = AddNewItem,
        AddItems = AddExistingItem,
        CreateFolder = NewFolder,

    }
}
