/*
 * Promotion entry with ID, name and description.
 */
namespace QuavoRo.DTO
{
	public class PromotionDTO
	{
		public string ID { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }
	}
}
