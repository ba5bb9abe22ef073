/*
 * Widget link target naming a product by ID and name.
 */
namespace QuavoRo.DTO
{
	public class ProductWidgetLinkDTO
	{
		public string ProductID { get; set; }

		public string Name { get; set; }
	}
}
