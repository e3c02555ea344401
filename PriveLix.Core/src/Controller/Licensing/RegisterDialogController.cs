/*
 * Runs the registration dialog for a Protector: the dialog is filled from the current license
 * state, every key edit is checked through CheckKey to set the valid flag and the OK button, and
 * closing with anything but Cancel registers the entered key.
 */
using System;
using System.Windows.Forms;

namespace Controller.Licensing
{
    public class RegisterDialogController: IDisposable
    {
        Controller.Licensing.UserInterface.RegisterDialog dialog;
        Protector protector;
        
        public RegisterDialogController(Protector protector)
        {
            this.protector = protector;
            dialog = new Controller.Licensing.UserInterface.RegisterDialog();
            dialog.KeyChanged += new EventHandler(OnKeyChanged);
            dialog.OKEnabled = false;
            dialog.Initialize(protector.Key,
                protector.LicenseType == LicenseInformation.LicType.Real ? 
                Controller.Licensing.UserInterface.LicType.Real :
                Controller.Licensing.UserInterface.LicType.Evalution,
                protector.IsRegistered, 
                protector.EvalutionStart,
                protector.EvalutionPeriod,
                protector.Owner,
                protector.Organization);
            // Runs the check once before the dialog is shown, so the OK state and key field match
            // the stored key.
            OnKeyChanged(new object(), new EventArgs());
        }

        public void Exec()
        {
            if (dialog.ShowDialog() != DialogResult.Cancel) protector.Register(dialog.Key);
        }

        // check entered key are run after each changing of text in dialog 
        private void OnKeyChanged(object sender, EventArgs e)
        {
            bool isKeyValid = protector.CheckKey(dialog.Key);
            dialog.IsKeyValid = isKeyValid;
            dialog.OKEnabled = isKeyValid;
            
            // Before the dialog is visible, the key box is shown and emptied when the stored key
            // fails the check or the license is evaluation, and hidden for a valid real license.
            if (!dialog.Visible)
            {
                bool keyVisible = !isKeyValid || (LicenseInformation.LicType.Evalution == protector.LicenseType);
                dialog.KeyVisible = keyVisible;
                if (keyVisible) dialog.Key = "";
            }
        }

        public void Dispose()
        {
            // A new delegate for the same target and method removes the one added in the
            // constructor.
            dialog.KeyChanged -= new EventHandler(OnKeyChanged); 
        }
    }
}
