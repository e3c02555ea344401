/*
 * Lazily fetches a window frame's hierarchy item info and relays its child-document-name change
 * event to the owner's events interface. The first GetChildDocumentNames call fetches the info and
 * subscribes to it, and later calls reuse the cached object. ResetHierarchyItemInfo or Dispose
 * unsubscribes and disposes it, and the next call fetches it again.
 */
using System;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	internal sealed class HierarchyItemInfoAdapter : IDisposable
	{
		private readonly IWindowFrame windowFrame;
		private readonly IHierarchyItemInfoAdapterEvents events;
		private IHierarchyItemInfo hierarchyItemInfo;

		public HierarchyItemInfoAdapter(IWindowFrame windowFrame, IHierarchyItemInfoAdapterEvents events)
		{
			this.windowFrame = windowFrame;
			this.events = events;
		}

		public void ResetHierarchyItemInfo()
		{
			if (this.hierarchyItemInfo != null)
			{
				this.hierarchyItemInfo.ChildDocumentNamesChanged -= OnChildDocumentNamesChanged;
				this.hierarchyItemInfo.Dispose();
				this.hierarchyItemInfo = null;
			}
		}

		public string[] GetChildDocumentNames()
		{
			if (this.hierarchyItemInfo == null)
			{
				this.hierarchyItemInfo = this.windowFrame.GetHierarchyItemInfo();
				if (this.hierarchyItemInfo != null)
					this.hierarchyItemInfo.ChildDocumentNamesChanged += OnChildDocumentNamesChanged;
			}

			// When the frame supplies no info, an empty array is returned and nothing is cached,
			// so the lookup is retried on the next call.
			return this.hierarchyItemInfo != null ? this.hierarchyItemInfo.GetChildDocumentNames() : new string[0];
		}

		private void OnChildDocumentNamesChanged(object sender, EventArgs e)
		{
			this.events.OnChildDocumentNamesChanged();
		}

		public void Dispose()
		{
			if (this.hierarchyItemInfo != null)
			{
				this.hierarchyItemInfo.ChildDocumentNamesChanged -= OnChildDocumentNamesChanged;
				this.hierarchyItemInfo.Dispose();
				this.hierarchyItemInfo = null;
			}
		}
	}
}
