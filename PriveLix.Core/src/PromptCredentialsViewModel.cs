/*
 * Holds the state of a credentials prompt: the realm text, the user name and save flag (both with
 * change notification), and the typed password. CredentialsProvided starts false and is set from
 * outside.
 */
using System;
using System.Windows.Forms;
using PriveLix.Subversion;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class PromptCredentialsViewModel : ObservableObject, IPromptCredentialsViewModel
    {
        public string Realm { get; }

        private string userName;
        public string UserName
        {
            get { return this.userName; }
            set { this.SetProperty(ref this.userName, value); }
        }

        public string Password { get; set; }

        private bool maySave;
        public bool MaySave
        {
            get { return this.maySave; }
            set { this.SetProperty(ref this.maySave, value); }
        }

        public bool CredentialsProvided { get; set; }

        /// <summary>
        /// A null realm becomes empty, and a missing user name falls back to the current Windows
        /// account name. The password always starts empty, whatever the initial credentials hold.
        /// </summary>
        public PromptCredentialsViewModel(string realm, SimpleCredentials initialCreds)
        {
            this.Realm = realm ?? "";
            this.userName = initialCreds.User ?? Environment.UserName;
            this.maySave = initialCreds.MaySave;
            this.Password = "";
            this.CredentialsProvided = false;
        }
    }
}
