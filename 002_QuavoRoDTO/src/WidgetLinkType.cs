/*
 * Widget link target kinds numbered 1 to 5, with none at 0.
 */
namespace QuavoRo.DTO
{
	public enum WidgetLinkType : int
	{
		Product = 1,
		Category = 2,
		External = 3,
        Search = 4,
        WebLink = 5
	}
}
