/*
 * Holds the two integer results a QueryEditFilesHandler sets for an edit query.
 */
namespace PriveLix.VS.Interop
{
    public class QueryEditFilesResultArgs
    {
        private int editVerdict;

        private int moreInfo;

        /// <summary>
        /// Both values start at zero, so a handler that sets neither leaves zeros.
        /// </summary>
        public QueryEditFilesResultArgs()
        {
            this.editVerdict = 0;
            this.moreInfo = 0;
        }

        public int EditVerdict { get => editVerdict; set => editVerdict = value; } 
        public int MoreInfo { get => moreInfo; set => moreInfo = value; }
    }
}
