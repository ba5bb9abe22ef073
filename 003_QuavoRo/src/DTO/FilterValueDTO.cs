/*
 * Holds one selectable filter option: its ID, name and selection state.
 */
namespace QuavoRo.DTO
{
	public class FilterValueDTO
	{
		public string ID { get; set; }
		public string Name { get; set; }
		public bool Selected { get; set; }
	}
}
