/*
 * Internal callback interface that is raised when child document names change.
 */
namespace PriveLix.Core
{
	internal interface IHierarchyItemInfoAdapterEvents
	{
		void OnChildDocumentNamesChanged();
	}
}
