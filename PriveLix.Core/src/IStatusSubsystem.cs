/*
 * Declares a subsystem that can switch automatic status updates on and off.
 */
namespace PriveLix.Core
{
	public interface IStatusSubsystem : ISubsystem
	{
		void EnableAutomaticStatusUpdate();
		void DisableAutomaticStatusUpdate();
	}
}
