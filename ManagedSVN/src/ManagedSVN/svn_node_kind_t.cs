namespace ManagedSVN
{
    /// <summary>
    /// Node kind as the worker sends it (numbering of the Subversion library's svn_node_kind_t).
    /// </summary>
    internal enum svn_node_kind_t
    {
        svn_node_none = 0,
        svn_node_file = 1,
        svn_node_dir = 2,
        svn_node_unknown = 3
    }
}
