using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{
	/// <summary>Provides adaptors for the project and solution interfaces from VSSHELL.</summary>
	internal static class SccProjectHelpers
	{
		/// <summary>
		/// Gets the list of files to be placed under source control for the given
		/// project node.
		/// </summary>
		/// <param name="sccProject">The source control enabled project.</param>
		/// <param name="itemId">The item identifier.</param>
		/// <param name="sccFiles">This should reference a <c>string</c> array instance which will be set to the list of files.</param>
		/// <param name="sccFileFlags">This should reference an <c>int</c> array instance which will be set to the flags for those files.</param>
		public static int GetSccFiles(IVsSccProject2 sccProject, uint itemId, out string[] sccFiles, out int[] sccFileFlags)
		{
			var pbstrSccFiles = new CALPOLESTR[1];
			var pdwSccFileFlags = new CADWORD[1];
			var retVal = sccProject.GetSccFiles(itemId, pbstrSccFiles, pdwSccFileFlags);
			if (Microsoft.VisualStudio.ErrorHandler.Failed(retVal))
			{
				sccFiles = new string[] { };
				sccFileFlags = new int[] { };
				return retVal;
			}
			try
			{
				sccFiles = OleInteropUtils.OleStringsToNativeStrings(pbstrSccFiles[0]).ToArray();
				if (pdwSccFileFlags[0].cElems == 0)
				{
					sccFileFlags = new int[sccFiles.Length];
				}
				else
				{
					sccFileFlags = OleInteropUtils.OleFlagsToNativeFlags(pdwSccFileFlags[0]).ToArray();
				}
				return retVal;
			}
			finally
			{
				OleInteropUtils.FreeOleStrings(pbstrSccFiles[0]);
				OleInteropUtils.FreeOleFlags(pdwSccFileFlags[0]);
			}
		}

		/// <summary>
		/// Gets the list of special files and their associated flags for a given project node file.
		/// </summary>
		/// <param name="sccProject">The source control enabled project.</param>
		/// <param name="itemId">The item identifier.</param>
		/// <param name="sccFile">Name of primary file associated with special files.</param>
		/// <param name="sccSpecialFiles">This should reference a <c>string</c> array instance which will be set to the list of special files.</param>
		/// <param name="sccSpecialFileFlags">This should reference a <c>int</c> array instance which will be set to the list of special files.</param>
		public static int GetSccSpecialFiles(IVsSccProject2 sccProject, uint itemId, string sccFile, out string[] sccSpecialFiles, out int[] sccSpecialFileFlags)
		{
			var pbstrSccFiles = new CALPOLESTR[1];
			var pdwSccFileFlags = new CADWORD[1];
			var retVal = sccProject.GetSccSpecialFiles(itemId, sccFile, pbstrSccFiles, pdwSccFileFlags);
			if (Microsoft.VisualStudio.ErrorHandler.Failed(retVal))
			{
				sccSpecialFiles = new string[] { };
				sccSpecialFileFlags = new int[] { };
				return retVal;
			}
			try
			{
				sccSpecialFiles = OleInteropUtils.OleStringsToNativeStrings(pbstrSccFiles[0]).ToArray();
				if (pdwSccFileFlags[0].cElems == 0)
				{
					sccSpecialFileFlags = new int[sccSpecialFiles.Length];
				}
				else
				{
					sccSpecialFileFlags = OleInteropUtils.OleFlagsToNativeFlags(pdwSccFileFlags[0]).ToArray();
				}
				return retVal;
			}
			finally
			{
				OleInteropUtils.FreeOleStrings(pbstrSccFiles[0]);
				OleInteropUtils.FreeOleFlags(pdwSccFileFlags[0]);
			}
		}
	}
}
