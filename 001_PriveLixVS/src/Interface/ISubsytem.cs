using System;

namespace PriveLix.VS.Interface
{
    public delegate void SaveItemEventHandler(String[] items, Boolean isSaveAs, Boolean canceled, Boolean isBegin);
    public delegate void ViewEventHandler(ITextView textView);
    public delegate void SetBufferEventHandler(ITextView textView, ITextBuffer textBuffer);
}
