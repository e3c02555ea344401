using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	/// <summary>
	/// Command that restart observer subsystem.
	/// </summary>
	/// <seealso cref="SubsystemsCoordinator"/>
	public class RefreshStatusCommand : VisualStudioCommand
	{
		/// <summary>
		/// Construct a new <c>RefreshStatusCommand</c> instance.
		/// </summary>
		public RefreshStatusCommand( CommandContext ctx )
			: base( ctx )
		{
		}

		/// <inheritdoc />
		public override void Exec()
		{
			Context.Coordinator.RestartSubsystems();
		}
	}
}
