/*
 * A credentials dialog: callers get it only through Create and show it modally via IDialogView.
 * The user name is handled through the view model set as DataContext. The password is copied by
 * hand because PasswordBox.Password is not a dependency property. Pressing OK copies the password
 * and sets CredentialsProvided before closing, so the caller can tell OK from any other way of
 * closing. Watermark text is added to both inputs once the window's source exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    /// <summary>
    /// Represents the view of the PropmptCredentials.
    /// </summary>
    public partial class PromptCredentialsView : IDialogView
    {
        private readonly IPromptCredentialsViewModel viewModel;

        /// <summary>
        /// Creates dialog view.
        /// </summary>
        /// <param name="viewModel">View model of type IPromptCredentialsViewModel.</param>
        /// <returns>Represented view.</returns>
        public static IDialogView Create(IPromptCredentialsViewModel viewModel)
        {
            return new PromptCredentialsView(viewModel);
        }

        /// <summary>
        /// Private, so Create is the only way to build this view.
        /// </summary>
        private PromptCredentialsView(IPromptCredentialsViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;

            InitializeComponent();
        }

        #region View interface implementation
        void IDialogView.ShowModal()
        {
            ShowModal();
        }
        #endregion

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The base call runs first; the adorners are added only after it.
            base.OnSourceInitialized(e);

            AdornerLayer layer;

            layer = AdornerLayer.GetAdornerLayer(ctlUserName);
            layer.Add(new TextBoxWatermarkAdorner(ctlUserName, "User name", SystemColors.GrayTextBrushKey, SystemColors.GrayTextBrushKey, SystemColors.GrayTextBrushKey, false));

            layer = AdornerLayer.GetAdornerLayer(ctlPassword);
            layer.Add(new TextBoxWatermarkAdorner(ctlPassword, "Password", SystemColors.GrayTextBrushKey, SystemColors.GrayTextBrushKey, SystemColors.GrayTextBrushKey, false));
        }

        #region Event handlers

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // CredentialsProvided is set only here, so closing the window any other way leaves it
            // unset.
            viewModel.Password = ctlPassword.Password;
            viewModel.CredentialsProvided = true;

            Close();
        }

        /// <summary>
        /// Shared by both inputs; selecting everything on focus lets typing replace the previous
        /// value.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                ((TextBox)sender).SelectAll();
                return;
            }

            if (sender is PasswordBox)
            {
                ((PasswordBox)sender).SelectAll();
            }
        }

        #endregion
    }
}
