internal static class VersionInfo
{
    public const string CompanyName = "PriveLix Software Ltd.";
    public const string Copyright   = "Copyright © 2026 PriveLix Software Ltd. All rights reserved.";
    public const string ProductName = "PriveLix";

    public const string VersionString       = "8.5.2";
    /// <summary>
    /// Four-part form that starts with VersionString and adds a fourth component, so changing one
    /// version means updating the other.
    /// </summary>
    public const string VersionStringDotted = "8.5.2.64";

    public const string VSIXDisplayName     = "PriveLix for Visual Studio 2022 and newer";
}
