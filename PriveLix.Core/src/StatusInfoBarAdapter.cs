/*
 * Keeps the conflict info bars of one window frame in step with a list of models.
 * SetConflictInfoBarList keeps the longest matching prefix of the current bars. If the new list is
 * exactly that prefix, the surplus bars are removed; otherwise all bars are cleared and every
 * model is re-added in order through the frame's info bar host. Each bar's action click goes
 * through its InfoBarContext to OnEditConflictsClicked with the model's full path.
 */
using System;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public sealed class StatusInfoBarAdapter : IDisposable
	{
		private readonly IWindowFrame windowFrame;
		private readonly IStatusInfoBarAdapterEvents events;
		private readonly DisposableList<InfoBarContext> currentInfoBars;

		private void OnActionItemClicked(InfoBarContext infoBarContext)
		{
			this.events.OnEditConflictsClicked(infoBarContext.Model.FullPath);
		}

		public StatusInfoBarAdapter(IWindowFrame windowFrame, IStatusInfoBarAdapterEvents events)
		{
			this.windowFrame = windowFrame;
			this.events = events;
			this.currentInfoBars = new DisposableList<InfoBarContext>();
		}

		public void SetConflictInfoBarList(ConflictInfoBarModelItem[] infoBarModels)
		{
			int indexFirstUnequal = 0;
			// A mismatched current bar is removed at that index, so the next one shifts down and
			// may match. For example, current [A, B, C] and new [A, C]: A matches, B is removed, C
			// matches, and the index ends at 2.
			while (indexFirstUnequal < infoBarModels.Length && indexFirstUnequal < this.currentInfoBars.Count)
			{
				if (ConflictInfoBarModelItem.AreSame(this.currentInfoBars[indexFirstUnequal].Model, infoBarModels[indexFirstUnequal]))
					indexFirstUnequal++;
				else
					this.currentInfoBars.RemoveAt(indexFirstUnequal);
			}

			// Otherwise all bars are recreated, even a matched prefix: current [A] with new [A, B]
			// recreates A as well.
			if (indexFirstUnequal == infoBarModels.Length)
			{
				// we need to potentially delete existing info bars
				while (this.currentInfoBars.Count > indexFirstUnequal)
				{
					this.currentInfoBars.RemoveAt(indexFirstUnequal);
				}
				return;
			}

			this.currentInfoBars.Clear();

			IInfoBarHost infoBarHost = this.windowFrame.GetInfoBarHost();

			foreach (ConflictInfoBarModelItem infoBarModelItem in infoBarModels)
			{
				InfoBarContext ctx = new InfoBarContext(this, infoBarModelItem);
				// The context is listed before its bar exists, so if AddConflictInfoBar throws,
				// disposing the context finds a null bar and skips it.
				this.currentInfoBars.Add(ctx);

				IInfoBar infoBar = infoBarHost.AddConflictInfoBar(infoBarModelItem.InfoBarKind, infoBarModelItem.FileName);
				ctx.Initialize(infoBar);
			}
		}

		public void Dispose()
		{
			this.currentInfoBars.Clear();
		}

		private sealed class InfoBarContext : IDisposable
		{
			private readonly StatusInfoBarAdapter statusInfoBarAdapter;
			private readonly ConflictInfoBarModelItem model;
			private IInfoBar infoBar;

			public ConflictInfoBarModelItem Model
			{
				get { return this.model; }
			}

			public InfoBarContext(StatusInfoBarAdapter statusInfoBarAdapter, ConflictInfoBarModelItem model)
			{
				this.statusInfoBarAdapter = statusInfoBarAdapter;
				this.model = model;
			}

			private void OnActionItemClicked(object sender, InfoBarActionItemClickedEventArgs e)
			{
				this.statusInfoBarAdapter.OnActionItemClicked(this);
			}

			public void Initialize(IInfoBar infoBar)
			{
				this.infoBar = infoBar;
				this.infoBar.ActionItemClicked += OnActionItemClicked;
			}

			public void Dispose()
			{
				// The bar is null when Initialize never ran.
				if (this.infoBar != null)
				{
					this.infoBar.ActionItemClicked -= OnActionItemClicked;
					this.infoBar.Dispose();
				}
			}
		}
	}
}
