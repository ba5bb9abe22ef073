/*
 * Language entry with code and display name.
 */
namespace QuavoRo.DTO
{
	public class LanguageDTO
	{
		public string Code { get; set; }

		public string Name { get; set; }
	}
}
