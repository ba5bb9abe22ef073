/*
 * List sort orders; Default is 0, the value an unset int field holds.
 */
namespace QuavoRo.DTO
{
	public enum ProductListSortOrderType : int
	{
        Default = 0,
        NameAsc = 1,
        NameDesc = 2,
        PriceAsc = 3,
        PriceDesc = 4
	}
}
