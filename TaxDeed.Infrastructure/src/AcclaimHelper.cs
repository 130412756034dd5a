using System;
using System.ServiceModel;
using TaxDeed.AcclaimService; 

namespace TaxDeed.Infrastructure.Repositories
{
    public class AcclaimHelper
    {
        /// <summary>
        /// Builds a client for the given endpoint. The endpoint must be non-null and form a valid
        /// absolute URI.
        /// </summary>
        public static TaxDeed.AcclaimService.IeRecordServiceClient GetAcclaimServiceClient(string endpoint)
        {
            BasicHttpBinding basicHttpBinding = null;
            bool isHTTPS = endpoint.ToLower().Contains("https://");
            if (isHTTPS)
            {
                basicHttpBinding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
            }
            else
            {
                basicHttpBinding = new BasicHttpBinding();
            }
            EndpointAddress endpointAd = new EndpointAddress(endpoint);
            // Open, close, send and receive each time out after five minutes.
            basicHttpBinding.CloseTimeout = new TimeSpan(0, 5, 0);
            basicHttpBinding.OpenTimeout = new TimeSpan(0, 5, 0);
            basicHttpBinding.ReceiveTimeout = new TimeSpan(0, 5, 0);
            basicHttpBinding.SendTimeout = new TimeSpan(0, 5, 0);
            // 2147483647 equals int.MaxValue, so size and reader quota limits are effectively
            // removed for large recording payloads.
            basicHttpBinding.MaxBufferPoolSize = 2147483647;
            basicHttpBinding.MaxBufferSize = 2147483647;
            basicHttpBinding.MaxReceivedMessageSize = 2147483647;
            basicHttpBinding.ReaderQuotas.MaxArrayLength = 2147483647;
            basicHttpBinding.ReaderQuotas.MaxBytesPerRead = 2147483647;
            basicHttpBinding.ReaderQuotas.MaxDepth = 2147483647;
            basicHttpBinding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxStringContentLength = 2147483647;

            // The client constructor is attempted up to four times. After the fourth failure the
            // error is rethrown wrapped around the original.
            int retryCount = 0;
            while (true)
            {
                try
                {
                    return new TaxDeed.AcclaimService.IeRecordServiceClient(basicHttpBinding, endpointAd);
                }
                catch (Exception ex)
                {
                    retryCount++;
                    if (retryCount > 3) throw new Exception(ex.Message, ex);
                    continue;
                }
            }
        }
    }
}
