/*
 * Store preview: the StoreDTO plus logo, header logo and two splash image strings.
 */
namespace QuavoRo.DTO
{
	public class StorePreviewDTO
	{
		public StoreDTO Store { get; set; }

		public string Logo { get; set; }

		public string LogoHeader { get; set; }

		public string Splash { get; set; }

		public string SplashTall { get; set; }
	}
}
