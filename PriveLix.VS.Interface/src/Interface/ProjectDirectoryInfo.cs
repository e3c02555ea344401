/*
 * Immutable pair of a hierarchy root item and its project directory path.
 */
namespace PriveLix.VS.Interface
{
	public class ProjectDirectoryInfo
	{
		public readonly IHierarchyItem RootItem;
		public readonly string ProjectDirectory;

		public ProjectDirectoryInfo( IHierarchyItem rootItem, string projectDirectory )
		{
			RootItem = rootItem;
			ProjectDirectory = projectDirectory;
		}
	}
}
