/*
 * Widget kinds numbered 1 to 5, matching WidgetDTO's widget properties.
 */
namespace QuavoRo.DTO
{
	public enum WidgetType : int
	{
		Slider = 1,
		Image = 2,
		CategoryList = 3,
		ProductList = 4,
		CategoryIcon = 5
	}
}
