/*
 * Starts the repository configurator, checking any given URL first. The scheme is parsed with
 * System.Uri, and only http or https, compared without case, reaches the configurator. Any other
 * scheme produces an error message box naming it. The parameterless overload skips the check.
 */
using System;

namespace PriveLix.Core
{
    public class RepoCfgController
    {
        public RepoCfgController(IRepositoryConfigurator configurator, IMessageBoxExecutor messageBox)
        {
            this.configurator = configurator;
            this.messageBox = messageBox;
        }

        public void StartConfigurator()
        {
            configurator.Run();
        }

        public void StartConfigurator(string url)
        {
            string protocol = GetUrlProtocol(url);

            if (IsValidProtocol(protocol))
                configurator.Run(url);
            else
                messageBox.ShowError(IncorrectUrlProtocolText(protocol));
        }

        private static string GetUrlProtocol(string url)
        {
            // new Uri throws for null, relative or malformed strings, so such input fails before
            // the configurator or message box is reached.
            Uri uri = new Uri(url);
            return uri.Scheme;
        }

        private static bool IsValidProtocol(string protocol)
        {
            return string.Compare("http", protocol, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                   string.Compare("https", protocol, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        private static string IncorrectUrlProtocolText(string protocol)
        {
            return string.Format("Repository Configurator is unable to manage repositories available through the '{0}://' protocol.\r\n\r\n" +
                                 "Please note that PriveLix Repository Configurator is intended to manage repositories hosted on PriveLix Server only.",
                                 protocol);
        }

        private readonly IRepositoryConfigurator configurator;
        private readonly IMessageBoxExecutor messageBox;

    }
}
