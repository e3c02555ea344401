/*
 * Supplies command targets from paths given up front. One provider wraps a single path with the
 * caller's kind, and the other turns each path in an array into a File target.
 */
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class PathCommandTargetProvider : ICommandTargetProvider
	{
		private readonly Target target;

		public PathCommandTargetProvider(string path, TargetKind kind)
		{
			// Built once, so each GetTargets call returns this same Target instance in a fresh
			// one-element array.
			target = new Target(path, kind, false);
		}

		public Target[] GetTargets()
		{
			return new Target[] {target};
		}
	}

    public class ParticularTargetsProvider : ICommandTargetProvider
    {
        private string[] targetPaths;

        public ParticularTargetsProvider(string[] targetPaths)
        {
            this.targetPaths = targetPaths;
        }

        public Target[] GetTargets()
		{
            var targets = new Target[targetPaths.Length];
            for (int i = 0; i < targetPaths.Length; i++)
                targets[i] = new Target(targetPaths[i], TargetKind.File, false);
		    return targets;
		}
    }
}
