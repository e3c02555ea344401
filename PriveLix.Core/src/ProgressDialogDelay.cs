/*
 * Named delays handed to modal operation sites, such as ModalOperationSite.Execute: none, 250 ms
 * and 1000 ms.
 */
using System;

namespace PriveLix.Core
{
    public static class ProgressDialogDelay
    {
        public static readonly TimeSpan NoDelay = TimeSpan.Zero;
        public static readonly TimeSpan Short = TimeSpan.FromMilliseconds(250);
        public static readonly TimeSpan Long = TimeSpan.FromMilliseconds(1000);
    }
}
