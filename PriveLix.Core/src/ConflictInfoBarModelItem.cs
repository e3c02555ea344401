/*
 * Value-like record of one conflict info bar: its kind and full path, with the displayed file name
 * derived from the path.
 */
using PriveLix.VS.Interface;
using Path=System.IO.Path;

namespace PriveLix.Core
{
	public class ConflictInfoBarModelItem
	{
		public readonly ConflictInfoBarKind InfoBarKind;

		public string FileName
		{
			get { return Path.GetFileName(this.FullPath); }
		}

		public readonly string FullPath;

		public ConflictInfoBarModelItem(ConflictInfoBarKind infoBarKind, string fullPath)
		{
			this.InfoBarKind = infoBarKind;
			this.FullPath = fullPath;
		}

		/// <summary>
		/// Both arguments must be non-null; since FileName derives from FullPath, equality in
		/// effect rests on kind and path.
		/// </summary>
		public static bool AreSame(ConflictInfoBarModelItem a, ConflictInfoBarModelItem b)
		{
			return
				a.InfoBarKind == b.InfoBarKind &&
				a.FileName == b.FileName &&
				a.FullPath == b.FullPath;
		}
	}
}
