/*
 * Base for every add-in command: it keeps the CommandContext given at construction, through which
 * subclasses reach the editor, the TortoiseSvn integration and the logger, and it requires an
 * Exec; GetStatus decides whether the command can run.
 */
namespace VisualStudioIntegration
{
    public abstract class VisualStudioCommand
    {
        // ----------------- Data --------------------------
        private CommandContext context;

        // -------------------- Commands -----------------
        public abstract void Exec();

        // ------------------ Properties -----------------
        public CommandContext Context
        {
            get { return context; }
        }

        public VisualStudioCommand(CommandContext ctx)
        {
            this.context = ctx;
        }

        public virtual CommandStatus GetStatus()
        {
            // Default rule is disabled while no solution is open; every command shown here
            // overrides it.
            if (!Context.VisualStudio.IsSolutionOpen())
            {
                return CommandStatus.Disabled;
            }

            return CommandStatus.Enabled;
        }
    }
}
