/*
 * Creates an ERecordWCFServiceClient for a given address over basic HTTP, with transport security
 * only for HTTPS addresses. The binding gets five-minute open, close, send and receive timeouts
 * and unbounded message and reader quotas. Client construction is retried on exceptions before the
 * error is passed on. No state survives between calls.
 */
using System;  
using System.ServiceModel;
using TaxDeed.Infrastructure.Repositories;

namespace TaxDeed.Infrastructure.Repositories
{
    public class ERecordWCFServiceHelper
    {
        public static ERecordWCFServiceClient GetERecordWCFServiceClient(string endpoint)
        {
            BasicHttpBinding basicHttpBinding = null;
            bool isHTTPS = endpoint.ToLower().Contains("https://");
            if (isHTTPS)
            {
                // Transport mode secures the channel with TLS; plain HTTP addresses get the
                // default binding with no security.
                basicHttpBinding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
            }
            else
            {
                basicHttpBinding = new BasicHttpBinding();
            }
            EndpointAddress endpointAd = new EndpointAddress(endpoint);
            basicHttpBinding.CloseTimeout = new TimeSpan(0, 5, 0);
            basicHttpBinding.OpenTimeout = new TimeSpan(0, 5, 0);
            basicHttpBinding.ReceiveTimeout = new TimeSpan(0, 5, 0);
            basicHttpBinding.SendTimeout = new TimeSpan(0, 5, 0);
            // Setting them to int.MaxValue effectively lifts the message size and reader quota limits
            // for large documents.
            basicHttpBinding.MaxBufferPoolSize = int.MaxValue;
            basicHttpBinding.MaxBufferSize = int.MaxValue;
            basicHttpBinding.MaxReceivedMessageSize = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxDepth = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxStringContentLength = int.MaxValue;

            int retryCount = 0;
            // The first attempt plus three retries gives four tries in total, run back to back;
            // when the fourth throws, retryCount is 4, so the error is rethrown, wrapped with its
            // message and the original as inner exception.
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
