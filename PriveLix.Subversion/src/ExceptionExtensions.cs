/*
 * Extension methods sort a caught exception by its Subversion error code, so callers can tell
 * missing-repository, access-denied and unversioned-path failures from other errors. Only the
 * path-not-found check also searches inner exceptions.
 */
using System;

namespace PriveLix.Subversion
{
	#region ExceptionExtentions class

	public static class ExceptionExtensions
	{
		public static bool IsSvnPathNotFoundError(this Exception e)
		{
			// Walks the whole InnerException chain, so an SvnException wrapped inside another
			// exception still matches; links of other types are skipped.
			for (; e != null; e = e.InnerException)
			{
				SvnException se = e as SvnException;
				if (se == null)
					continue;

				switch (se.ErrorCode)
				{
					case ErrorCode.RA_ILLEGAL_URL:
					case ErrorCode.RA_UUID_MISMATCH:
					case ErrorCode.RA_LOCAL_REPOS_OPEN_FAILED:
					case ErrorCode.RA_SVN_REPOS_NOT_FOUND:
						return true;
				}
			}

			return false;
		}

        public static bool IsSvnForbiddenError(this Exception exception)
        {
            // Looks only at the outermost exception, so a wrapped forbidden error returns false.
            SvnException svnException = exception as SvnException;
			return svnException != null && (svnException.ErrorCode == ErrorCode.RA_DAV_FORBIDDEN || svnException.ErrorCode == ErrorCode.RA_NOT_AUTHORIZED);
        }


		public static bool IsSvnUnversionedError(this Exception e)
		{
			SvnException se = e as SvnException;
			if (se == null)
				return false;

			switch (se.ErrorCode)
			{
				case ErrorCode.WC_NOT_WORKING_COPY:
				case ErrorCode.ENTRY_NOT_FOUND:
				case ErrorCode.WC_PATH_NOT_FOUND:
				case ErrorCode.UNVERSIONED_RESOURCE:
					return true;
			}

			return false;
		}
	}

	#endregion ExceptionExtentions class
}
