using System;
using System.Diagnostics;
using System.Windows.Forms;
using PriveLix.VS.Interop;

namespace PriveLix.TSVN
{
    public class TortoiseExecutor : ITortoiseExecutor
    {
        private string exePath;
        private string arguments;
        private Process process;
        private TortoiseExecutorFinishedDelegate executorFinished;
        private Control syncronizingObject;

        public TortoiseExecutor(string exePath, string arguments)
        {
            this.exePath = exePath;
            this.arguments = arguments;
        }

        public void Start()
        {
            Start(null);
        }

        public void Start(TortoiseExecutorFinishedDelegate executorFinished)
        {
            this.executorFinished = executorFinished;
            
            syncronizingObject = new Control();
            syncronizingObject.CreateControl();
            
            process = new Process();
            process.StartInfo.FileName = exePath;
            process.StartInfo.Arguments = arguments;
            process.Exited += new EventHandler(OnProcessExited);
            process.SynchronizingObject = syncronizingObject;
            process.EnableRaisingEvents = true;

            process.Start();
        }

        public bool TryFocus()
        {
            return process != null && WindowsUtils.TryFocusMainWindow(process.Id);
        }

        private void OnProcessExited(object sender, EventArgs e)
        {
            if (executorFinished != null)
            {
                executorFinished();
            }

            if (process != null)
            {
                process.Exited -= OnProcessExited;
                process.Dispose();
                process = null;
            }

            if (syncronizingObject != null)
            {
                syncronizingObject.Dispose();
                syncronizingObject = null;
            }
        }
    }
}
