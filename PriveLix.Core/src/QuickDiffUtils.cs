/*
 * Rebuilds a file's text from an editor snapshot and its diff markers. Lines between markers are
 * copied from the snapshot, and each marked region is either kept as edited or replaced by the
 * marker's original lines after translation through SvnClient. GetOriginalText reverts every
 * marker. GetModifiedText keeps the markers that touch the selection and reverts the rest. Markers
 * must be in ascending, non-overlapping order, because the copy position only moves forward.
 */
using System.Collections.Generic;
using System.Text;
using PriveLix.Subversion;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public static class QuickDiffUtils
    {
        /// <summary>
        /// Inclusive overlap test. A selection of 10 to 12 matches a marker of 12 to 15 through the
        /// first clause, and it matches a marker of 5 to 20 through the third clause, which covers
        /// a selection lying inside the marker.
        /// </summary>
        public static bool IsMarkerSelected(Marker marker, LineSpan selection)
        {
            if (selection.StartLine <= marker.ModifiedStart && marker.ModifiedStart <= selection.StopLine ||
                selection.StartLine <= marker.ModifiedStop && marker.ModifiedStop <= selection.StopLine ||
                marker.ModifiedStart <= selection.StartLine && selection.StopLine <= marker.ModifiedStop)
            {
                return true;
            }

            return false;
        }

        public static string GetOriginalText(ITextBufferSnapshot textBuffer, IReadOnlyList<Marker> markers,
                                             SvnClient client, TranslationParams translationParams)
        {
            return QuickDiffUtils.GetText(textBuffer, markers, null, client, translationParams);
        }

        public static string GetModifiedText(ITextBufferSnapshot textBuffer, IReadOnlyList<Marker> markers,
                                             LineSpan selection, SvnClient client,
                                             TranslationParams translationParams)
        {
            return QuickDiffUtils.GetText(textBuffer, markers, selection, client, translationParams);
        }

        private static string GetText(ITextBufferSnapshot textBuffer, IReadOnlyList<Marker> markers,
                                      LineSpan selection, SvnClient client, TranslationParams translationParams)
        {
            var resultBuilder = new StringBuilder();
            var curStart = 0;
            foreach (var marker in markers)
            {
                resultBuilder.Append(GetTextLines(textBuffer, curStart, marker.ModifiedStart));

                int markedLength;
                if (marker.Type == MarkerType.InsertedText)
                {
                    markedLength = marker.ModifiedStop - marker.ModifiedStart;
                }
                else
                {
                    markedLength = marker.ModifiedStop - marker.ModifiedStart + 1;
                }

                // GetOriginalText passes a null selection, so every marker takes the revert
                // branch.
                if (selection != null && IsMarkerSelected(marker, selection))
                {
                    resultBuilder.Append(GetTextLines(textBuffer, marker.ModifiedStart,
                                                      marker.ModifiedStart + markedLength));
                }
                else
                {
                    var original = new List<string>();
                    foreach (var lineData in marker.OriginalText)
                    {
                        original.Add(lineData.Text + lineData.EolText);
                    }

                    // Original lines are translated with expansion before being inserted,
                    // according to translationParams.
                    var originalTranslated = client.TranslateStrings(original, expand: true, translationParams);
                    foreach (var line in originalTranslated)
                    {
                        resultBuilder.Append(line);
                    }
                }

                // The next unchanged run starts right after the region as it appears in the
                // snapshot, not in the original text.
                curStart = marker.ModifiedStart + markedLength;
            }

            resultBuilder.Append(GetTextLines(textBuffer, curStart, textBuffer.GetLineCount()));

            return resultBuilder.ToString();
        }

        /// <summary>
        /// endLine is exclusive, and a start at or past the end gives an empty builder.
        /// </summary>
        private static StringBuilder GetTextLines(ITextBufferSnapshot textBuffer, int startLine, int endLine)
        {
            var result = new StringBuilder();

            for (var curLine = startLine; curLine < endLine; curLine++)
            {
                var lineData = textBuffer.GetLine(curLine);
                result.Append(lineData.Text);
                result.Append(lineData.EolText);
            }

            return result;
        }
    }
}
