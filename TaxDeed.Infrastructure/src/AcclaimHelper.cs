/*
 * Builds a client of the IeRecordServiceClient type for an endpoint string, choosing transport
 * security when the address uses HTTPS. The single static method sets up a basic HTTP binding with
 * five-minute timeouts and all size and reader limits raised to int.MaxValue. It then constructs
 * the client, retrying construction when it throws. Nothing is kept between calls, so each call
 * returns a new client.
 */
using System;
using System.ServiceModel;
using TaxDeed.AcclaimService; 

namespace TaxDeed.Infrastructure.Repositories
{
    public class AcclaimHelper
    {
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
            // Each of the four timeouts is TimeSpan(0, 5, 0), which is five minutes.
            basicHttpBinding.CloseTimeout = new TimeSpan(0, 5, 0);
            basicHttpBinding.OpenTimeout = new TimeSpan(0, 5, 0);
            basicHttpBinding.ReceiveTimeout = new TimeSpan(0, 5, 0);
            basicHttpBinding.SendTimeout = new TimeSpan(0, 5, 0);
            // Setting them to int.MaxValue effectively removes the size and reader quota limits
            // for large recording payloads.
            basicHttpBinding.MaxBufferPoolSize = int.MaxValue;
            basicHttpBinding.MaxBufferSize = int.MaxValue;
            basicHttpBinding.MaxReceivedMessageSize = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxDepth = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxStringContentLength = int.MaxValue;

            int retryCount = 0;
            // There are at most four attempts with no pause between them: the fourth failure
            // raises retryCount to 4, above 3, and throws a new exception with the last message
            // and the original as its inner exception.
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
