/*
 * Runs one external program with a fixed argument string and cleans up when it exits. Start builds
 * the Process, attaches OnProcessExited and routes that event through a hidden Control created on
 * the starting thread. The exit handler calls the optional callback, then disposes and clears both
 * the process and the control. TryFocus and WaitForExitAsync read the shared process field and
 * treat null as not running.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PriveLix.Utils;
using PriveLix.VS.Interop;

namespace PriveLix.TSVN
{
    public class TortoiseExecutor : ITortoiseExecutor, ITortoiseSvnProcess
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

        public ITortoiseSvnProcess Start()
        {
            Start(null);
            return this;
        }

        public void Start(TortoiseExecutorFinishedDelegate executorFinished)
        {
            this.executorFinished = executorFinished;
            
            // CreateControl gives the control a window handle, so Process can raise Exited on the
            // thread that called Start.
            syncronizingObject = new Control();
            syncronizingObject.CreateControl();
            
            process = new Process();
            process.StartInfo.FileName = exePath;
            process.StartInfo.Arguments = arguments;
            process.Exited += new EventHandler(OnProcessExited);
            process.SynchronizingObject = syncronizingObject;
            // Without this, Exited is never raised, so neither the callback nor the cleanup would
            // run.
            process.EnableRaisingEvents = true;

            process.Start();
        }

        public bool TryFocus()
        {
            return process != null && WindowsUtils.TryFocusMainWindow(process.Id);
        }

        public Task WaitForExitAsync(CancellationToken cancellationToken)
        {
            // The local copy keeps the exit handler from nulling the field between the check and
            // the call. Before Start, or after cleanup, this returns an already completed task.
            Process started = process;
            return started == null ? Task.FromResult(0) : started.WaitForExitAsync(cancellationToken: cancellationToken);
        }

        private void OnProcessExited(object sender, EventArgs e)
        {
            // The callback runs before disposal, so TryFocus still sees the process inside it.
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
