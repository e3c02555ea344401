using System;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{
	/// <summary>Provides adaptors for the project and solution interfaces from VSSHELL.</summary>
	public static class SolutionExtensions
	{
		/// <summary>Returns an enumerable collection of IVsHierarchy objects that represent 
		/// projects (or project-like objects) in the solution.
		/// </summary>
		/// <param name="solution">The solution.</param>
		/// <param name="flags">Flags of type __VSENUMPROJFLAGS which indicate the projects to enumerate.</param>
		public static IEnumerable<IVsHierarchy> GetProjects(
			this IVsSolution solution, 
			__VSENUMPROJFLAGS flags 
				= __VSENUMPROJFLAGS.EPF_ALLPROJECTS)
		{
			IEnumHierarchies ppenum;
			var pType = Guid.Empty;
		    var hr = solution.GetProjectEnum((uint)flags, ref pType, out ppenum); 
			ErrorHandler.ThrowOnFailure(hr);
			return new EnumHierarchiesAdapter(ppenum);
		}
	}
}
