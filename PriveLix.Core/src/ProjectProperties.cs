/*
 * Turns a dictionary of project-level Subversion properties into typed settings: three integers
 * and two web viewer URL templates. ResolveWebViewerURL picks a template and canonicalises the
 * repository root and item URLs. It then takes the item path relative to the root and expands a
 * leading "^/" or "/" in the template. Next it replaces %REVISION%, %PATH% and, for the line
 * template, %LINE%. Finally it accepts only a well-formed absolute http or https URL. Fields are
 * set in the constructor and never change afterwards.
 */
using System;
using System.Collections.Generic;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public class ProjectProperties
    {
        private const string PROJECTPROPNAME_LOGMINSIZE = "tsvn:logminsize";
        private const string PROJECTPROPNAME_LOGWIDTHMARKER = "tsvn:logwidthmarker";
        private const string PROJECTPROPNAME_PROJECTLANGUAGE = "tsvn:projectlanguage";
        private const string PROJECTPROPNAME_WEBVIEWER_PATHREV = "webviewer:pathrevision";
        private const string PROJECTPROPNAME_WEBVIEWER_PATHREVLINE = "webviewer:pathrevline";

        /// <summary>
        /// These stay 0 when the property is absent or is not an integer, so 0 means "not set".
        /// </summary>
        public readonly int LogMinSize;
        public readonly int LogWidthMarker;
        public readonly int ProjectLanguage;
        private readonly string webViewerPathRevision;
        private readonly string webViewerPathRevisionLine;

        public ProjectProperties(IDictionary<string, string> propertyList)
        {
            string value;
            int intValue;

            // An unparsable value is skipped silently and does not throw.
            if (propertyList.TryGetValue(PROJECTPROPNAME_LOGMINSIZE, out value))
            {
                if (int.TryParse(value, out intValue))
                {
                    LogMinSize = intValue;
                }
            }

            if (propertyList.TryGetValue(PROJECTPROPNAME_LOGWIDTHMARKER, out value))
            {
                if (int.TryParse(value, out intValue))
                {
                    LogWidthMarker = intValue;
                }
            }

            if (propertyList.TryGetValue(PROJECTPROPNAME_PROJECTLANGUAGE, out value))
            {
                if (int.TryParse(value, out intValue))
                {
                    ProjectLanguage = intValue;
                }
            }

            if (propertyList.TryGetValue(PROJECTPROPNAME_WEBVIEWER_PATHREV, out value))
            {
                this.webViewerPathRevision = value;
                // Carriage returns are removed so that a value stored with CRLF endings does not
                // carry "\r" into the URL.
                this.webViewerPathRevision = this.webViewerPathRevision.Replace("\r", "");
            }

            if (propertyList.TryGetValue(PROJECTPROPNAME_WEBVIEWER_PATHREVLINE, out value))
            {
                this.webViewerPathRevisionLine = value;
                this.webViewerPathRevisionLine = this.webViewerPathRevisionLine.Replace("\r", "");
            }
        }

        /// <summary>
        /// Returns null when ProjectLanguage is 0 or negative, or when the LCID maps to no locale
        /// name.
        /// </summary>
        public string GetProjectLanguageLocaleName()
        {
            string localeName;

            if (ProjectLanguage > 0
                && LocaleUtils.TryGetLocaleNameFromLCID(ProjectLanguage, out localeName))
            {
                return localeName;
            }

            return null;
        }

        /// <summary>
        /// The line template is used only when both templates are set and a line number is given.
        /// Otherwise the path-revision template is used. If the path-revision template is missing,
        /// the method throws WebViewerPropertyNotConfiguredException, even when a line template
        /// exists.
        /// </summary>
        public string ResolveWebViewerURL(string repositoryRootURL, string pathURL, int revision, int? lineNumber)
        {
            if (this.webViewerPathRevision != null
                && this.webViewerPathRevisionLine != null)
            {
                if (lineNumber.HasValue)
                {
                    return ResolveWebViewerPathRevisionLineURL(
                        this.webViewerPathRevisionLine, repositoryRootURL, pathURL,
                        revision, lineNumber.Value);
                }

                return ResolveWebViewerPathRevisionURL(
                    this.webViewerPathRevision, repositoryRootURL, pathURL, revision);
            }
            else if (this.webViewerPathRevision != null
                    && this.webViewerPathRevisionLine == null)
            {
                return ResolveWebViewerPathRevisionURL(
                    this.webViewerPathRevision, repositoryRootURL, pathURL, revision);
            }

            throw new WebViewerPropertyNotConfiguredException();
        }

        private static string ResolveWebViewerPathRevisionURL(
            string webViewerPathRevision, string repositoryRootURL, string pathURL, int revision)
        {
            repositoryRootURL = URL.MakeCanonicalUrl(repositoryRootURL).TrimEnd('/');
            pathURL = URL.MakeCanonicalUrl(pathURL).TrimEnd('/');
            var pathRelativeRepositoryRoot = GetWebViewerPathRelativeRepositoryRoot(pathURL, repositoryRootURL);

            var webViewerBaseUrl = ResolveWebViewerBaseURL(webViewerPathRevision, repositoryRootURL);

            webViewerBaseUrl = webViewerBaseUrl.Replace("%REVISION%", revision.ToString());
            // The relative path is escaped so that characters such as spaces are valid in the
            // final URL.
            webViewerBaseUrl = webViewerBaseUrl.Replace("%PATH%", Uri.EscapeUriString(pathRelativeRepositoryRoot));

            return CanonicalizeWebViewerURL(webViewerBaseUrl, PROJECTPROPNAME_WEBVIEWER_PATHREV);
        }

        private static string ResolveWebViewerPathRevisionLineURL(
            string webViewerPathRevisionLine, string repositoryRootURL, string pathURL, int revision, int lineNumber)
        {
            repositoryRootURL = URL.MakeCanonicalUrl(repositoryRootURL).TrimEnd('/');
            pathURL = URL.MakeCanonicalUrl(pathURL).TrimEnd('/');
            var pathRelativeRepositoryRoot = GetWebViewerPathRelativeRepositoryRoot(pathURL, repositoryRootURL);

            var webViewerBaseUrl = ResolveWebViewerBaseURL(webViewerPathRevisionLine, repositoryRootURL);

            webViewerBaseUrl = webViewerBaseUrl.Replace("%REVISION%", revision.ToString());
            webViewerBaseUrl = webViewerBaseUrl.Replace("%PATH%", Uri.EscapeUriString(pathRelativeRepositoryRoot));
            // The incoming line number is zero-based and the URL uses one-based numbers, so 41
            // becomes "42".
            webViewerBaseUrl = webViewerBaseUrl.Replace("%LINE%", ((lineNumber + 1).ToString()));

            return CanonicalizeWebViewerURL(webViewerBaseUrl, PROJECTPROPNAME_WEBVIEWER_PATHREVLINE);
        }

        private static string ResolveWebViewerBaseURL(string webViewerProperty, string repositoryRootURL)
        {
            string webViewer;
            if (webViewerProperty.StartsWith("^/"))
            {
                webViewer = Uri.EscapeUriString(repositoryRootURL) + webViewerProperty.Substring(1);
            }
            else if (webViewerProperty.StartsWith("/"))
            {
                var hostname = GetWebViewerServerHostname(repositoryRootURL);
                webViewer = Uri.EscapeUriString(hostname) + webViewerProperty;
            }
            else
            {
                webViewer = webViewerProperty;
            }

            return webViewer;
        }

        /// <summary>
        /// Throws WebViewerPropertyInvalidException, naming the source property, when the text is
        /// not an absolute well-formed URL or its scheme is not http or https. Otherwise it returns
        /// the URI's normalised AbsoluteUri.
        /// </summary>
        private static string CanonicalizeWebViewerURL(string url, string webViewerPropertyName)
        {
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                var message = string.Format("The '{0}' property value does not specify a valid URL.", webViewerPropertyName);
                throw new WebViewerPropertyInvalidException(message);
            }

            var uri = new Uri(url, UriKind.Absolute);

            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                var message = string.Format("The '{0}' property value specifies an unsupported URL scheme '{1}'.", webViewerPropertyName, uri.Scheme);
                throw new WebViewerPropertyInvalidException(message);
            }

            return uri.AbsoluteUri;
        }

        private static string GetWebViewerServerHostname(string url)
        {
            var hostnameStart = url.IndexOf("//");
            if (hostnameStart < 0)
            {
                return url;
            }

            var hostnameEnd = url.IndexOf('/', hostnameStart + 3);
            if (hostnameEnd < 0)
            {
                return url;
            }

            return url.Substring(0, hostnameEnd);
        }

        private static string GetWebViewerPathRelativeRepositoryRoot(
            string url, string repositoryRootURL)
        {
            // Throws a plain Exception when the item URL does not start with the root.
            if (url.StartsWith(repositoryRootURL))
            {
                return url.Remove(0, repositoryRootURL.Length);
            }

            throw new Exception(
                string.Format("Cannot determine the repository-relative path for '{0}'.", url));
        }
    }
}
