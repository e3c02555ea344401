/*
 * A quick-commit dialog that, unlike a plain IDialogView, is disposed after use.
 */
using System;

namespace PriveLix.VS.Interface
{
    public interface IQuickCommitView : IDialogView, IDisposable
    {
    }
}
