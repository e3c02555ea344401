namespace PriveLix.VS.Interface
{
	public enum ItemPropertyType {
		Unknown,
		EditLabel,
		ItemSubType,
		Expanded,

		// The host sends only the label edit (a rename); the file operations name it so.
		Name = EditLabel,
		FolderName = EditLabel,
		Misc = EditLabel,
		IDC = EditLabel,
		None = Unknown,
	}
}
