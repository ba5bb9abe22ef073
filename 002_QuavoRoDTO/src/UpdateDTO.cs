/*
 * App update info: availability, whether required, and a URL.
 */
namespace QuavoRo.DTO
{
	public class UpdateDTO
	{
		public bool IsAvailable { get; set; }

		public bool IsRequired { get; set; }

		public string Url { get; set; }
	}
}
