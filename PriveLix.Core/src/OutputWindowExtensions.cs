/*
 * Adds writers to IOutputWindow that apply string.Format and append a CRLF line break, plus an
 * Activate overload with differently named parameters.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public static class OutputWindowExtensions
	{
		public static void WriteLine(this IOutputWindow outputWindow)
		{
			outputWindow.Write("\r\n");
		}

		public static void WriteLine(this IOutputWindow outputWindow, string text)
		{
			outputWindow.Write(text + "\r\n");
		}

		public static void WriteLine(this IOutputWindow outputWindow, string format, params object[] args)
		{
			// Composite formatting applies, so literal braces in format must be doubled, as in
			// "{{0}}".
			string text = string.Format(format, args);
			outputWindow.Write(text + "\r\n");
		}

		// The newer callers' names for IOutputWindow.Activate(activatePane, activateWindow).
		public static void Activate(this IOutputWindow outputWindow, bool forceCreateOutputWindow, ActivateWindow activate)
		{
			outputWindow.Activate(forceCreateOutputWindow, activate);
		}

		public static void Write(this IOutputWindow outputWindow, string format, params object[] args)
		{
			outputWindow.Write(string.Format(format, args));
		}
	}
}
