namespace QuavoRo.DTO
{
	/// <summary>
	/// Home page widget: a WidgetType tag beside one property for each of the five WidgetType
	/// members; nothing in the class ties the tag to which property is set.
	/// </summary>
	public class WidgetDTO
	{
		public string ID { get; set; }

		public WidgetType WidgetType { get; set; }

		public SliderWidgetDTO SliderWidget { get; set; }

		public ImageWidgetDTO ImageWidget { get; set; }

		public CategoryListWidgetDTO CategoryListWidget { get; set; }

		public ProductListWidgetDTO ProductListWidget { get; set; }

		public CategoryIconWidgetDTO CategoryIconWidget { get; set; }
	}
}
