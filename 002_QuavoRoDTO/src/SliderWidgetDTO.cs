using System.Collections.Generic;

namespace QuavoRo.DTO
{
	/// <summary>
	/// Image carousel; AutoDelay is the wait between slides when AutoStart is on.
	/// </summary>
	public class SliderWidgetDTO
	{
		public int Width { get; set; }

		public int Height { get; set; }

		public bool AutoStart { get; set; }

		public int AutoDelay { get; set; }

		public List<SliderWidgetImageDTO> Images { get; set; }
	}
}
