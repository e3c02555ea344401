/*
 * Supplies the get-solution wording to the base notify message builder: a start header that
 * carries the URL, plus checkout texts that replace the update-start and external messages, with
 * externals shown relative to the base path.
 */
using PriveLix.Utils;

namespace PriveLix.Core
{
    public class GetSolutionNotifyMessageBuilder : NotifyMessageBuilder
    {
        public string GetSolutionStart(string url)
        {
            return GetCommandStartHeader(string.Format("Get solution started: URL: {0}", url));
        }

        protected override string GetUpdateStartedMessage(string path)
        {
            return string.Format("Checking out '{0}'...", path);
        }

        protected override string GetUpdateExternalMessage(string basePath, string path)
        {
            return string.Format("Checking out external : {0}", GetRelativePath(basePath, path));
        }
    }
}
