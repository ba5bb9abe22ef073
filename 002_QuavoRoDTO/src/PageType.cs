/*
 * Page kinds: an external URL (1) or inline content (2).
 */
namespace QuavoRo.DTO
{
	public enum PageType : int
	{
		Url = 1,
		Content = 2
	}
}
