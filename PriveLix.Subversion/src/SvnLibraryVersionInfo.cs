/*
 * Version of the Subversion library, as display text and as a structured value.
 */
using System;

namespace PriveLix.Subversion
{
	static class SvnLibraryVersionInfo
	{
		public const string VersionString = "1.15.0 (r1937767)";
		public static readonly SvnVersion Version = new SvnVersion(1, 15, 0, "");
	}
}
