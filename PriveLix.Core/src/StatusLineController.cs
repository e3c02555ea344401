/*
 * Maps numbered text slots onto a fixed number of status lines. Each change packs the non-null
 * slots into the first lines in slot order and blanks the remaining lines. Slots that do not fit
 * within the line count are not shown.
 */
using System;
using PriveLix.VS.UI;

namespace PriveLix.Core
{
    public class StatusLineController
    {
        string[] slots;
        private SetLineDelegate setLine;
        private int lineCount;

        public StatusLineController(int slotCount, int lineCount, SetLineDelegate setLine)
        {
            slots = new string[slotCount];
            this.setLine = setLine;
            this.lineCount = lineCount;
        }

        public void SetSlot(int slot, string text)
        {
            // Unchanged text skips the redraw entirely.
            if (slots[slot] == text)
            {
                return;
            }
            slots[slot] = text;
            int line = 0;
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i] != null)
                {
                    setLine(line, slots[i]);
                    line++;
                    if (line >= lineCount)
                    {
                        break;
                    }
                }
            }
            while (line < lineCount)
            {
                setLine(line, String.Empty);
                line++;
            }
        }

        public void ClearSlot(int slot)
        {
            // Null marks a slot as empty, so it takes no line.
            SetSlot(slot, null);
        }
    }
}
