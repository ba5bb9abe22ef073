/*
 * Purposes for email validation, byte-sized, numbered 1 and 2.
 */
namespace QuavoRo.DTO
{
	public enum EmailValidationType : byte
	{
        Register = 1,
		LostPassword = 2
	}
}
