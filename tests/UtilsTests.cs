/*
 * Exercises helpers from PriveLix.Utils. The token diff is tested with a pluggable comparer, and
 * ObjectPool with its reuse limit and the difference between releasing and disposing a handle.
 * ChildProcess is tested piping binary data through /bin/cat, and a WaitForExitAsync extension
 * with a timeout. The process tests start Unix binaries, so /bin/cat and /bin/sleep must exist.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PriveLix.Utils;
using PriveLix.Utils.DiffEngine;
using Xunit;

namespace PriveLix.Tests
{
    public class UtilsTests
    {
        /// <summary>
        /// Ignores case, so "A" matches "a"; GetHashCode upper-cases the text to stay consistent
        /// with Equals.
        /// </summary>
        private sealed class CaseInsensitive : IDiffTokenComparer<string>
        {
            public bool Equals(string x, string y) => string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
            public int GetHashCode(string obj) => obj.ToUpperInvariant().GetHashCode();
        }

        [Fact]
        public void Diff_gives_common_and_modified_chunks_for_a_change_an_insert_and_a_delete()
        {
            var original = new[] { "a", "b", "c", "d", "e" };
            var modified = new[] { "A", "x", "c", "d", "y" , "z" };

            // Trace: a and A are common (0,1); b against x is one changed line at index 1; c and d
            // are common (2,2 on both sides); e against y and z is one line replaced by two at
            // index 4.
            var chunks = Diff.GetDiff(original, modified, new CaseInsensitive())
                .Select(c => (c.Type, c.OriginalStart, c.OriginalLength, c.ModifiedStart, c.ModifiedLength));

            Assert.Equal(new[]
            {
                (DiffChunkType.Common, 0, 1, 0, 1),
                (DiffChunkType.Modified, 1, 1, 1, 1),
                (DiffChunkType.Common, 2, 2, 2, 2),
                (DiffChunkType.Modified, 4, 1, 4, 2),
            }, chunks);

            // A pure deletion is a Modified chunk with zero modified length: b at original index 1
            // maps to an empty run at modified index 1.
            var deletion = Diff.GetDiff(new[] { "a", "b", "c" }, new[] { "a", "c" }, new CaseInsensitive());
            Assert.Equal((DiffChunkType.Modified, 1, 1, 1, 0),
                (deletion[1].Type, deletion[1].OriginalStart, deletion[1].OriginalLength, deletion[1].ModifiedStart, deletion[1].ModifiedLength));
        }

        /// <summary>
        /// Records in order every call the pool makes to its traits.
        /// </summary>
        private sealed class CountingTraits : IObjectPoolTraits<object>
        {
            public readonly List<string> Events = new List<string>();
            public object Create() { Events.Add("create"); return new object(); }
            public void Close(object obj) => Events.Add("close");
            public void Terminate(object obj) => Events.Add("terminate");
        }

        [Fact]
        public void Pool_reuses_a_released_object_until_its_reuse_limit()
        {
            var traits = new CountingTraits();
            // Trace: the first Acquire creates the object and the second gets it back after
            // Release; after that second use the third Acquire has to create a new one. The events
            // show each object created once and closed once, with no termination.
            var pool = new ObjectPool<object>(traits) { ReuseLimit = 2 };

            var first = pool.Acquire();
            var obj = first.Obj;
            first.Release();
            // Disposing a handle after Release does not terminate its object, because the next
            // Acquire still returns it.
            first.Dispose();
            var second = pool.Acquire();
            Assert.Same(obj, second.Obj);
            second.Release();

            var third = pool.Acquire();
            Assert.NotSame(obj, third.Obj);
            third.Release();
            pool.Deactivate();
            Assert.Equal(new[] { "create", "close", "create", "close" }, traits.Events);
        }

        [Fact]
        public void Pool_terminates_an_object_whose_handle_is_disposed_without_release()
        {
            var traits = new CountingTraits();
            var pool = new ObjectPool<object>(traits);

            object obj;
            // Disposing without Release terminates the object instead of returning it to the pool,
            // so the next Acquire creates another.
            using (var handle = pool.Acquire())
                obj = handle.Obj;

            Assert.NotSame(obj, pool.Acquire().Obj);
            Assert.Equal(new[] { "create", "terminate", "create" }, traits.Events);
        }

        [Fact]
        public void ChildProcess_round_trip_through_its_pipes()
        {
            using (var child = new ChildProcess())
            {
                // cat copies stdin to stdout, so whatever is written comes back unchanged.
                child.Start("/bin/cat", "", Path.GetTempPath());
                var writer = new BinaryWriter(child.StdIn);
                var reader = new BinaryReader(new BufferedStream(child.StdOut, 4096));

                writer.Write(42);
                // BinaryWriter writes a length prefix and UTF-8 bytes, so "é" comes back only if
                // the pipes pass bytes through untouched.
                writer.Write("héllo");
                writer.Flush();
                Assert.Equal(42, reader.ReadInt32());
                Assert.Equal("héllo", reader.ReadString());
                Assert.False(child.HasExited);
                Assert.InRange(child.GetStartTime(), DateTime.Now.AddMinutes(-1), DateTime.Now);

                // Closing stdin ends cat's input; cat then exits and stdout reaches end of stream,
                // which PeekChar reports as -1.
                child.StdIn.Close();
                Assert.Equal(-1, reader.PeekChar());
                // Polls for up to 100 × 50 ms, about five seconds, before reading the exit code.
                for (var i = 0; i < 100 && !child.HasExited; i++)
                    Thread.Sleep(50);
                Assert.Equal(0, child.ExitCode);
            }
        }

        [Fact]
        public void WaitForExitAsync_completes_when_the_process_exits_and_cancels_otherwise()
        {
            using (var sleep = Process.Start(new ProcessStartInfo("/bin/sleep", "0.3") { UseShellExecute = false }))
            {
                // A 0.3 s sleep ends well within the 5000 ms limit, so the task completes
                // normally.
                Assert.True(sleep.WaitForExitAsync(5000).Wait(10000));
                Assert.True(sleep.HasExited);
            }

            using (var sleep = Process.Start(new ProcessStartInfo("/bin/sleep", "5") { UseShellExecute = false }))
            {
                // 200 ms is shorter than the 5 s sleep, so the task ends canceled, and Wait wraps
                // that in an AggregateException.
                var wait = sleep.WaitForExitAsync(200);
                Assert.Throws<AggregateException>(() => wait.Wait(10000));
                Assert.True(wait.IsCanceled);
                // Kills the sleep so it does not outlive the test.
                sleep.Kill();
            }
        }
    }
}
