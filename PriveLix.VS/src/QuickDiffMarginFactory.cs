/*
 * Creates the quick-diff margin for document and peek text views, placing it in the left selection
 * container ahead of outlining for any text content type. Views whose roles include "DIFF" are
 * excluded. For every other view it fetches the text manager from the quick-diff service and
 * passes it, with a new ColorProvider, to the margin. Any exception is logged and null is
 * returned, so that view simply gets no margin.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Utilities;
using PriveLix.Utils;

namespace PriveLix.VS
{
    [Export(typeof(IWpfTextViewMarginProvider))]
    [Name(QuickDiffMargin.MarginName)]
    [Order(Before = PredefinedMarginNames.Outlining)]
    [MarginContainer(PredefinedMarginNames.LeftSelection)]
    [ContentType("text")]
    [TextViewRole(PredefinedTextViewRoles.Document)]
    [TextViewRole(PredefinedTextViewRoles.EmbeddedPeekTextView)]
    internal sealed class QuickDiffMarginFactory : IWpfTextViewMarginProvider
    {
        private readonly IServiceProvider serviceProvider;

        [ImportingConstructor]
        public QuickDiffMarginFactory([Import(typeof(SVsServiceProvider))] IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public IWpfTextViewMargin CreateMargin(IWpfTextViewHost textViewHost, IWpfTextViewMargin containerMargin)
        {
            try
            {
                IWpfTextView textView = textViewHost.TextView;

                if(textView.Roles.Contains("DIFF"))
                    return null;

                IQuickDiffService service = this.serviceProvider.GetService<SQuickDiffService, IQuickDiffService>();

                WpfTextManager textManager = service.GetTextManager();

                // Each margin gets its own ColorProvider instance.
                ColorProvider colorProvider = new ColorProvider();

                return new QuickDiffMargin(textView, colorProvider, textManager);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
                return null;
            }
        }
    }
}
