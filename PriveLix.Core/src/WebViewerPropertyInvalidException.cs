using System;

namespace PriveLix.Core
{
    // A webviewer:* project property holds a value that gives no usable URL.
    public class WebViewerPropertyInvalidException : Exception
    {
        public WebViewerPropertyInvalidException(string message)
            : base(message)
        {
        }
    }
}
