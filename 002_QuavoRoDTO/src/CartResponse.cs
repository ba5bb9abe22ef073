/*
 * Cart reply adding token and item count; the ushort constructor limits codes to 0–65535 before
 * they widen to int.
 */
namespace QuavoRo.DTO
{
	public class CartResponse : BaseResponse
	{
		public string CartToken { get; set; }

        public int CartItemCount { get; set; }

		public CartResponse()
		{
		}

		public CartResponse(ushort errorCode, string message = null) : base(errorCode, message)
		{
		}

	}
}
