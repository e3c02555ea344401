/*
 * Contract for a Visual Studio command: run, status, latched state, licensing and text.
 */
namespace PriveLix.VS.Interface {
	public interface IVisualStudioCommand {
		void Exec();
		CommandStatus GetStatus();
		bool IsLatched();
		bool IsLicensed();
		string GetText();
	}
}
