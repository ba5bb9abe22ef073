/*
 * Customer account states, numbered 1 and 2, with no 0 member.
 */
namespace QuavoRo.DTO
{
	public enum CustomerStatus : int
	{
        Active = 1,
        ActivationRequired = 2
	}
}
