/*
 * Declares a read of the current pending changes selection as a list.
 */
using System.Collections.Generic;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public interface IPendingChangesController
    {
        IList<IPendingChangesItem> GetSelection();

    }
}
