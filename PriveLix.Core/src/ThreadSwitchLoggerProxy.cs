/*
 * Logger that passes each call through a thread switcher. Each message is wrapped in a typed
 * delegate bound to the inner logger's method and handed, with the message, to the switcher's
 * Invoke. The inner logger is therefore called wherever the switcher runs it.
 */
using System;
using PriveLix.Utils;

namespace PriveLix.Core {
  public class ThreadSwitchLoggerProxy : ILogger {
    private readonly ILogger logger;
    private readonly IThreadSwitcher threadSwitcher;

    private delegate void LogOutputDelegate(String message);

    private delegate void ShowMessageDelegate(String message);

    public ThreadSwitchLoggerProxy(ILogger logger, IThreadSwitcher threadSwitcher) {
      this.logger = logger;
      this.threadSwitcher = threadSwitcher;
    }

    public void ShowMessage(String message) {
      threadSwitcher.Invoke(new ShowMessageDelegate(logger.ShowMessage), message);
    }

    public void LogOutput(String message) {
      threadSwitcher.Invoke(new LogOutputDelegate(logger.LogOutput), message);
    }
  }
}
