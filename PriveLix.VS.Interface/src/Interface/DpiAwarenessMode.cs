/*
 * The values are fixed at 0 to 3, so casts to and from int stay stable if members are reordered.
 * Casting any other int gives an unnamed value.
 */
namespace PriveLix.VS.Interface {
  /// <summary>
  /// Represents a possible value for the DPI awareness mode of the current thread.
  /// See https://docs.microsoft.com/en-us/windows/win32/hidpi/dpi-awareness-context.
  /// and https://docs.microsoft.com/en-us/windows/win32/hidpi/setting-the-default-dpi-awareness-for-a-process.
  /// </summary>
  public enum DpiAwarenessMode {
    Unaware = 0,
    SystemAware = 1,
    PerMonitorAware = 2,
    PerMonitorAwareV2 = 3,

    // Other names the host uses for the same modes.
    System = SystemAware,
    PerMonitor = PerMonitorAware,
    PerMonitorV2 = PerMonitorAwareV2,
  };
}
