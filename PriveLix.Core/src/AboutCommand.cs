using System;
using PriveLix.VS.Interface;
using PriveLix.UI;
using PriveLix.Core.Licensing;

namespace PriveLix.Core
{
	/// <summary>
	/// Command that shows an 'About' dialog.
	/// </summary>
	public class AboutCommand : VisualStudioCommand
	{
		/// <summary>
		/// Construct a new <c>AboutCommand</c>.
		/// </summary>
		public AboutCommand( CommandContext ctx )
			: base( ctx )
		{
		}

		/// <inheritdoc />
		public override void Exec()
		{
			string licenseInformation = LicenseInformationFormatter.Format( Context.Protector.GetCurrentLicense(), DateTime.UtcNow ); 
			AboutDialog d = new AboutDialog();
			d.SetLicenseInformation( licenseInformation );
			d.ShowDialog( Context.VisualStudio.GetMainWindow() );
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
