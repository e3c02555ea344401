using System.Windows.Forms;
using TortoiseIntegration;
using Controller;

namespace VisualStudioIntegration
{
	/// <summary>
	/// Обертка для передачи параметров в команду.
	/// </summary>
	public class CommandContext
	{
		public IVisualStudio VisualStudio;
		public ITortoiseSVNClient TortoiseSvn;
		public ILogger Logger;

		public CommandContext(IVisualStudio visualStudio, ITortoiseSVNClient tortoiseSVNClient, ILogger logger)
		{
			VisualStudio = visualStudio;
			TortoiseSvn = tortoiseSVNClient;
			Logger = logger;
		}
	}
}
