using System.Collections;
using VisualStudioIntegration;

namespace Controller
{
	/// <summary>
	/// Класс, обслуживающий команды PriveLix.
	/// </summary>
	public class CommandsHandler
	{
		private ILogger logger;
		private Hashtable commands = new Hashtable(100);

		public CommandsHandler(ILogger logger)
		{
			this.logger = logger;
		}

		/// <summary>
		/// Получить состояние команды с идентификатором commandId.
		/// </summary>
		/// <param name="commandId">Идентификатор команды.</param>
		/// <returns>Состояние команды.</returns>
		public CommandStatus QueryStatus(int commandId)
		{
			VisualStudioCommand command = GetCommand(commandId);
			if (command != null)
			{
				return command.GetStatus();
			}
			else
			{
				return CommandStatus.UnSupported;
			}
		}

		/// <summary>
		/// Выполняет команду с идентификатором commandId.
		/// </summary>
		/// <param name="commandId">Идентификатор команды.</param>
		public void Exec(int commandId)
		{
			VisualStudioCommand command = GetCommand(commandId);
			if(command != null)
			{
				command.Exec();
			}
			else
			{
				logger.ShowMessage("Command {0} is not supported by {1}", commandId, Constants.ProductName);
			}
		}

		/// <summary>
		/// Получает команду по ее идентификатору.
		/// </summary>
		/// <param name="commandId">Идентификатор команды.</param>
		/// <returns>Найденная команда или null.</returns>
		public VisualStudioCommand GetCommand(int commandId)
		{
			return commands[commandId] as VisualStudioCommand;
		}

		/// <summary>
		/// Добавляет команду в обработчик команд.
		/// </summary>
		/// <param name="commandId">Идентификатор команды.</param>
		/// <param name="command">Сама команда.</param>
		public void AddCommand(int commandId, VisualStudioCommand command)
		{
			commands.Add(commandId, command);
		}
	}
}
