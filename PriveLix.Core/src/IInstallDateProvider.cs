/*
 * Interface that returns a DateTime from its GetInstallDate method.
 */
using System;

namespace PriveLix.Core
{
	public interface IInstallDateProvider
	{
		DateTime GetInstallDate();
	}
}
