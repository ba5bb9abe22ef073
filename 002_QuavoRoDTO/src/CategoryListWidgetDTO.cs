/*
 * Titled list of CategoryDTO entries for a category list widget.
 */
using System.Collections.Generic;

namespace QuavoRo.DTO
{
	public class CategoryListWidgetDTO
	{
		public string Title { get; set; }

		public List<CategoryDTO> CategoryList { get; set; }
	}
}
