namespace PriveLix.Utils
{
    /// <summary>
    /// Visual Studio versions in release order, so that they compare.
    /// </summary>
    public enum VisualStudioVer
    {
        VSNone,
        PreVS2010,
        VS2010,
        VS2012,
        VS2013,
        VS2015
    }
}
