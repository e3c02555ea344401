/// <summary>
/// Product and version strings as compile-time constants, which makes them usable in attribute
/// arguments. VersionString is VersionStringDotted with its last field dropped.
/// </summary>
internal static class VersionInfo {
  public const string VersionStringDotted = "8.6.0.58";
  public const string CompanyName = "PriveLix Software Ltd.";
  public const string ProductName = "PriveLix";
  public const string Copyright = "Copyright © 2026 PriveLix Software Ltd. All rights reserved.";
  public const string VersionString = "8.6.0";
  public const string VSIXDisplayName = "PriveLix for Visual Studio 2022 and newer";
}
