namespace ManagedSVN
{
    /// <summary>
    /// Reply codes read by IO: the same values as IpcResponse.
    /// </summary>
    internal enum ServerResponse
    {
        Success = 0,
        EndSuccessResponse = 1,
        ErrorOccured = 2
    }
}
