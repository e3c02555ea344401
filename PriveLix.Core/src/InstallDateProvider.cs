/*
 * Takes the install date to be the UTC date part of the executing assembly file's last write time.
 */
using System;
using System.IO;
using System.Reflection;

namespace PriveLix.Core
{
	public class InstallDateProvider : IInstallDateProvider
	{
		public DateTime GetInstallDate()
		{
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			string assemblyLocation = executingAssembly.Location;
			return File.GetLastWriteTimeUtc(assemblyLocation).Date;
		}
	}
}
