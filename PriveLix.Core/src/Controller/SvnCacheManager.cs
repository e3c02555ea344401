/*
 * Runs a background thread that walks the working-copy tree repeatedly and reads each .svn
 * folder's entries and format files, throttled to a byte rate. StartBoosting starts the thread,
 * and StopBoosting sets a flag that the walk and the reader check between steps, then joins the
 * thread. Statistics reset at the start of each full pass.
 */
using System;
using System.IO;
using System.Threading;

namespace Controller
{
	public class SvnCacheManager
	{
		/// <summary>
		/// The rate is in bytes per millisecond, so 20 means about 20,000 bytes per second.
		/// </summary>
		private const int defaultMaxReadingSpeed = 20;

		private readonly int maxReadingSpeed;
		private readonly string workingCopyRoot;
		private Thread thread = null;
		/// <summary>
		/// Checked by the worker between steps; once it is set, the walk returns false and the
		/// infinite loop ends.
		/// </summary>
		private bool stopping = false;
		private int totalReadBytes = 0;
		private DateTime startTime = DateTime.Now;

		public SvnCacheManager(string workingCopyRoot, int maxReadingSpeed)
		{
			this.workingCopyRoot = workingCopyRoot;
			this.maxReadingSpeed = maxReadingSpeed;
		}

		public SvnCacheManager(string workingCopyRoot) : this(workingCopyRoot, defaultMaxReadingSpeed)
		{
		}

		public void StartBoosting()
		{
			stopping = false;
			thread = new Thread(new ThreadStart(ReadSvnFilesInfinitely));
			thread.Name = "Subversion boosting";
			thread.IsBackground = true;
			thread.Start();
		}

		public void StopBoosting()
		{
			StopReading();
			// Requires StartBoosting to have run first, because thread is only assigned there.
			thread.Join();
		}

		private void ReadSvnFilesInfinitely()
		{
			ClearStatistics();

			DateTime cycleStart = DateTime.Now;
			// Each true result is one completed pass; the loop ends only when a pass stops early.
			while(ReadSvnFilesRecusively(Path.GetFullPath(workingCopyRoot)))
			{
				TimeSpan passedTime = DateTime.Now - cycleStart;
				Console.WriteLine(string.Format("Full cycle time: {0} ms.", passedTime.TotalMilliseconds));

				cycleStart = DateTime.Now;
				ClearStatistics();
			}
		}

		private void ClearStatistics()
		{
			totalReadBytes = 0;
			startTime = DateTime.Now;
		}

		private bool ReadSvnFilesRecusively(string root)
		{
			if (stopping) return false;
			ReadSvnFiles(root);
			if (stopping) return false;
			foreach (string directory in Directory.GetDirectories(root))
			{
				if (!ReadSvnFilesRecusively(directory)) return false;
			}
			return true;
		}

		private void ReadSvnFiles(string root)
		{
			string svnFolder = Path.Combine(root, ".svn");
			if (System.IO.Directory.Exists(svnFolder))
			{
				string entriesFileName = Path.Combine(svnFolder, "entries");
				ReadFile(entriesFileName);

				string formatFileName = Path.Combine(svnFolder, "format");
				ReadFile(formatFileName);
			}
		}

		private void ReadFile(string fileName)
		{
			try
			{
				using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				{
					using (BinaryReader reader = new BinaryReader(fileStream))
					{
						int readBytes = 0;
						do
						{
							// Reads in 16 KB chunks. ReadBytes returns an empty array at end of
							// file, which ends the loop.
							if (stopping) return;
							byte[] bytes = reader.ReadBytes(16384);
							readBytes = bytes.Length;

							totalReadBytes += readBytes;
							if (stopping) return;

							int sleepInterval = CalculateSleepInterval();
							// Sleeps only when more than 100 ms ahead of the allowed rate. For
							// example, 16384 bytes at 20 bytes/ms should take 819 ms; if 200 ms
							// have passed, the thread sleeps about 619 ms.
							if (sleepInterval > 100)
							{
								Sleep(sleepInterval);
							}
						}
						while (readBytes > 0);
					}
				}
			}
			catch (Exception)
			{
				// Just ignore any exceptions.
			}
		}

		private int CalculateSleepInterval()
		{
			// Integer division converts bytes read into the milliseconds they are allowed to take.
			int passedMilliseconds = totalReadBytes / maxReadingSpeed;
			DateTime expectedTime = startTime + new TimeSpan(0, 0, 0, 0, passedMilliseconds);
			DateTime now = DateTime.Now;
			if (now < expectedTime)
				return (int)((expectedTime - now).TotalMilliseconds);
			else
				return 0;
		}

		private void Sleep(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}

		private void StopReading()
		{
			stopping = true;
		}
	}
}
