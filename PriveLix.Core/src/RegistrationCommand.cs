using PriveLix.VS.Interface;
using System.Windows.Forms;
using PriveLix.Core.Licensing;

namespace PriveLix.Core
{
	/// <summary>
	/// Command for registration of a product.
	/// </summary>
	public class RegistrationCommand : VisualStudioCommand
	{
		/// <summary>
		/// Constructs new registration command object.
		/// </summary>
		/// <param name="ctx"></param>
		public RegistrationCommand( CommandContext ctx )
			: base( ctx )
		{
		}

		/// <inheritdoc />
		public override void Exec()
		{
			using( LicenseInformationDialog dialog = new LicenseInformationDialog( Context.Protector ) )
			{
				dialog.ShowDialog( Context.VisualStudio.GetMainWindow() );
			}
		}

		/// <inheritdoc />
		public override CommandStatus GetStatus()
		{
			return CommandStatus.Enabled;
		}

		/// <inheritdoc />
		public override bool IsLicensed()
		{
			return false;
		}
	}
}
