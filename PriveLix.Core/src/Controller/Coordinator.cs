/*
 * Manages the add-in's lifetime inside Visual Studio. Initialize sets up APR, the license
 * protector and its codecs, the command handler and all commands, then subscribes to Visual Studio
 * events; Deinitialize detaches the events and terminates APR. Command execution and file renames
 * check the protector first: an unregistered user is asked to register before a command runs, and
 * renames go ahead without being recorded in Subversion. Each rename event uses its own Subversion
 * Client. Errors are reported through the logger rather than rethrown.
 */
using System;
using System.Windows.Forms;
using ManagedSVN;
using TortoiseIntegration;
using VisualStudioIntegration;
using Controller.Licensing;

namespace Controller
{
	/// <summary>
	/// Класс, координирующий работу подсистем PriveLix.
	/// </summary>
	public class Coordinator
	{
		private readonly IVisualStudio visualStudio;
		private CommandsHandler commandsHandler;
		private TortoiseSVNClient tortoiseSvnClient;
		private ShowMessageLogger logger;
		private Protector protector;
		/// <summary>
		/// Null while no cache manager exists; StopSvnCacheManager stops it and clears the
		/// reference.
		/// </summary>
		private SvnCacheManager svnCacheManager = null;

		public Coordinator(IVisualStudio visualStudio)
		{
			this.visualStudio = visualStudio;
			// The logger is created here, outside the try block in Initialize, so it already
			// exists to report any failure during setup.
			logger = new ShowMessageLogger(visualStudio);
		}

		/// <summary>
		/// Инициализация PriveLix (загрузка команд и подключение к VS.NET).
		/// </summary>
		public void Initialize()
		{
			// An exception is shown and swallowed, and every field assigned after the failing step
			// stays null. For example, if APR.Initialize throws, commandsHandler is never created
			// and no event handlers are attached.
			try
			{
				//Create Protector
				protector = new Protector();

				APR.Initialize();

				//Create License Codecs
				BasicLicenseCodec rsaOldCodec = new RSALicenseCodec();
				BasicLicenseCodec xorCodec = new XorLicenseCodec();
				// The RSA and XOR codecs are each supplied both as encoders and as decoders to the
				// combined codec, which then becomes the protector's Decoder.
				BasicLicenseCodec codec =
					new MultipleLicenseCodec(new IEncoder[] { rsaOldCodec, xorCodec }, 
					new IDecoder[] { rsaOldCodec, xorCodec });

				protector.Decoder = codec;

				commandsHandler = new CommandsHandler(logger);

				tortoiseSvnClient = new TortoiseSVNClient(new ExecutableExecutorFactory());
				Configurator configurator = new Configurator(tortoiseSvnClient, visualStudio, logger, commandsHandler, protector);
				// Commands are registered before ConnectToVisualStudio attaches the handlers that
				// dispatch to commandsHandler.
				configurator.CreateCommands();
				ConnectToVisualStudio();
				visualStudio.ConnectEvents();

				// If a solution is already open when the add-in starts, its SolutionOpened event
				// has already passed, so the cache manager is started here instead.
				if (visualStudio.IsSolutionOpen())
				{
					StartSvnCacheManager();
				}
			}
			catch (Exception ex)
			{
				logger.ShowMessage("Exception in Coordinator.Initialize: " + ex.Message);
			}
		}

		/// <summary>
		/// Деинициализация, отключение от VS.NET.
		/// </summary>
		public void Deinitialize()
		{
			// Handlers are detached first and APR is terminated last, the reverse of the order
			// Initialize uses.
			visualStudio.DisconnectEvents();
			DisconnectFromVisualStudio();

			APR.Terminate();
		}


		/// <summary>
		/// Подключение к VS.NET.
		/// </summary>
		private void ConnectToVisualStudio()
		{
			visualStudio.CommandExec += new CommandExecEventHandler(OnCommandExec);
			visualStudio.CommandQueryStatus += new CommandQueryStatusEventHandler(OnCommandQueryStatus);
			visualStudio.SelectionChanged += new SelectionChangedEventHandler(OnSelectionChanged);
			visualStudio.SolutionOpened += new EventHandler(OnSolutionOpened);
			visualStudio.SolutionClosing += new EventHandler(OnSolutionClosing);
			visualStudio.FilesRenamed += new FilesRenamedEventHandler(OnFilesRenamed);
			visualStudio.QueryRenameFiles += new QueryRenameFilesEventHandler(OnQueryRenameFiles);
		}
		
		private void DisconnectFromVisualStudio()
		{
			// Removing works with a new delegate instance because delegates for the same method
			// and target compare equal.
			visualStudio.CommandExec -= new CommandExecEventHandler(OnCommandExec);
			visualStudio.CommandQueryStatus -= new CommandQueryStatusEventHandler(OnCommandQueryStatus);
			visualStudio.SelectionChanged -= new SelectionChangedEventHandler(OnSelectionChanged);
			visualStudio.SolutionOpened -= new EventHandler(OnSolutionOpened);
			visualStudio.SolutionClosing -= new EventHandler(OnSolutionClosing);
			visualStudio.FilesRenamed -= new FilesRenamedEventHandler(OnFilesRenamed);
			visualStudio.QueryRenameFiles -= new QueryRenameFilesEventHandler(OnQueryRenameFiles);
		}

		/// <summary>
		/// Обработчик события запуска команды.
		/// </summary>
		private void OnCommandExec(object sender, CommandEventArgs e)
		{
			try
			{
				// When unregistered, the registration dialog is shown first; nothing runs unless
				// it succeeds. Even then, 270 (the registration command, see Configurator) and 271
				// are not executed, so the dialog the user just finished does not reopen.
				if (IsRegistered())
				{
					//Execute command
					commandsHandler.Exec(e.CommandId);
				}
				else
				{
					if(Register())
					{
						if (e.CommandId != 270 &&
							e.CommandId != 271)
						{
							commandsHandler.Exec(e.CommandId);
						}
					}
				}
			}
			catch (Exception ex)
			{
				logger.ShowMessage("Error executing command. {0}", ex.Message);
			}
		}

		/// <summary>
		/// Обработчик события запроса состояния команды.
		/// </summary>
		private CommandStatus OnCommandQueryStatus(object sender, CommandEventArgs e)
		{
			// Status is answered without a registration check.
			return commandsHandler.QueryStatus(e.CommandId);
		}

		/// <summary>
		/// Обработчик события изменения выделения в редакторе, обозревателе решений или свойств.
		/// </summary>
		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// Обработчик события открытия решения.
		/// </summary>
		private void OnSolutionOpened(object sender, EventArgs e)
		{
			StartSvnCacheManager();
		}

		/// <summary>
		/// Обработчик события закрытия решения.
		/// </summary>
		private void OnSolutionClosing(object sender, EventArgs e)
		{
			StopSvnCacheManager();
		}

		/// <summary>
		/// Обработчик события переименования элемента решения.
		/// </summary>
		private void OnQueryRenameFiles(object sender, QueryRenameFilesEventArgs e)
		{
			// When unregistered, every rename is allowed without any Subversion check, and
			// OnFilesRenamed later tells the user that the rename was not recorded.
			if (!IsRegistered())
			{
				e.SetAllResult(true);
				return;
			}

			// One Client serves all files of the event and is disposed when the loop ends.
			using (Client client = new Client())
			{
				foreach (QueryRenameFilesEventArgs.File file in e.files)
				{
					try
					{
						string oldName = Path.InternalStyle(file.oldName);
						string newName = Path.InternalStyle(file.newName);
						string message = "";

						// Directories and files must be handled separately
						if (file.isDir)
						{
							file.result = client.CanRenameDir(oldName, newName, ref message);
						}
						else
						{
							file.result = client.CanRenameFile(oldName, newName, ref message);
						}
						// The first refused file rejects the whole request through
						// SetAllResult(false), and the loop stops, so only the first reason is
						// written to the Output window.
						if (!file.result)
						{
							logger.LogOutput("{0}\n", message);
							e.SetAllResult(false);
							break; //Don't go more.
						}
					}
					catch (Exception ex)
					{
						// An exception is treated like a refusal, but it is reported in a message
						// box instead of the Output window.
						logger.ShowMessage("Unexpected exception while preparing to rename file '{0}'\n{1}", file.oldName, ex.Message);
						e.SetAllResult(false);
						break; //Don't go more.
					}
				}
			}
		}

		private void OnFilesRenamed(object sender, FilesRenamedEventArgs e)
		{
			if (!IsRegistered())
			{
				logger.LogOutput(@"File rename operation was not performed on Subversion working copy and will not be reflected in Subversion repository because your copy of PriveLix is unregistered. Please purchase PriveLix license at http://www.product.example/buy.html." + "\n");
				return;
			}
		

			// Counts files whose mark failed. Unlike the query handler, a failure does not stop
			// the loop; for example, 3 failures out of 5 files give three Output lines and one
			// message box reporting 3.
			int count = 0;

			using (Client client = new Client())
			{
				foreach (FilesRenamedEventArgs.File file in e.files)
				{
					try
					{
						string oldName = Path.InternalStyle(file.oldName);
						string newName = Path.InternalStyle(file.newName);

						if (file.isDir)
						{
							client.MarkRenameDir(oldName, newName);
						}
						else
						{
							client.MarkRenameFile(oldName, newName);
						}
					}
					catch (Exception ex)
					{
						count++;
						logger.LogOutput("Unexpected exception when renaming file '{0}'\n{1}\n", file.oldName, ex.Message);
					}
				}

				if (count > 0)
				{
					logger.ShowMessage("{0} files were not moved/renamed due to errors. Please see Output window for details.", count.ToString());
				}
			}
		}

		private void StartSvnCacheManager()
		{
		}

		private void StopSvnCacheManager()
		{
			// Does nothing when no manager exists. StopBoosting waits for the reading thread to
			// exit, and the reference is then dropped so a later start creates a new manager.
			if (svnCacheManager != null)
			{
				svnCacheManager.StopBoosting();
				svnCacheManager = null;
			}
		}

		private bool IsRegistered()
		{
			return protector.IsRegistered;
		}

		private bool Register()
		{
			// A context without client or logger is enough for the registration command. Success
			// is read back from the protector, not from the command.
			new RegistrationCommand(new CommandContext(visualStudio, null, null), protector).Exec();
			return protector.IsRegistered;
		}
	}
}
