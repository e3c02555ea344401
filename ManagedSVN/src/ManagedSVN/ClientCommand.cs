namespace ManagedSVN
{
    /// <summary>
    /// Request codes of the worker that are not client requests proper: the pool's shutdown
    /// and the file operations of IO. They continue the numbering Client.cs writes.
    /// </summary>
    internal enum ClientCommand
    {
        Exit = 0,
        Remove = 25,
        Move = 26
    }
}
