namespace Controller
{
	/// <summary>
	/// Интерфейс, описывающий средство вывода сообщений об ошибках, предупреждений, информации.
	/// </summary>
	public interface ILogger
	{
		/// <summary>
		/// Выводит сообщение, в соответствии с форматом.
		/// </summary>
		/// <param name="message">Формат сообщения.</param>
		/// <param name="args">Аргументы сообщения.</param>
		void ShowMessage(string message, params object[] args);

		/// <summary>
		/// Выводит текст в Output окно VS.NET, в соответствии с форматом.
		/// </summary>
		/// <param name="message">Формат.</param>
		/// <param name="args">Аргументы.</param>
		void LogOutput(string message, params object[] args);
	}
	
}
