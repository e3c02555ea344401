/*
 * Schedules quick-diff marker updates for text buffers on a background worker and reports updated
 * buffers through MarkersChanged. Invalidation calls mark buffers in the updater and signal the
 * worker, which batches them until 300 ms pass without a new signal, then runs Process and
 * marshals the notification to the thread that built the manager. Connect starts the worker,
 * Disconnect stops it, and Dispose disconnects before closing the events.
 */
using System.Diagnostics;
using System.Threading;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using Timer=System.Threading.Timer;

namespace PriveLix.Core
{
	public class QuickDiffManager : IQuickDiffManager, System.IDisposable
	{
		readonly IQuickDiffUpdater quickDiffUpdater;
		System.Threading.Thread workThread;
		System.Windows.Forms.Control uiThreadControlSync;

		readonly AutoResetEvent queueNotEmpty = new AutoResetEvent(false);
		private readonly AutoResetEvent immediateUpdate = new AutoResetEvent(false);
		readonly ManualResetEvent stopThread = new ManualResetEvent(false);

		public QuickDiffManager(IQuickDiffUpdater quickDiffUpdater)
		{
			this.quickDiffUpdater = quickDiffUpdater;
			// The control is created on the constructing thread, so BeginInvoke on it later runs
			// handlers on that thread.
			uiThreadControlSync = new System.Windows.Forms.Control();
			uiThreadControlSync.CreateControl();
		}

		public void Dispose()
		{
			Disconnect();
			if (uiThreadControlSync != null)
			{
				uiThreadControlSync.Dispose();
				uiThreadControlSync = null;
			}
			queueNotEmpty.Close();
			immediateUpdate.Close();
			stopThread.Close();
		}

		public void InvalidateBuffer(ITextBuffer textBuffer)
		{
			quickDiffUpdater.InvalidateBuffer(textBuffer);
			queueNotEmpty.Set();
		}

		//----  JustCreatedBuffersWatcher  ---------

		JustCreatedBuffersWatcher justCreatedBuffersWatcher = new JustCreatedBuffersWatcher();
		/// <summary>
		/// The first invalidation after a buffer is created skips the incremental update; later
		/// ones try it and, if it succeeds, notify subscribers at once with true. A full update is
		/// queued in every case.
		/// </summary>
		public void InvalidateBuffer(ITextBuffer textBuffer, int startLine, int stopLine)
		{
			if (!justCreatedBuffersWatcher.IsFirstInvalidation(textBuffer))
			{
				bool canBeUpdatedIncremental = quickDiffUpdater.IncrementalUpdateBuffer(textBuffer, startLine, stopLine);
				if (canBeUpdatedIncremental && markersChanged != null)
				{
					markersChanged(new ITextBuffer[] { textBuffer }, true);
				}
			}

			quickDiffUpdater.InvalidateBuffer(textBuffer);
			queueNotEmpty.Set();
		}

		//----  BufferFileWatcher  ---------

		public void OnBufferCreated(ITextBuffer textBuffer)
		{
			quickDiffUpdater.InvalidateBuffer(textBuffer);
			justCreatedBuffersWatcher.OnBufferCreated(textBuffer);
			// Signals immediate processing, so a new buffer gets markers without waiting for the
			// quiet period.
			immediateUpdate.Set();
		}

		//----  MarkersChanged notifications  ---------

		private MarkersChangedEventHandler markersChanged;

		public event MarkersChangedEventHandler MarkersChanged
		{
			add
			{
				while (true)
				{
					MarkersChangedEventHandler oldValue = markersChanged;
					MarkersChangedEventHandler newValue = (MarkersChangedEventHandler)System.Delegate.Combine(oldValue, value);
					if ((MarkersChangedEventHandler)System.Threading.Interlocked.CompareExchange(ref markersChanged, newValue, oldValue) == oldValue)
						break;
				}
			}
			remove
			{
				while (true)
				{
					MarkersChangedEventHandler oldValue = markersChanged;
					MarkersChangedEventHandler newValue = (MarkersChangedEventHandler)System.Delegate.Remove(oldValue, value);
					if ((MarkersChangedEventHandler)System.Threading.Interlocked.CompareExchange(ref markersChanged, newValue, oldValue) == oldValue)
						break;
				}
			}
		}

		public Marker[] GetActualMarkers(ITextBuffer textBuffer)
		{
			return quickDiffUpdater.GetActualMarkers(textBuffer);
		}

		public Marker[] GetMarkers(ITextBuffer textBuffer)
		{
			return quickDiffUpdater.GetMarkers(textBuffer);
		}

		public Marker[] GetIncrementalMarkers(ITextBuffer textBuffer)
		{
			return quickDiffUpdater.GetIncrementalMarkers(textBuffer);
		}

		//----  Implementation  ---------

		public void Connect()
		{
			stopThread.Reset();
			workThread = new System.Threading.Thread(new ThreadStart(Work));
			workThread.IsBackground = true;
			workThread.Priority = ThreadPriority.Normal;
			workThread.Name = "QuickDiffManager.WorkThread";
			workThread.Start();
		}

		public void Disconnect()
		{
			if (workThread != null)
			{
				stopThread.Set();
				workThread.Join();
				workThread = null;
			}
		}

		void Work()
		{
			try
			{
				int tickcount = 0;
				while (true)
				{
					WaitHandle[] events = new WaitHandle[] { stopThread, queueNotEmpty, immediateUpdate };
					// Index 0 stops, 1 counts a pending invalidation, and 2 or the 300 ms timeout
					// may process. Example: signals at 0, 100 and 200 ms raise tickcount to 3; the
					// wait then times out near 500 ms and one Process call handles all of them.
					int waitResult = WaitHandle.WaitAny(events, 300, false);

					if (waitResult == 0)
					{
						return;
					}
					else if (waitResult == 1)
					{
						tickcount++;
					}
					else
					{
						// Errors in one processing round are logged and the loop continues; the
						// outer catch ends the thread.
						try
						{
							// A timeout with nothing pending does nothing; an immediate-update
							// signal processes even when tickcount is zero.
							if (tickcount > 0 || waitResult == 2)
							{
								ITextBuffer[] updated = quickDiffUpdater.Process();
								FireMarkersChanged(updated);									
								tickcount = 0;
							}
						}
						catch (System.Exception e)
						{
							Log.ReportException(e);
						}
					}
				}
			}
			catch (System.Exception e)
			{
				Log.ReportException(e);
			}
		}

		private void FireMarkersChanged(ITextBuffer[] updated)
		{
			if (markersChanged != null)
			{
				try
				{
					// Handlers run on the UI thread with false as the second argument, unlike the
					// synchronous incremental notification.
					System.IAsyncResult asyncRes = uiThreadControlSync.BeginInvoke(
						new MarkersChangedEventHandler(markersChanged), new object[] { updated, false });

					// Waiting on stopThread too lets Disconnect, which sets it and then joins this
					// thread, finish even if the UI thread never runs the invoke; EndInvoke is
					// then skipped.
					int waitResult = WaitHandle.WaitAny(new WaitHandle[] { stopThread, asyncRes.AsyncWaitHandle });
					if (waitResult == 0)
					{
						return;
					}
					else
					{
						uiThreadControlSync.EndInvoke(asyncRes);
					}
				}
				catch (System.Exception e)
				{
					Log.ReportException(e);
				}

			}
		}
	}
}
