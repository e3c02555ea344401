/*
 * Serves the WpfTextManager that the overview margin factory requests through GetTextManager,
 * building it on first use from the shell's running document table and text manager plus four
 * editor services obtained through GetCompositionServiceLazy.
 */
using System;
using System.Threading;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;

namespace PriveLix.VS
{
	public class QuickDiffService : SQuickDiffService, IQuickDiffService
	{
		private readonly IServiceProvider serviceProvider;
		private readonly Lazy<WpfTextManager> textManagerInstance;

		public QuickDiffService(IServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
			// PublicationOnly lets racing first calls each run CreateTextManager, but all callers
			// get the first stored result; a failed creation is not cached, so the next call tries
			// again.
			this.textManagerInstance = new Lazy<WpfTextManager>(this.CreateTextManager, LazyThreadSafetyMode.PublicationOnly);
		}

		private WpfTextManager CreateTextManager()
		{
			var runningDocumentTable = this.serviceProvider.GetService<SVsRunningDocumentTable, IVsRunningDocumentTable>();
			var textManager = this.serviceProvider.GetService<SVsTextManager, IVsTextManager>();
			var editorAdaptersFactoryService = IServiceProviderExtensions.GetCompositionServiceLazy<IVsEditorAdaptersFactoryService>(this.serviceProvider, true);
			var textDocumentFactoryService = IServiceProviderExtensions.GetCompositionServiceLazy<ITextDocumentFactoryService>(this.serviceProvider, true);
			var undoHistoryRegistry = IServiceProviderExtensions.GetCompositionServiceLazy<ITextUndoHistoryRegistry>(this.serviceProvider, true);
			var outliningManagerService = IServiceProviderExtensions.GetCompositionServiceLazy<IOutliningManagerService>(this.serviceProvider, true);
			return new WpfTextManager(
				runningDocumentTable,
				textManager,
				editorAdaptersFactoryService,
				textDocumentFactoryService,
				undoHistoryRegistry,
				outliningManagerService);
		}

		#region IQuickDiffService Members

		public WpfTextManager GetTextManager()
		{
			// Every caller gets the same instance once one has been stored.
			return this.textManagerInstance.Value;
		}

		#endregion
	}
}
