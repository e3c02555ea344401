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
			string text = string.Format(format, args);
			outputWindow.Write(text + "\r\n");
		}

		public static void Write(this IOutputWindow outputWindow, string format, params object[] args)
		{
			outputWindow.Write(string.Format(format, args));
		}
	}
}
