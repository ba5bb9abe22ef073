/*
 * Registration reply adding session token and customer. CustomerStatus here is a byte, not the
 * CustomerStatus enum LoginResponse uses, so it needs a cast to compare.
 */
namespace QuavoRo.DTO
{
    public class RegisterResponse : BaseResponse
    {
        public byte CustomerStatus { get; set; }

        public string SessionToken { get; set; }

        public CustomerDTO Customer { get; set; }

        public RegisterResponse() { }

        public RegisterResponse(int errorCode, string message = null) : base(errorCode, message)
        {
        }
    }
}
