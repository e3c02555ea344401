using System.Windows.Media;
using PriveLix.VS;

namespace PriveLix.VS
{
	/// <summary>
	/// Provides colors for different margin icons.
	/// </summary>
	internal class ColorProvider
	{
		/// <summary>
		/// Converts System.Drawing.Color to System.Windows.Media.Color
		/// </summary>
		private static Color ToMediaColor(System.Drawing.Color dc)
		{
			return Color.FromArgb(dc.A, dc.R, dc.G, dc.B);
		}

		/// <summary>
		/// Gets the color of the added marker.
		/// </summary>
		/// <value>The color of the added marker.</value>
		public Color AddedMarker
		{
			get
			{
				return ToMediaColor(DefaultMarkerColors.LineAdded);
			}
		}

		/// <summary>
		/// Gets the color of the changed marker.
		/// </summary>
		/// <value>The color of the changed marker.</value>
		public Color ChangedMarker
		{
			get
			{
				return ToMediaColor(DefaultMarkerColors.LineChanged);
			}
		}

		/// <summary>
		/// Gets the color of the deleted marker.
		/// </summary>
		/// <value>The color of the deleted marker.</value>
		public Color DeletedMarker
		{
			get
			{
				return ToMediaColor(DefaultMarkerColors.LineDeleted);
			}
		}

		public Color IncrementalMarker
		{
			get
			{
				return ToMediaColor(DefaultMarkerColors.Incremental);
			}
		}
	}
}
