/*
 * Holds the Visual Studio access, the TortoiseSVN client and the logger. The constructor sets
 * them, and the public fields stay writable afterwards.
 */
using System.Windows.Forms;
using PriveLix.TSVN;
using Controller;

namespace VisualStudioIntegration
{
	/// <summary>
	/// Обертка для передачи параметров в команду.
	/// </summary>
	public class CommandContext
	{
		public IVisualStudio VisualStudio;
		public ITortoiseSvnClient TortoiseSvn;
		public ILogger Logger;

		public CommandContext(IVisualStudio visualStudio, ITortoiseSvnClient tortoiseSVNClient, ILogger logger)
		{
			VisualStudio = visualStudio;
			TortoiseSvn = tortoiseSVNClient;
			Logger = logger;
		}
	}
}
