/*
 * Base for host commands: it stores the context and supplies defaults, so a subclass must
 * implement only Exec.
 */
using System;
namespace PriveLix.VS.Interface{
	public abstract class VisualStudioCommand:PriveLix.Core.IVisualStudioCommand
	{
        private PriveLix.Core.CommandContext context;

		public PriveLix.Core.CommandContext Context {
            get { return context; }
		}
		
		public VisualStudioCommand(PriveLix.Core.CommandContext ctx)
		{
            context = ctx;
		}
		
	
		public abstract void Exec();
		
        /// <summary>
        /// The command is disabled whenever no solution is open. A subclass changes this only by
        /// overriding the method.
        /// </summary>
        public virtual CommandStatus GetStatus() {
            if (!Context.VisualStudio.IsSolutionOpen()) return CommandStatus.Disabled;
            return CommandStatus.Enabled;
        }
		
		/// <summary>
		/// By default a command is not latched, is licensed, and has empty text.
		/// </summary>
		public virtual bool IsLatched()
		{
			return false;
		}
		
		public virtual bool IsLicensed()
		{
			return true;
		}

		public virtual string GetText()
		{
			return String.Empty;
		}
    }
} // PriveLix.VS.Interface
