/*
 * The license key entry screen opened from the license information dialog: the RegisterDialog
 * form with its key area shown. Every edit of the key is checked through the Protector, OK is
 * enabled only for a key that decodes to a valid license, and OK registers the key; a key that
 * the Protector refuses keeps the dialog open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PriveLix.UI;

namespace PriveLix.Core.Licensing
{
    public class EnterLicenseDialog : RegisterDialog
    {
        private readonly IProtector protector;

        public EnterLicenseDialog(IProtector protector)
        {
            this.protector = protector;
            this.Text = "Enter PriveLix License";
            this.KeyAreaVisible = true;
            SetLicenseInformation(LicenseInformationFormatter.Format(protector.GetCurrentLicense(), DateTime.UtcNow, true));
            this.KeyChanged += OnKeyChanged;
            OnKeyChanged(this, EventArgs.Empty);
        }

        private void OnKeyChanged(object sender, EventArgs e)
        {
            if (Key.Trim().Length == 0)
            {
                OKEnabled = false;
                SetBottomLineText(Color.Black, SystemIconBox.SystemIcons.Information, "Enter your license key.");
                return;
            }

            License license = protector.ParseKey(Key);
            bool valid = LicenseVerificator.IsValid(license, DateTime.UtcNow);
            OKEnabled = valid;
            if (valid)
                SetBottomLineText(Color.Green, SystemIconBox.SystemIcons.Information, "The license key is valid.");
            else if (LicenseVerificator.IsCorrect(license))
                SetBottomLineText(Color.Red, SystemIconBox.SystemIcons.Warning, "The license key is expired or not valid for this version.");
            else
                SetBottomLineText(Color.Red, SystemIconBox.SystemIcons.Error, "The license key is not valid.");
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && !protector.RegisterKey(Key))
            {
                SetBottomLineText(Color.Red, SystemIconBox.SystemIcons.Error, "The license key is not valid.");
                OKEnabled = false;
                DialogResult = DialogResult.None;
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.KeyChanged -= OnKeyChanged;
            base.Dispose(disposing);
        }
    }
}
