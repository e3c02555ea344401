/*
 * Declares the general settings values: status icon style, project ignore entries and SSH client.
 */
namespace PriveLix.UI
{
  public enum StatusIconsStyle
  {
    TrafficLights,
    HighContrast,
  }

  public interface IGeneralOptionsPage : IOptionsPage
  {
    StatusIconsStyle StatusIconsStyle { get; set; }
    string[] ProjectIgnores { get; set; }
    string SSHClient { get; set; }
  }
}
