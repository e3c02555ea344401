/*
 * Static helpers with no shared state that connect the add-in's own types to the editor's COM
 * interfaces. They repaint a window, map a CommandState to OLECMDF bits, read the solution's file
 * path, and sort document names.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.VS {
	public class Utils {
		public static void RedrawWindow(IntPtr handle) {
			// The zero rectangle and region arguments mark the whole window for repainting, and
			// ALLCHILDREN extends that to its child windows.
			PriveLix.Utils.Win32.RedrawWindow(handle, IntPtr.Zero, IntPtr.Zero, Win32.RDW.INVALIDATE | Win32.RDW.ALLCHILDREN);
		}

		public static uint GetOleCommandFlags(CommandState state) {
			uint result = 0;

			// A status that matches no case leaves result at zero. Invisible reports supported but
			// not enabled, while Prohibited sets only INVISIBLE.
			switch (state.status) {
				case CommandStatus.Disabled:
					result = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_DEFHIDEONCTXTMENU);
					break;
                case CommandStatus.Invisible:
					result = (uint)OLECMDF.OLECMDF_SUPPORTED;
					break;
                case CommandStatus.Prohibited:
                    result = (uint)OLECMDF.OLECMDF_INVISIBLE;
                    break;
				case CommandStatus.Enabled:
					result = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
					break;
			}

			// The latched bit is added on top of any status, so Enabled plus latched gives
			// SUPPORTED | ENABLED | LATCHED.
			if (state.isLatched) {
				result |= (uint)OLECMDF.OLECMDF_LATCHED;
			}

			return result;

		}


        public static string GetSolutionFileName(IVsSolution solution) {
            string solutionDirectory;
            string solutionFile;
            string solutionUserOptions;

#pragma warning disable 168
            int result = solution.GetSolutionInfo(out solutionDirectory, out solutionFile, out solutionUserOptions);

            // A failing HRESULT throws here, so a path is returned only on success. The directory
            // and user-options outputs are discarded.
            Microsoft.VisualStudio.VSIP.NativeMethods.ThrowOnFailure(result);
#pragma warning restore 168

            return solutionFile;
        }

        /// <summary>
        /// Returns true for http or https names in any letter case, or for any name containing
        /// "::". "C:\a.cs" has a single colon, so it returns false. A null name throws.
        /// </summary>
        public static bool IsNonFileMoniker(string mkDocument) {
            if (mkDocument.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) ||
                mkDocument.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase)) {
                return true;
            }

            if (mkDocument.IndexOf("::", StringComparison.InvariantCultureIgnoreCase) != -1) {
                return true;
            }

            return false;
        }
    }
}
