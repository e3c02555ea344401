/*
 * Builds the extension's info bars as InfoBarModel descriptions and shows them in one Visual
 * Studio info bar host. Each public method picks text spans, action items, an icon and whether a
 * close button appears. The private AddInfoBar then creates a fresh UI element through the factory
 * and passes it to InfoBar.Show, so every call adds a separate bar. Callers use the returned
 * IInfoBar to learn of clicks and closing and to remove the bar.
 */
using Microsoft.VisualStudio.Imaging;
using Microsoft.VisualStudio.Imaging.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.VS.Interface;


namespace PriveLix.VS
{
    internal class InfoBarHost : IInfoBarHost
    {
        private readonly IVsInfoBarHost vsInfoBarHost;
        private readonly IVsInfoBarUIFactory vsInfoBarUIFactory;

        public InfoBarHost(IVsInfoBarHost vsInfoBarHost, IVsInfoBarUIFactory vsInfoBarUIFactory)
        {
            this.vsInfoBarHost = vsInfoBarHost;
            this.vsInfoBarUIFactory = vsInfoBarUIFactory;
        }

        /// <summary>
        /// Exceptions from the factory or from InfoBar.Show reach the caller; in that case Show has
        /// already released its subscription.
        /// </summary>
        private IInfoBar AddInfoBar(InfoBarModel infoBarModel)
        {
            var infoBarUIElement = this.vsInfoBarUIFactory.CreateInfoBar(infoBarModel);
            return InfoBar.Show(infoBarUIElement, this.vsInfoBarHost);
        }

        public IInfoBar AddLicenseNotificationInfoBar(VsIcon icon, string text, string actionLink)
        {
            var spans = new IVsInfoBarTextSpan[] {
                new InfoBarTextSpan(text),
                new InfoBarTextSpan("\u2000"),
                new InfoBarHyperlink(actionLink)
            };
            // The icon comes from the VsIcon value through GetImageMoniker, and this bar gets a
            // close button.
            var infoBarModel = new InfoBarModel(spans, icon.GetImageMoniker(), isCloseButtonVisible: true);
            return AddInfoBar(infoBarModel);
        }

        private static InfoBarModel CreateConflictInfoBarModel(ConflictInfoBarKind kind, string fileName)
        {
            // The kinds differ only in the message word and the link label. For example,
            // TreeConflict with "a.cs" shows "File a.cs has unresolved tree conflicts." with the
            // name in bold and an "Edit Tree Conflicts" link.
            switch (kind)
            {
                // Conflict bars have no close button, and their links are created without an
                // action context.
                case ConflictInfoBarKind.TextConflict:
                    return new InfoBarModel(
                        textSpans: new IVsInfoBarTextSpan[] {
                            new InfoBarTextSpan("File "),
                            new InfoBarTextSpan(fileName, bold: true),
                            new InfoBarTextSpan(" has unresolved text conflicts.")
                        },
                        actionItems: new[] { new InfoBarHyperlink("Edit Text Conflicts") },
                        image: KnownMonikers.StatusWarning,
                        isCloseButtonVisible: false);

                case ConflictInfoBarKind.PropertyConflict:
                    return new InfoBarModel(
                        textSpans: new IVsInfoBarTextSpan[] {
                            new InfoBarTextSpan("File "),
                            new InfoBarTextSpan(fileName, bold: true),
                            new InfoBarTextSpan(" has unresolved property conflicts.")
                        },
                        actionItems: new[] { new InfoBarHyperlink("Edit Property Conflicts") },
                        image: KnownMonikers.StatusWarning,
                        isCloseButtonVisible: false);

                case ConflictInfoBarKind.TreeConflict:
                    return new InfoBarModel(
                        textSpans: new IVsInfoBarTextSpan[] {
                            new InfoBarTextSpan("File "),
                            new InfoBarTextSpan(fileName, bold: true),
                            new InfoBarTextSpan(" has unresolved tree conflicts.")
                        },
                        actionItems: new[] { new InfoBarHyperlink("Edit Tree Conflicts") },
                        image: KnownMonikers.StatusWarning,
                        isCloseButtonVisible: false);

                // Any other kind falls back to the generic conflict wording.
                default:
                    return new InfoBarModel(
                        textSpans: new IVsInfoBarTextSpan[] {
                            new InfoBarTextSpan("File "),
                            new InfoBarTextSpan(fileName, bold: true),
                            new InfoBarTextSpan(" has unresolved conflicts.")
                        },
                        actionItems: new[] { new InfoBarHyperlink("Edit Conflicts") },
                        image: KnownMonikers.StatusWarning,
                        isCloseButtonVisible: false);
            }
        }

        public IInfoBar AddConflictInfoBar(ConflictInfoBarKind kind, string fileName)
        {
            var infoBarModel = CreateConflictInfoBarModel(kind, fileName);
            return AddInfoBar(infoBarModel);
        }

        public IInfoBar AddRatingPromptInfoBar()
        {
            var textSpans = new IVsInfoBarTextSpan[] {
                new InfoBarTextSpan("Are you enjoying the "),
                new InfoBarTextSpan("PriveLix for Visual Studio 2022 and newer", bold: true),
                new InfoBarTextSpan(" extension? Help spread the word by leaving a review.")
            };
            // Each link carries a RatingPromptInfoBarActionItem value as its context. InfoBar
            // reports it in ActionItemClicked, so the caller can tell the three choices apart.
            var actionItems = new IVsInfoBarActionItem[] {
                new InfoBarHyperlink("Rate it now", RatingPromptInfoBarActionItem.Rate),
                new InfoBarHyperlink("Remind me later", RatingPromptInfoBarActionItem.Postpone),
                new InfoBarHyperlink("Don't show again", RatingPromptInfoBarActionItem.Decline)
            };
            var infoBarModel = new InfoBarModel(textSpans, actionItems, Microsoft.VisualStudio.Imaging.KnownMonikers.Extension, isCloseButtonVisible: true);
            return AddInfoBar(infoBarModel);
        }

        public IInfoBar AddQuickDiffErrorInfoBar(string text)
        {
            var textSpans = new IVsInfoBarTextSpan[] {
                new InfoBarTextSpan(text)
            };
            var actionItems = new IVsInfoBarActionItem[] {
                new InfoBarButton("Retry", QuickDiffErrorInfoBarActionItem.Retry),
            };
            // With no close button, removing this bar is left to the caller's IInfoBar.
            var infoBarModel = new InfoBarModel(textSpans, actionItems, KnownMonikers.StatusWarning, isCloseButtonVisible: false);
            return AddInfoBar(infoBarModel);
        }
    }
}
