/*
 * Store kinds numbered 1 to 7, with no 0 member.
 */
namespace QuavoRo.DTO
{
	public enum StoreType : int
	{
		Web = 1,
        Mobile = 2,
        Ecommerce = 3,
        Apparel = 4,
        Regular = 5,
        Delivery = 6,
        NetSuite = 7
	}
}
