/*
 * Widget link target naming a category, its display name and whether it has children.
 */
namespace QuavoRo.DTO
{
	public class CategoryWidgetLinkDTO
	{
		public string CategoryID { get; set; }

		public bool HasChild { get; set; }

		public string Name { get; set; }
	}
}
