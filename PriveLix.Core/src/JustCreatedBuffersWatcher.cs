/*
 * Marks newly created text buffers so the first invalidation check for each returns true once and
 * clears the mark.
 */
using System.Collections;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class JustCreatedBuffersWatcher
	{
		public void OnBufferCreated(ITextBuffer buffer)
		{
			justCreated[buffer] = 0;
		}

		public bool IsFirstInvalidation(ITextBuffer buffer)
		{
			if (justCreated.ContainsKey(buffer))
			{
				justCreated.Remove(buffer);
				return true;
			}
			return false;
		}

		Hashtable justCreated = new Hashtable();
	}
}
