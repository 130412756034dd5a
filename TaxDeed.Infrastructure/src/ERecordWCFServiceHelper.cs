using System;  
using System.ServiceModel;
using TaxDeed.Infrastructure.Repositories;

namespace TaxDeed.Infrastructure.Repositories
{
    public class ERecordWCFServiceHelper
    {
        /// <summary>
        /// Builds a client for the given endpoint. The endpoint must be non-null and form a valid
        /// absolute URI.
        /// </summary>
        public static ERecordWCFServiceClient GetERecordWCFServiceClient(string endpoint)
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
            // All four timeouts are five minutes.
            basicHttpBinding.CloseTimeout = new TimeSpan(0, 5, 0);
            basicHttpBinding.OpenTimeout = new TimeSpan(0, 5, 0);
            basicHttpBinding.ReceiveTimeout = new TimeSpan(0, 5, 0);
            basicHttpBinding.SendTimeout = new TimeSpan(0, 5, 0);
            // 2147483647 is int.MaxValue, so message size and reader quota limits are effectively
            // lifted for large documents.
            basicHttpBinding.MaxBufferPoolSize = 2147483647;
            basicHttpBinding.MaxBufferSize = 2147483647;
            basicHttpBinding.MaxReceivedMessageSize = 2147483647;
            basicHttpBinding.ReaderQuotas.MaxArrayLength = 2147483647;
            basicHttpBinding.ReaderQuotas.MaxBytesPerRead = 2147483647;
            basicHttpBinding.ReaderQuotas.MaxDepth = 2147483647;
            basicHttpBinding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxStringContentLength = 2147483647;

            // Construction is tried up to four times. The fourth failure is rethrown wrapped, with
            // the original as the inner exception.
            int retryCount = 0;
            while (true)
            {
                try
                {
                    return new ERecordWCFServiceClient(basicHttpBinding, endpointAd);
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
