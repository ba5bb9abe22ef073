/*
 * Country entry with ID, display name and a separate code string.
 */
namespace QuavoRo.DTO
{
	public class CountryDTO
	{
		public string ID { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }
	}
}
