/*
 * Drives the conflict info bars of one document window frame. Attach builds a controller, creates
 * its two adapters, computes the bars once and subscribes to frame events, disposing everything if
 * a step throws. Status loads, moniker changes, visibility changes, child-name changes and
 * hierarchy identity changes each recompute the list: the document's own conflict first, then the
 * child documents' conflicts sorted by file name. On close, the frame subscription is dropped and
 * the host is told to forget the controller.
 */
using System;
using System.Collections.Generic;
using PriveLix.Subversion;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class InfoBarWindowFrameController : IWindowFrameEvents, IStatusInfoBarAdapterEvents, IHierarchyItemInfoAdapterEvents, IDisposable
	{
		private        IWindowFrame                windowFrame;
		private readonly IInfoBarWindowFrameControllerHost host;

		private StatusInfoBarAdapter statusInfoBarAdapter;
		private HierarchyItemInfoAdapter hierarchyItemInfoAdapter;

		private IDisposable windowFrameSubscription;

		void IStatusInfoBarAdapterEvents.OnEditConflictsClicked(string path)
		{
			this.host.EditConflicts(path);
		}

		/// <summary>
		/// Private, so instances come only from Attach, which runs Initialize.
		/// </summary>
		private InfoBarWindowFrameController(IWindowFrame windowFrame, IInfoBarWindowFrameControllerHost host)
		{
			this.windowFrame = windowFrame;
			this.host = host;
		}

		private void Initialize()
		{
			// Both adapters must exist before UpdateInfoBars uses them; subscribing last keeps
			// frame events from arriving earlier.
			this.statusInfoBarAdapter = new StatusInfoBarAdapter(this.windowFrame, this);
			this.hierarchyItemInfoAdapter = new HierarchyItemInfoAdapter(this.windowFrame, this);
			this.UpdateInfoBars();

			this.windowFrameSubscription = this.windowFrame.Subscribe(this);
		}

		public static InfoBarWindowFrameController Attach(IWindowFrame windowFrame, IInfoBarWindowFrameControllerHost host)
		{
			InfoBarWindowFrameController controller = new InfoBarWindowFrameController(windowFrame, host);
			try
			{
				controller.Initialize();
				return controller;
			}
			catch
			{
				controller.Dispose();
				throw;
			}
		}

		public void OnPathStatusLoaded()
		{
			this.UpdateInfoBars();
		}

		public void OnMkDocumentChanged()
		{
			this.UpdateInfoBars();
		}

		public void OnDocumentHierarchyIdentityChanged()
		{
			// The cached hierarchy info belongs to the old identity, so it is dropped and
			// refetched by the update that follows.
			this.hierarchyItemInfoAdapter.ResetHierarchyItemInfo();
			this.UpdateInfoBars();
		}

		private ConflictInfoBarModelItem CreateConflictInfoBarModel(string path)
		{
			// Text, Prop and Tree map to their own bar kinds, any other non-None kind gives a
			// Disabled item, and None gives null, so nothing is added.
			NodeStatus status = this.host.GetNodeStatus(path);

			if (status.RawStatus.Conflict == ConflictKind.Text)
				return new ConflictInfoBarModelItem(ConflictInfoBarKind.Text, path);
			if (status.RawStatus.Conflict == ConflictKind.Prop)
				return new ConflictInfoBarModelItem(ConflictInfoBarKind.Property, path);
			if (status.RawStatus.Conflict == ConflictKind.Tree)
				return new ConflictInfoBarModelItem(ConflictInfoBarKind.Tree, path);
			// Remaining conflict states are deprecated.  Disable PriveLix's InfoBar status for those
			if (status.RawStatus.Conflict != ConflictKind.None)
				return new ConflictInfoBarModelItem(ConflictInfoBarKind.Disabled, path);
			return null;
		}

		private static int SortCompareFileNames(ConflictInfoBarModelItem a, ConflictInfoBarModelItem b)
		{
			return string.Compare(a.FileName, b.FileName, StringComparison.InvariantCultureIgnoreCase);
		}

		private void UpdateInfoBars()
		{
			// A frame cleared by OnClose, or a hidden one, is skipped; OnVisibilityChanged
			// recomputes once the frame is shown again.
			if (this.windowFrame == null || !this.windowFrame.IsOnScreen())
				return;

			if (windowFrame.IsDiffWindow() || windowFrame.IsMergeWindow())
			{
				// An empty list removes any bars already shown on a diff or merge window.
				this.statusInfoBarAdapter.SetConflictInfoBarList(Array.Empty<ConflictInfoBarModelItem>());
				return;
			}

			List<ConflictInfoBarModelItem> infoBarItems = new List<ConflictInfoBarModelItem>();

			string documentName = this.windowFrame.GetDocumentName();
			if (documentName != null)
			{
				ConflictInfoBarModelItem item = CreateConflictInfoBarModel(documentName);
				if (item != null)
					infoBarItems.Add(item);
			}

			string[] childDocumentNames = this.hierarchyItemInfoAdapter.GetChildDocumentNames();
			var childInfoBarItems = new List<ConflictInfoBarModelItem>();
			foreach (string childDocumentName in childDocumentNames)
			{
				ConflictInfoBarModelItem childItem = CreateConflictInfoBarModel(childDocumentName);
				if (childItem != null)
					childInfoBarItems.Add(childItem);
			}
			// Enforce a consistent (alphabetical order) across different windows
			// and projects in which multiple documents show conflict info bars.
			childInfoBarItems.Sort(SortCompareFileNames);
			// The document's own item stays ahead of the sorted children. For example, a document
			// X.cs with children B.cs and a.cs gives X.cs, a.cs, B.cs, because the comparison
			// ignores case.
			infoBarItems.AddRange(childInfoBarItems);

			this.statusInfoBarAdapter.SetConflictInfoBarList(infoBarItems.ToArray());
		}

		void IWindowFrameEvents.OnVisibilityChanged()
		{
			UpdateInfoBars();
		}

		void IWindowFrameEvents.OnClose()
		{
			if (this.windowFrameSubscription != null)
			{
				this.windowFrameSubscription.Dispose();
				this.windowFrameSubscription = null;
			}
			// With the frame cleared, later UpdateInfoBars calls return at once.
			this.windowFrame = null;

			this.host.NotifyControllerFinished(this);
		}

		void IHierarchyItemInfoAdapterEvents.OnChildDocumentNamesChanged()
		{
			UpdateInfoBars();
		}

		public void Dispose()
		{
			if (this.windowFrameSubscription != null)
			{
				this.windowFrameSubscription.Dispose();
				this.windowFrameSubscription = null;
			}

			if (this.hierarchyItemInfoAdapter != null)
			{
				this.hierarchyItemInfoAdapter.Dispose();
				this.hierarchyItemInfoAdapter = null;
			}

			if (this.statusInfoBarAdapter != null)
			{
				this.statusInfoBarAdapter.Dispose();
				this.statusInfoBarAdapter = null;
			}
		}
	}
}
