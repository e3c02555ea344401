/*
 * Wraps a license notification info bar. Clicking its action opens a modal license information
 * dialog, and closing the bar stores this notification kind and license as the notification state
 * in the options. Dispose unsubscribes both handlers and disposes the bar; because the field is
 * cleared, repeated calls do nothing.
 */
using System;
using PriveLix.Core.Licensing;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	internal sealed class LicenseNotificationInfoBarAdapter : IDisposable
	{
		private IInfoBar infoBar;
		private readonly LicenseNotificationKind kind;
		private readonly License license;
		private readonly IProtector protector;
		private readonly IUIFactory uiFactory;
		private readonly IOptionsAccessor optionsAccessor;
		private readonly TimeProvider timeProvider;

		public LicenseNotificationInfoBarAdapter(IInfoBar infoBar, LicenseNotificationKind kind, License license, IProtector protector, IUIFactory uiFactory, IOptionsAccessor optionsAccessor, TimeProvider timeProvider)
		{
			this.infoBar = infoBar;
			this.kind = kind;
			this.license = license;
			this.protector = protector;
			this.uiFactory = uiFactory;
			infoBar.ActionItemClicked += OnUpdateLicenseClicked;
			infoBar.Closed += this.OnInfoBarClosed;
			this.optionsAccessor = optionsAccessor;
			this.timeProvider = timeProvider;
		}

		public void Dispose()
		{
			if (this.infoBar != null)
			{
				this.infoBar.ActionItemClicked -= OnUpdateLicenseClicked;
				this.infoBar.Closed -= OnInfoBarClosed;
				this.infoBar.Dispose();
				this.infoBar = null;
			}
		}
		
		private void OnUpdateLicenseClicked(object sender, InfoBarActionItemClickedEventArgs e)
		{
			// The view model is disposed as soon as the modal dialog returns.
			using (LicenseInformationViewModel model = new LicenseInformationViewModel(this.protector, this.uiFactory, this.timeProvider))
			{
				IDialogView view = this.uiFactory.CreateLicenseInformationView(model);
				view.ShowModal();
			}
		}
		
		private void OnInfoBarClosed(object sender, EventArgs e)
		{
			// Reached only through the bar's Closed event, not through Dispose, which removes this
			// handler first.
			this.optionsAccessor.SetLicenseNotificationState(this.kind, this.license);
		}
	}
}
