/*
 * Common reply envelope with an int ErrorCode, which the parameterless constructor sets to 0, and
 * a Message; the generic subclass adds a typed Data payload.
 */
namespace QuavoRo.DTO
{
	public class BaseResponse
	{
		public int ErrorCode { get; set; }

		public string Message { get; set; }

		public BaseResponse()
		{
			this.ErrorCode = 0;
		}

		public BaseResponse(int errorCode, string message = null)
		{
			this.ErrorCode = errorCode;
			this.Message = message;
		}
	}

	public class BaseResponse<T> : BaseResponse
	{
		public T Data { get; set; }
	}
}
