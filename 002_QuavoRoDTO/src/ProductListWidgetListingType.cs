/*
 * Product list layouts: horizontal (1) or grid (2).
 */
namespace QuavoRo.DTO
{
	public enum ProductListWidgetListingType : int
	{
		Horizontal = 1,
		Grid = 2
	}
}
