/*
 * Manages a notification-area icon that shows a balloon tip and can open a URL. ShowTrayIcon
 * stores the URL and the persistence flag, and the event handlers read them later. A balloon click
 * or an icon double-click opens the stored URL. When the balloon closes, a non-persistent icon
 * hides itself. Dispose detaches the handlers and sets the icon field to null, so no other method
 * may be called after it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ManagedSVN;
using System.IO;
using System.Diagnostics;
using System.IO.IsolatedStorage;

namespace PriveLix.Core
{
	public class TrayIconManager : ITrayIconManager, IDisposable
	{
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private bool persistentIcon = false;
		private string navigateToUrl = null;

		public TrayIconManager()
		{
			this.notifyIcon = new NotifyIcon();
			this.notifyIcon.Icon = this.GetIcon();

			this.notifyIcon.BalloonTipClicked += new EventHandler(this.OnIconBalloonTipClicked);
			this.notifyIcon.MouseDoubleClick += new MouseEventHandler(this.OnIconMouseDoubleClick);
			this.notifyIcon.BalloonTipClosed += new EventHandler(this.OnIconBalloonTipClosed);
		}

		public void ShowTrayIcon(string title, string message, string hintText, string navigateToUrl, ToolTipIcon icon, bool persistentIcon)
		{
			// Each call replaces the URL and persistence flag of the previous call.
			this.persistentIcon     = persistentIcon;
			this.navigateToUrl      = navigateToUrl;

			this.notifyIcon.Text    = hintText;
			this.notifyIcon.Visible = true;
			// The balloon is shown with a timeout of zero.
			this.notifyIcon.ShowBalloonTip(0, title, message, icon);
		}

		public void HideTrayIcon()
		{
			this.notifyIcon.Visible = false;
		}

		private void NavigateToSite()
		{
			if (this.navigateToUrl != null)
			{
				// Process.Start opens the URL through the shell. When no URL was given, clicks do
				// nothing.
				Process.Start(this.navigateToUrl);
			}
		}

		private void OnIconBalloonTipClicked(object sender, EventArgs e)
		{
			this.NavigateToSite();
		}

		private void OnIconMouseDoubleClick(object sender, MouseEventArgs e)
		{
			this.NavigateToSite();
		}

		private void OnIconBalloonTipClosed(object sender, EventArgs e)
		{
			// Persistent icons stay visible after the balloon closes until HideTrayIcon is called.
			if (!this.persistentIcon)
			{
				this.notifyIcon.Visible = false;
			}
		}

		/**
         * Load an icon (.ico file) from a specified, embedded resource. 
         *
         * The resource name must be fully qualified, i.e.,
         * it must include the namespace location.
         **/
		private static System.Drawing.Icon LoadIconFromResource(Type type, string name)
		{
			using (Stream iconStream = type.Assembly.GetManifestResourceStream(name))
			{
				return new Icon(iconStream);
			}
		}

		private Icon GetIcon()
		{
			// GetType() is the runtime type, so the resource is looked up in the assembly that
			// declares the actual class.
			return LoadIconFromResource(this.GetType(), "PriveLix.Core.TrayIcon.TrayIcon.ico");
		}

		public void Dispose()
		{
			// The null check makes a second Dispose call harmless.
			if (this.notifyIcon != null)
			{
				notifyIcon.BalloonTipClicked -= new EventHandler(this.OnIconBalloonTipClicked);
				notifyIcon.MouseDoubleClick -= new MouseEventHandler(this.OnIconMouseDoubleClick);
				notifyIcon.BalloonTipClosed -= new EventHandler(this.OnIconBalloonTipClosed);

				this.notifyIcon.Dispose();
				this.notifyIcon = null;
			}
		}
	}
}
