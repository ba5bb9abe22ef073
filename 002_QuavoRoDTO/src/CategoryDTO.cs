/*
 * Category entry with name, icon, image and a flag for whether it has children.
 */
namespace QuavoRo.DTO
{
	public class CategoryDTO
	{
		public string ID { get; set; }

		public string Name { get; set; }

		public bool HasChild { get; set; }

		public string Icon { get; set; }

		public CategoryImageDTO Image { get; set; }
	}
}
