/*
 * Login reply adding session token, customer and CustomerStatus enum. Both constructors defer
 * ErrorCode and Message to BaseResponse, and the parameterless one leaves ErrorCode at 0.
 */
namespace QuavoRo.DTO
{
    public class LoginResponse : BaseResponse
    {
        public string SessionToken { get; set; }

        public CustomerDTO Customer { get; set; }
        public CustomerStatus CustomerStatus { get; set; }

        public LoginResponse()
        {

        }

        public LoginResponse(int errorCode, string message = null) : base(errorCode, message)
        {
        }
    }
}
