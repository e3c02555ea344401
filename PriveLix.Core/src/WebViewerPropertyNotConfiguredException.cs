using System;

namespace PriveLix.Core
{
    // The project has neither the webviewer:pathrevision nor the webviewer:pathrevline property.
    public class WebViewerPropertyNotConfiguredException : Exception
    {
        public WebViewerPropertyNotConfiguredException()
            : base("The web interface project properties are not configured.")
        {
        }
    }
}
