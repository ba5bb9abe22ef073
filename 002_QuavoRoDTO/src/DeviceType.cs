/*
 * Device platforms stored in one byte, numbered 1 and 2.
 */
namespace QuavoRo.DTO
{
	public enum DeviceType : byte
	{
        iPhone = 1,
		Android = 2
	}
}
