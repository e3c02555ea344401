/*
 * The two status icon styles the options dialog offers and previews.
 */
namespace UserInterface
{
	public enum StatusIconsStyle
	{
		TrafficLights, 
		HighContrast
	} 
}
