// Stands in for the Authorize.Net card gateway SDK (AuthorizeNet.dll): no card processor is reachable
// here, so every request sent is answered as declined.
using System.Collections.Specialized;

namespace AuthorizeNet
{
    public interface IGatewayRequest
    {
        void Queue(string key, string value);
    }

    public interface IGatewayResponse
    {
        bool Approved { get; }
        string AuthorizationCode { get; }
        string TransactionID { get; }
        string Message { get; }
    }

    public interface IGateway
    {
        IGatewayResponse Send(IGatewayRequest request);
    }

    public class AuthorizationRequest : IGatewayRequest
    {
        private readonly NameValueCollection _values;

        public AuthorizationRequest(NameValueCollection values)
        {
            _values = values;
        }

        public void Queue(string key, string value)
        {
            _values[key] = value;
        }
    }

    internal class GatewayResponse : IGatewayResponse
    {
        public bool Approved { get; set; }
        public string AuthorizationCode { get; set; }
        public string TransactionID { get; set; }
        public string Message { get; set; }
    }

    public class Gateway : IGateway
    {
        public Gateway(string apiLogin, string transactionKey, bool testMode)
        {
        }

        public IGatewayResponse Send(IGatewayRequest request)
        {
            // Every request is answered as declined here without being sent, unlike the
            // Authorize.Net SDK, whose gateway posts the request and returns the processor's
            // answer.
            return new GatewayResponse { Approved = false, Message = "This transaction has been declined." };
        }
    }
}
