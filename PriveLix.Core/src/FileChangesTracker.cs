/*
 * Records the last-write UTC time of a set of files and later reports which of them were deleted
 * or modified since that snapshot.
 */
using System;
using System.Collections;
using System.IO;
using PriveLix.Utils;

namespace PriveLix.Core
{
	/// <summary>
	/// Allows to track file changes
	/// </summary>
	public class FileChangesTracker
	{
		Hashtable timestamps = new Hashtable();

		public void RememberFiles(string[] fileNames)
		{
			// Each call replaces the earlier snapshot, and files missing at this point are not
			// recorded, so their later creation is never reported.
			timestamps = new Hashtable(fileNames.Length);
			foreach (string fileName in fileNames)
			{
				if (File.Exists(fileName))
				{
					DateTime timestamp = File.GetLastWriteTimeUtc(fileName);
					timestamps[fileName] = timestamp;
				}
			}
		}

		public IDictionary GetChangedFiles()
		{
			Hashtable result = new Hashtable();

			foreach (DictionaryEntry entry in timestamps)
			{
				string fileName = (string) entry.Key;

				// A recorded file that is now missing is a Deletion; otherwise any timestamp
				// difference counts as a Modification.
				if (!File.Exists(fileName))
				{
					result.Add(fileName, FileUtils.FileChangeType.Deletion);
				}
				else
				{
					DateTime oldTimestamp = (DateTime) entry.Value;
					DateTime currentTimestamp = File.GetLastWriteTimeUtc(fileName);
					if (oldTimestamp != currentTimestamp)
					{
						result.Add(fileName, FileUtils.FileChangeType.Modification);
					}
				}
			}

			return result;
		}
	}
}
