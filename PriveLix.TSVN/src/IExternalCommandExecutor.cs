/*
 * Launches an external program with an argument, optionally waiting for exit.
 */
namespace PriveLix.TSVN {
    using System.Windows.Forms;

    public interface IExternalCommandExecutor {

        void Run(string argument);

        void RunSync(string argument);

    }
}
