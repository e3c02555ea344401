using System.IO;
using ManagedSVN;
using PriveLix.Core;
using Xunit;
using P = PriveLix.Subversion;

namespace PriveLix.Tests
{
    // Rules the newer PriveLix.Core classes rest on: the output-pane wording of worker notifications in both client
    // generations, and the working-copy root set the newer commands read.
    public class NewerCoreTests
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "wc");

        private static P.WcNotify Notify(NotifyAction action, string relativePath, NotifyState content = NotifyState.Unchanged, long revision = 7)
        {
            return new P.WcNotify(Path.Combine(Root, relativePath), null, action, SvnNodeKind.File, null, content, NotifyState.Unchanged, revision);
        }

        [Fact]
        public void Subversion_notifications_read_like_ManagedSVN_ones_and_get_solution_words_them_as_a_checkout()
        {
            var builder = new NotifyMessageBuilder();
            string file = Path.Combine("sub", "f.txt");

            Assert.Equal(file + " : updated", builder.GetMessage(Root, Notify(NotifyAction.UpdateUpdate, file, NotifyState.Changed)));
            Assert.Equal(file + " : added", builder.GetMessage(Root, Notify(NotifyAction.CommitAdded, file)));
            Assert.Equal("Update external : ext", builder.GetMessage(Root, Notify(NotifyAction.UpdateExternal, "ext")));
            Assert.Equal("Completed ext at revision 7.", builder.GetMessage(Root, Notify(NotifyAction.UpdateCompleted, "ext")));
            Assert.Equal("Completed at revision 7.", builder.GetMessage(Root, Notify(NotifyAction.UpdateCompleted, ".")));

            var getSolution = new GetSolutionNotifyMessageBuilder();
            Assert.Equal("Checking out external : ext", getSolution.GetMessage(Root, Notify(NotifyAction.UpdateExternal, "ext")));
            Assert.Equal(string.Format("Checking out '{0}'...", Path.Combine(Root, "sub")), getSolution.GetMessage(Root, Notify(NotifyAction.UpdateStarted, "sub")));
        }

        [Fact]
        public void Root_set_finds_the_deepest_root_and_the_newest_known_format()
        {
            string inner = Path.Combine(Root, "lib");
            var primary = new WcRootSet.WcRoot(Root, () => new P.WcRootInfo(Root, false, P.WcFormat.Format31));
            var nested = new WcRootSet.WcRoot(inner, () => new P.WcRootInfo(inner, false, P.WcFormat.Format32));
            var unknown = new WcRootSet.WcRoot(Path.Combine(Path.GetTempPath(), "other"), () => null);
            var roots = new WcRootSet(primary, new[] { nested, unknown });

            Assert.Equal(inner, roots.FindRootPath(Path.Combine(inner, "a.cs")));
            Assert.Equal(Root, roots.FindRootPath(Path.Combine(Root, "b.cs")));
            Assert.Null(roots.FindRootPath(Path.Combine(Path.GetTempPath(), "elsewhere", "c.cs")));
            Assert.True(roots.Contains(inner));
            Assert.False(roots.Contains(Path.Combine(inner, "a.cs")));
            Assert.Equal(P.WcFormat.Format32, roots.MaxWCFormat);
            Assert.Null(WcRootSet.Empty.MaxWCFormat);
            Assert.Null(WcRootSet.Empty.PrimaryRootPath);
        }
    }
}
