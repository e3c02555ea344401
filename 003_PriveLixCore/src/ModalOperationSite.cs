using System;
using System.Threading;
using System.Windows.Forms;

using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class ModalOperationSite : IOperationExecutorSite, IDisposable
	{
		private readonly Control mainThread;

		private readonly IOperationStatusDialog statusDialog;
		private readonly IThreadSwitcher threadSwitcher;

        private ModalOperationSite(IOutputWindow outputWindow, IOperationStatusDialog dlg)
		{
			mainThread = new Control();
			mainThread.CreateControl();

			threadSwitcher = new UIThreadSwitcher(mainThread);
			this.OutputWindow = new ThreadSwitchedOutputWindow(this.threadSwitcher, outputWindow);
            this.statusDialog = dlg;
		}

		public IOutputWindow OutputWindow { get; private set; }

		public void ShowErrorMessageBox(string text)
		{
			this.threadSwitcher.Invoke(new MethodInvoker(delegate { this.statusDialog.ShowErrorMessageBox(text); }));
		}

		public void SetProgress(int lineNumber, string lineText)
		{
			this.threadSwitcher.Invoke(new MethodInvoker(delegate { this.statusDialog.SetProgress(lineNumber, lineText); }));
		}

		public void Dispose()
		{
			this.mainThread.Dispose();
		}

        public static void Execute(Action<IOperationExecutorSite> action, IWin32Window parent, IOperationStatusDialog statusDialog, IOutputWindow outputWindow)
		{
            MethodInvoker invoker = null;
            
            using (ModalOperationSite site = new ModalOperationSite(outputWindow, statusDialog))
            {
                if (invoker == null) 
                    invoker = delegate
                        {
                            Thread worker = new Thread(() => 
                                {
                                    try
                                    {
									    action(site);
										statusDialog.CloseDialog();
                                    }
									catch (Exception e)
									{
										statusDialog.ShowErrorMessageBox(e.Message);
										statusDialog.CloseDialog();
									}
								}
                            );
                            
                            worker.Start();
                        };

                statusDialog.DialogLoaded += invoker;
                statusDialog.ShowModalDialog(parent);
                
            }
		}

		private class ThreadSwitchedOutputWindow : IOutputWindow
		{
			private readonly IThreadSwitcher threadSwitcher;
			private readonly IOutputWindow inner;

			public ThreadSwitchedOutputWindow(IThreadSwitcher threadSwitcher, IOutputWindow inner)
			{
				this.threadSwitcher = threadSwitcher;
				this.inner = inner;
			}

			#region IOutputWindow Members

			public void Clear()
			{
				this.threadSwitcher.Invoke(new MethodInvoker(delegate { this.inner.Clear(); }));
			}

			public void Write(string text)
			{
				this.threadSwitcher.Invoke(new MethodInvoker(delegate { this.inner.Write(text); }));
			}

			public void Activate(bool activatePane, ActivateWindow activateWindow)
			{
				this.threadSwitcher.Invoke(new MethodInvoker(delegate { this.inner.Activate(activatePane, activateWindow); }));
			}
			#endregion
		}
	}
}
