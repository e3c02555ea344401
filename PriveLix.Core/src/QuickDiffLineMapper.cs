/*
 * Maps a line in the modified text back to the matching line in the original text, using the
 * quick-diff markers that describe changed ranges. Markers ending before the line shift it by
 * their original length minus their modified length. A marker containing the line alone decides
 * the result, and markers starting after the line are skipped.
 */
using System.Collections.Generic;
using PriveLix.Utils;
using PriveLix.VS.Interface;


namespace PriveLix.Core
{
    public class QuickDiffLineMapper
    {
        public static int MapLineToOriginal(int line,IReadOnlyList<Marker> markers)
        {
            int originalLine = line;
            foreach (var marker in markers)
            {
                if (line < marker.ModifiedStart)
                {
                    continue;
                }

                if (line > marker.ModifiedStop)
                {
                    originalLine = originalLine + GetOriginalLength(marker) - GetModifiedLength(marker);
                }
                else if (line >= marker.ModifiedStart && line <= marker.ModifiedStop)
                {
                    if (marker.Type == MarkerType.Added)
                    {
                        // An addition with no original position (OriginalStop below 0) maps to 0.
                        if (marker.OriginalStop < 0)
                        {
                            originalLine = 0;
                        }
                        else
                        {
                            originalLine = marker.OriginalStop;
                        }

                        break;
                    }
                    else if (marker.Type == MarkerType.Deleted)
                    {
                        // A deleted marker covers no modified lines because GetModifiedLength
                        // drops the +1, so a line on it maps just past the removed block. Example:
                        // original 10–12 deleted at modified 10 maps 10 to 13, and 20 to 20 + 3 -
                        // 0 = 23.
                        originalLine = marker.OriginalStop + 1;
                    }
                    else if (marker.Type == MarkerType.Changed)
                    {
                        var index = line - marker.ModifiedStart;
                        var indexInOriginal = MapLineProportional(GetModifiedLength(marker), GetOriginalLength(marker), index);
                        originalLine = marker.OriginalStart + indexInOriginal;
                    }

                    break;
                }
            }

            return originalLine;
        }

        /// <summary>
        /// Scales index so the first line of one range maps to the first of the other and last to
        /// last. Example: source 5 and target 3 map index 4 to 2 and index 2 to 1. A source of one
        /// line or less gives 0 and avoids a zero divisor.
        /// </summary>
        internal static int MapLineProportional(int sourceLength, int targetLength, int index)
        {
            return sourceLength <= 1 ? 0 : Win32.MulDiv(index, targetLength - 1, sourceLength - 1);
        }

        private static int GetOriginalLength(Marker marker)
        {
            return marker.OriginalStop - marker.OriginalStart + 1;
        }

        private static int GetModifiedLength(Marker marker)
        {
            if (marker.Type == MarkerType.Deleted)
                return marker.ModifiedStop - marker.ModifiedStart;

            return marker.ModifiedStop - marker.ModifiedStart + 1;
        }
    }
}
