/*
 * Image carousel settings: the overall size, the per-image size, autoplay start and delay, images,
 * padding, corner radius and an indicator toggle.
 */
using System.Collections.Generic;

namespace QuavoRo.DTO
{
	public class SliderWidgetDTO
	{
		public int Width { get; set; }

		public int Height { get; set; }

		public bool AutoStart { get; set; }

		public int AutoDelay { get; set; }

		public List<SliderWidgetImageDTO> Images { get; set; }

		public int ImagesWidth { get; set; }

		public int ImagesHeight { get; set; }

		/// <summary>
		/// How many images show at once, e.g. 1, 1.5 or 2.
		/// </summary>
		public decimal VisibleElement { get; set; }

		public int Padding { get; set; }

		public int CornerRadius { get; set; }

		public bool ShowIndicator { get; set; }
	}
}
