/*
 * Defines editor marker types that paint source-control line glyphs in the margin and store their
 * colours in the font and colour settings. Each type keeps a name, which is both its display name
 * and its key in the font and colour category, along with a description, a default palette colour,
 * a default RGB colour and a priority. InitDefaultColor writes the default RGB colour once when no
 * entry exists, and GetColor reads back the stored background. DrawGlyphWithColors paints with the
 * background colour the editor supplies. The subclasses differ only in these values, except that
 * the deleted-line type draws a horizontal strip instead of a vertical bar.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.VSIP;

namespace PriveLix.VS
{
    public abstract class LineMarkerType : IVsPackageDefinedTextMarkerType, IVsMergeableUIItem
    {
        /// <summary>
        /// Every read and write of marker colours opens this one category.
        /// </summary>
        private const string FontAndColorCategory = "{A27B4E24-A735-4D1D-B8E7-9716E1E3D8E0}";
        private const int REGDB_E_KEYMISSING = unchecked((int)0x80040152);

        /// <summary>
        /// Also serves as the item key in the font and colour category, so renaming a type makes
        /// InitDefaultColor treat it as missing and write the defaults again.
        /// </summary>
        private readonly string name;
        private readonly string description;
        private readonly COLORINDEX defBgColor;
        private readonly System.Drawing.Color defBgColorRgb;
        private readonly int priority;

        public LineMarkerType(string name, string description, COLORINDEX defBgColor, Color defBgColorRgb, int priority)
        {
            this.name = name;
            this.description = description;
            this.defBgColor = defBgColor;
            this.defBgColorRgb = defBgColorRgb;
            this.priority = priority;
        }

        public void InitDefaultColor(IVsFontAndColorStorage fontAndColorStorage)
        {
            Guid fontAndColorCategory = new Guid(FontAndColorCategory);
            fontAndColorStorage.OpenCategory(ref fontAndColorCategory, 0);
            ColorableItemInfo[] colorableItemInfo = new ColorableItemInfo[1];
            int hr = fontAndColorStorage.GetItem(this.name, colorableItemInfo);
            // Only a missing entry is filled in; any other GetItem failure leaves storage
            // untouched, and colours already stored are never overwritten.
            if (hr == REGDB_E_KEYMISSING) {
                colorableItemInfo[0].bForegroundValid = 1;
                colorableItemInfo[0].bBackgroundValid = 1;
                colorableItemInfo[0].bFontFlagsValid = 1;
                colorableItemInfo[0].crBackground = ColorToColorRef(defBgColorRgb);
                colorableItemInfo[0].crForeground = ColorToColorRef(Color.Black);
                colorableItemInfo[0].dwFontFlags = 0;
                hr = fontAndColorStorage.SetItem(this.name, colorableItemInfo);
                NativeMethods.ThrowOnFailure(hr);
            }
            fontAndColorStorage.CloseCategory();
        }

        public int GetColor(IVsFontAndColorStorage fontAndColorStorage)
        {
            Guid fontAndColorCategory = new Guid(FontAndColorCategory);
            fontAndColorStorage.OpenCategory(ref fontAndColorCategory, 0);
            try {
                ColorableItemInfo[] colorableItemInfo = new ColorableItemInfo[1];
                int hr = fontAndColorStorage.GetItem(this.name, colorableItemInfo);
                if (NativeMethods.Succeeded(hr))
                    return (int)colorableItemInfo[0].crBackground;
                return (int)ColorToColorRef(defBgColorRgb);
            }
            finally {
                fontAndColorStorage.CloseCategory();
            }
        }

        /// <summary>
        /// Packs the colour as a COLORREF with red in the low byte, then green, then blue, and
        /// drops alpha: R 0x12, G 0x34, B 0x56 becomes 0x00563412.
        /// </summary>
        private uint ColorToColorRef(Color color)
        {
            uint rgb = color.R + (((uint)color.G) << 8) + (((uint)color.B) << 16);
            return rgb;
        }

        public int GetVisualStyle(out uint pdwVisualFlags)
        {
            pdwVisualFlags = 0x840;
            return VSConstants.S_OK;
        }

        public int GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground)
        {
            piForeground[0] = COLORINDEX.CI_USERTEXT_FG;
            piBackground[0] = defBgColor;
            return VSConstants.S_OK;
        }

        public int GetDefaultLineStyle(COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex)
        {
            piLineColor[0] = defBgColor;
            piLineIndex[0] = LINESTYLE.LI_SOLID;
            return VSConstants.S_OK;
        }

        public int GetDefaultFontFlags(out uint pdwFontFlags)
        {
            pdwFontFlags = 0;
            return VSConstants.S_OK;
        }

        public int DrawGlyphWithColors(IntPtr hdc, RECT[] pRect, int iMarkerType, IVsTextMarkerColorSet pMarkerColors, uint dwGlyphDrawFlags, int iLineHeight)
        {
            // An empty rectangle array is rejected with E_FAIL before any drawing.
            if (pRect.Length == 0)
                return VSConstants.E_FAIL;
            using (Graphics graphics = Graphics.FromHdc(hdc))
            {
                uint fgRgb;
                uint bgRgb;
                // Only the background colour is used; the foreground value is read and then
                // ignored.
                pMarkerColors.GetMarkerColors(iMarkerType, out fgRgb, out bgRgb);
                // The value is a Win32 COLORREF, so FromWin32 reverses the packing done by
                // ColorToColorRef.
                Color bgColor = System.Drawing.ColorTranslator.FromWin32((int)bgRgb);
                Rectangle rect = Rectangle.FromLTRB(pRect[0].left, pRect[0].top, pRect[0].right, pRect[0].bottom);
                DrawGliph(graphics, rect, bgColor);
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Paints a bar 3 pixels wide at the left of the glyph rectangle over its full height; the
        /// rectangle is a copy, so the caller's bounds do not change.
        /// </summary>
        protected virtual void DrawGliph(Graphics g, Rectangle rect, Color bgColor)
        {
            rect.Width = 3;
            using (SolidBrush brush = new SolidBrush(bgColor))
                g.FillRectangle(brush, rect);
        }

        public int GetBehaviorFlags(out uint pdwFlags)
        {
            pdwFlags = 0;
            return VSConstants.S_OK;
        }

        public int GetPriorityIndex(out int piPriorityIndex)
        {
            piPriorityIndex = this.priority;
            return VSConstants.S_OK;
        }

        public int GetDisplayName(out string pbstrDisplayName)
        {
            pbstrDisplayName = name;
            return VSConstants.S_OK;
        }

        public int GetMergingPriority(out int piMergingPriority)
        {
            piMergingPriority = -1;
            return VSConstants.S_OK;
        }

        public int GetCanonicalName(out string pbstrNonLocalizeName)
        {
            pbstrNonLocalizeName = this.name;
            return VSConstants.S_OK;
        }

        public int GetDescription(out string pbstrDesc)
        {
            pbstrDesc = description;
            return VSConstants.S_OK;
        }
    }

    /// <summary>
    /// Each subclass only passes its own name, description, colours and priority to the base
    /// constructor and carries its own Guid attribute.
    /// </summary>
    [Guid("22E351D7-0821-490B-94BB-4FED4DE9B0EA")]
    public class LineAddedMarkerType : LineMarkerType
    {
        public LineAddedMarkerType()
            : base("PriveLix Added Line",
                   "PriveLix Added Line marker shows added lines in the text.",
                   COLORINDEX.CI_YELLOW, DefaultMarkerColors.LineAdded, 95)
        {
        }
    }

    [Guid("9DDD281E-EC59-4480-9743-A8011B5C07E4")]
    public class LineChangedMarkerType : LineMarkerType
    {
        public LineChangedMarkerType()
            : base("PriveLix Changed Line",
                   "PriveLix Changed Line marker shows changed lines in the text.",
                   COLORINDEX.CI_YELLOW, DefaultMarkerColors.LineChanged, 95)
        {
        }
    }

    [Guid("B717C642-5D0B-4DEA-A517-CD2AE156F82D")]
    public class LineDeletedMarkerType : LineMarkerType
    {
        public LineDeletedMarkerType()
            : base("PriveLix Deleted Line",
                   "PriveLix Deleted Line marker shows deleted lines in the text.",
                   COLORINDEX.CI_LIGHTGRAY, DefaultMarkerColors.LineDeleted, 11000)
        {
        }

        protected override void DrawGliph(Graphics g, Rectangle rect, Color bgColor)
        {
            // Keeps the full width but at most 3 pixels of height, giving a strip along the top: a
            // 16-pixel-high rectangle is painted 3 pixels high, while a 2-pixel-high one stays 2.
            rect.Height = Math.Min(rect.Height, 3);
            using (SolidBrush brush = new SolidBrush(bgColor))
                g.FillRectangle(brush, rect);
        }
    }

    [Guid("47DFE35D-FA5C-4c33-A944-B99730354B19")]
    public class IncrementalMarkerType : LineMarkerType
    {
        public IncrementalMarkerType()
            : base("PriveLix Incremental Change",
                   "PriveLix Incremental Change marker incrementally shows changed lines in the text.",
                   COLORINDEX.CI_YELLOW, DefaultMarkerColors.Incremental, 12000)
        {
        }
    }
}
