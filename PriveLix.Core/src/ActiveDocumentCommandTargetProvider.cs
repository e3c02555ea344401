using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	/// <summary>
	/// Implementation of command target provider that uses active document for command target.
	/// </summary>
	public class ActiveDocumentCommandTargetProvider : ICommandTargetProvider
	{
		private readonly CommandContext ctx;
		private readonly IInternalDiffController diffController;

		/// <summary>
		/// Construct an new instance of this <c>ActiveDocumentCommandTargetProvider</c>.
		/// </summary>
		public ActiveDocumentCommandTargetProvider( CommandContext ctx, IInternalDiffController diffController )
		{
			this.ctx = ctx;
			this.diffController = diffController;
		}

		/// <inerhitdoc />
		public Target[] GetTargets()
		{
			IWindowFrame windowFrame = ctx.VisualStudio.GetActiveDocumentFrame();
			if( windowFrame == null )
				return new Target[ 0 ];

			return new Target[] { CreateTargetForWindowFrame( windowFrame ) };
		}

		private Target CreateTargetForWindowFrame( IWindowFrame windowFrame )
		{
			string modifiedFilePath;
			if( diffController.IsDiffWindow( windowFrame, out modifiedFilePath ) )
				return new Target( modifiedFilePath, TargetKind.File, false );

			return new Target( windowFrame.GetDocumentName(), TargetKind.File, false );
		}
	}
}
