using QuavoRo.DTO;

namespace QuavoRo.Network
{
    /// <summary>
    /// Outcome of a RestRequest. ResponseStatus is Completed whenever an answer arrived, whatever
    /// its HTTP status; Data is the body, which carries ErrorCode and Message on a refusal too.
    /// </summary>
    public class RestResponse<T>
    {
        public RestResponseStatus ResponseStatus { get; set; }

        public T Data { get; set; }

        public bool IsSuccessStatusCode { get; set; }

        private string _message;

        /// <summary>
        /// The body's Message, or the transport error's text when no answer arrived.
        /// </summary>
        public string Message
        {
            get { return Data is BaseResponse response ? response.Message : _message; }
            set { _message = value; }
        }
    }
}
