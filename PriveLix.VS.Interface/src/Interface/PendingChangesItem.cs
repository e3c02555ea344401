/*
 * Describes the rows of a pending-changes list. Each item exposes display text, a path, a tooltip,
 * two image indices, an indent depth and a style. The model holds the ordered items and finds the
 * previous or next file row from a given index. The style values are flags and combine bitwise, so
 * one row can be both PathEllipsis and GrayText.
 */
using System;
using System.Collections.Generic;

namespace PriveLix.VS.Interface
{
    [Flags]
    public enum PendingChangesItemStyle
    {
        None            = 0,
        PathEllipsis    = 1,
        GrayText        = 2,

        // The model builder's names: folder and root rows (Bold) show paths, the root row (Uppercase) is grayed.
        Normal          = None,
        Bold            = PathEllipsis,
        Uppercase       = GrayText,
        GrayedText      = GrayText
    }

    public interface IPendingChangesItem
    {
        string                  Title { get; }
        string                  FullPath { get; }
        string                  Tooltip { get; }
        int                     StatusImageIndex { get; }
        int                     ItemImageIndex { get; }
        int                     IndentCount { get; }

        bool                    IsFolder { get; }
        PendingChangesItemStyle Style { get; }

        bool                    ArePathsEqual( IPendingChangesItem item );
    }

    public interface IPendingChangesModel
    {
        IList<IPendingChangesItem> Items { get; }
        bool HasFiles { get; }
        int FindPreviousFile( int currentIndex );
        int FindNextFile( int currentIndex );
    }
}
