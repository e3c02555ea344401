using Microsoft.VisualStudio.Threading;
using System;
using System.Threading;
using System.Threading.Tasks;
using PriveLix.Subversion;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public static class PromptCredentials
    {
        /// <summary>
        /// Prompt the user for credentials.
        /// Throws an exception instead of returning null if
        /// the user canceles the operation.
        /// </summary>
        /// <returns>A new <code>SimpleCredentials</code> instance.</returns>
        /// <exception cref="OperationCanceledException"> if user canceles the operation</exception>
        public static SimpleCredentials AskSimpleCredentials(IUIFactory uiFactory, string realm, SimpleCredentials initialCreds)
        {
            var model = new PromptCredentialsViewModel(realm, initialCreds);
            var view = uiFactory.CreatePromptCredentialsView(model);
            view.ShowModal();

            if (model.CredentialsProvided)
            {
                return new SimpleCredentials(model.UserName, model.Password, model.MaySave);
            }
            else
            {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// The question the WinForms controllers ask before they trust, for this session only, a server
        /// certificate that svn could not verify.
        /// </summary>
        public static string SSLServerTrustQuestion(string realm)
        {
            return String.Format("The server certificate for '{0}' could not be verified. Do you want to trust it for this session?", realm);
        }

        /// <summary>
        /// Prompt the user for trust of the specified server root.
        /// Throws an exception instead of returning null if
        /// the user canceles the operation.
        /// </summary>
        /// <returns>A new <code>SSLServerTrustCredentials</code> instance. </returns>
        /// <exception cref="OperationCanceledException"> if user canceles the operation</exception>
        public static SSLServerTrustCredentials AskSSLServerTrust(IUIFactory uiFactory, string realm, SSLServerCertInfo certInfo, SSLServerTrustCredentials initialCreds)
        {
            var model = new SSLServerTrustViewModel(realm, certInfo, initialCreds);
            var view = uiFactory.CreateSSLServerTrustView(model);
            view.ShowModal();

            if (model.Accepted)
            {
                return new SSLServerTrustCredentials(initialCreds.Failures, model.MaySave);
            }
            else
            {
                throw new OperationCanceledException();
            }
        }

        public static SvnAuthCallbacks CreateInteractiveSvnAuthCallbacks(IThreadHelper threadHelper, Func<CancellationToken, Task<IUIFactory>> getUIFactory)
        {
            return new SvnAuthCallbacks(
                SimpleAuth: (realm, initialCreds, cancellationToken) => {
                    return threadHelper.Run(async () =>
                    {
                        var uiFactory = await getUIFactory(cancellationToken);

                        // AskSimpleCredentials must called in main thread.
                        await threadHelper.JTF.SwitchToMainThreadAsync(cancellationToken);
                        return AskSimpleCredentials(uiFactory, realm, initialCreds);
                    });
                },
                AuthSSLServerTrust: (realm, certInfo, initialCreds, cancellationToken) => {
                    return threadHelper.Run(async () =>
                    {
                        var uiFactory = await getUIFactory(cancellationToken);

                        // AskSSLServerTrust must called in main thread.
                        await threadHelper.JTF.SwitchToMainThreadAsync(cancellationToken);
                        return AskSSLServerTrust(uiFactory, realm, certInfo, initialCreds);
                    });
                });
        }

        public static SvnAuthCallbacks CreateInteractiveSvnAuthCallbacks(IThreadHelper threadHelper, IUIFactory uiFactory)
        {
            return CreateInteractiveSvnAuthCallbacks(threadHelper, ct => Task.FromResult(uiFactory));            
        }
    }
}
