/*
 * Store reply adding store, update info and customer; its ushort constructor limits codes to
 * 0–65535.
 */
namespace QuavoRo.DTO
{
	public class StoreResponse : BaseResponse
	{
		public StoreDTO Store { get; set; }

		public UpdateDTO Update { get; set; }

		public CustomerDTO Customer { get; set; }

		public StoreResponse()
		{
		}

		public StoreResponse(ushort errorCode, string message = null) : base(errorCode, message)
		{
		}
	}
}
