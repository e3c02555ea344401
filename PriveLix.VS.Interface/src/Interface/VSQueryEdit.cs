using System;

namespace PriveLix.VS.Interface
{
    [Flags]
    public enum VSQueryEditFlags
    {
        /// <summary>
        /// uses the default settings
        /// </summary>
        Default = 0,

        /// <summary>
        /// check out the file–must be first bit!
        /// </summary>
        CheckoutFile = 1,

        /// <summary>
        /// silent
        /// </summary>
        Silent = 2,

        /// <summary>
        /// if a document is open in the editor and the document has been changed then disallow edits (editverdict = 2)
        /// </summary>
        AbortIfChangedInEditor = 4
    }

    public enum VSQueryEditResult
    {
        /// <summary>
        /// not allowed to edit the document (original documents were not passed in)
        /// </summary>
        CanNotEdit = 2,

        /// <summary>
        /// not allowed to edit the document because is under source code control and not checked out (original documents were not passed in)
        /// </summary>
        CanNotEditUnderSourceControl = 3,

        /// <summary>
        /// allowed to edit the document (original documents were not passed in)
        /// </summary>
        CanEdit = 1,

        // OK to edit, changes not checked in
        CanEditBuNotCheckedIn = 0,

        /// <summary>
        /// allowed to edit the document (original documents were passed in)
        /// </summary>
        CanEditOriginal = 4,

        /// <summary>
        /// not allowed to edit the document (original documents were passed in)
        /// </summary>
        CanNotEditOriginal = 5,
    }

    public enum VSQueryEditResultFlags
    {
        NoMoreInfo = 0,

        /// <summary>
        /// do NOT prompt the user–just use this answer
        /// </summary>
        NoPrompt = 1,

        /// <summary>
        /// the documents were not checked out
        /// </summary>
        NotCheckedOut = 2,

        /// <summary>
        /// the document has been modified in the editor–do not allow edits
        /// </summary>
        ModifiedInEditor = 4,

        /// <summary>
        /// the document was not found in source control and therefore considered editable
        /// </summary>
        NotFoundInSourceControl = 8,

        /// <summary>
        /// the document was not in the project (cannot get source control info)
        /// </summary>
        NotInProject = 0x10,

        /// <summary>
        /// global setting to turn off edit prompting
        /// </summary>
        EditingTurnedOff = 0x20,

        /// <summary>
        /// the reqest was from a build
        /// </summary>
        BuiltFromProject = 0x40,
    }

    public delegate void QueryEditFilesHandler( VSQueryEditFlags rgfQueryEdit, string[] rgpszMkDocuments, ref VSQueryEditResult editVerdict, ref VSQueryEditResultFlags moreInfo, out bool skipOriginal );
}
