/*
 * One selectable value of a product option, with ID and name.
 */
namespace QuavoRo.DTO
{
	public class ProductOptionValueDTO
	{
		public string ID { get; set; }

		public string Name { get; set; }
	}
}
