/*
 * Supplies ignore patterns: the project and solution-directory lists come from the options
 * accessor, and the global list comes from a ManagedSVN client that is disposed after the call.
 */
using System;

using ManagedSVN;

namespace PriveLix.Core
{
	public class IgnoresProvider : IIgnoresProvider
	{
		private readonly IOptionsAccessor optionsAccessor;

		public IgnoresProvider(IOptionsAccessor optionsAccessor)
		{
			this.optionsAccessor = optionsAccessor;
		}

		/// <summary>
		/// The project type is not used, so every project gets the same new-project list.
		/// </summary>
		public string[] GetProjectIgnores(Guid projectType)
		{
			return optionsAccessor.GetNewProjectIgnores();
		}

		public string[] GetSolutionDirectoryIgnores()
		{
			return optionsAccessor.GetSolutionDirectoryIgnores();
		}

		public string[] GetGlobalIgnores()
		{
			using (Client client = new Client())
			{
				return client.GetGlobalIgnores();
			}
		}
	}
}
