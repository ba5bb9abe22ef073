/*
 * Numbered error reasons for replies. The numbers skip values such as 2, 6–10 and 12–19, and code
 * that keeps them as ints, like BaseResponse.ErrorCode, relies on every member keeping its number.
 */
namespace QuavoRo.DTO
{
	public enum ErrorCode : int
	{
		Generic = 1,
		InvalidEmail = 3,
        InvalidMobilNumber = 4,

		InvalidActivationCode = 5,
		EmailAlreadyRegistered = 11,

		InvalidCredentials = 20,
		InvalidSession = 21,
		InvalidCart = 22,

		InvalidStoreCode = 24,

		Closed = 30,

		OutOfStock = 36,
		InvalidCouponCode = 37,

		CreditCardPaymentFailed = 40,
	}
}
