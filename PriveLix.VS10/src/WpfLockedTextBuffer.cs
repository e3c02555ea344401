using System.Threading;
using PriveLix.VS.Interface;
using Marker = PriveLix.VS.Interface.Marker;

namespace PriveLix.VS10
{
	/// <summary>
	/// Contains WPF specific functions.
	/// Used to set the text buffer's markers from a background thread.
	/// </summary>
	public class WpfLockedTextBuffer : PriveLix.VS.AbstractLockedTextBuffer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WpfLockedTextBuffer"/> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="mainThread">The main thread.</param>
		public WpfLockedTextBuffer(PriveLix.VS.AbstractTextBuffer owner, Thread mainThread)
			: base(owner, mainThread)
		{
		}

		/// <summary>
		/// Gets the encoding of the buffer
		/// </summary>
		/// <returns>The encoding of the buffer</returns>
		public override System.Text.Encoding GetEncoding()
		{
			return Owner.GetEncoding();
		}

		/// <summary>
		/// Sets the text markers.
		/// </summary>
		/// <param name="markers">The markers to set.</param>
		protected override void DoSetMarkers(Marker[] markers)
		{
			this.ClearMarkers();
			this.Owner.SetMarkers(markers);
			
		}

		/// <summary>
		/// Sets the incremental markers.
		/// </summary>
		/// <param name="markers">The markers to set.</param>
		protected override void DoSetIncrementalMarkers(Marker[] markers)
		{
			this.ClearIncrementalMarkers();
			this.Owner.SetIncrementalMarkers(markers);
		}

		/// <summary>
		/// Clears all the markers.
		/// </summary>
		private void ClearMarkers()
		{
		    this.Owner.SetMarkers(new Marker[0]);
			Owner.SetIncrementalMarkers(new Marker[0]);
		}

		/// <summary>
		/// Clears the incremental markers.
		/// </summary>
		private void ClearIncrementalMarkers()
		{
            Owner.SetIncrementalMarkers(new Marker[0]);
		}

		/// <summary>
		/// Gets the owner.
		/// </summary>
		/// <value>The owner.</value>
		private new WpfTextBuffer Owner
		{
			get { return (WpfTextBuffer)base.Owner; }
		}
	}
}
