/*
 * Input kinds for custom fields, numbered 1 to 6 with none at 0.
 */
namespace QuavoRo.DTO
{
	public enum CustomFieldType : int
	{
		SingleLineText = 1,
        Numeric = 2,
		MultiLineText = 3,
        Dropdown = 4,
        Checkbox = 5,
		File = 6
	}
}
