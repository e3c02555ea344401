namespace PriveLix.VS.Interface
{
	public enum ItemPropertyType {
		Unknown,
		EditLabel,
		ItemSubType,
		Expanded
	}
}
