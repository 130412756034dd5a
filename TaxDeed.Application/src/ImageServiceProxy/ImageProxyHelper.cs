/*
 * Builds a client for the IFileAccess file service at a given endpoint, configured over basic HTTP
 * for large file transfers.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace TaxDeed.Application.ImageServiceProxy
{
    public static class ImageProxyHelper
    {
        public static IFileAccess GetImageService(string endPoint)
        {
            // An endpoint starting with https, in any letter case, gets transport security and
            // others use plain HTTP; both branches create a BasicHttpBinding, so the casts below
            // always succeed.
            Binding binding = endPoint.ToUpper().StartsWith("HTTPS")?new BasicHttpBinding(BasicHttpSecurityMode.Transport):new BasicHttpBinding() ;
            EndpointAddress address = new EndpointAddress(endPoint);
            // Five-minute timeouts and size quotas raised to Int32.MaxValue let large files pass
            // without hitting the default limits.
            binding.CloseTimeout = new TimeSpan(0, 5, 0);
            binding.OpenTimeout = new TimeSpan(0, 5, 0);
            binding.ReceiveTimeout = new TimeSpan(0, 5, 0);
            binding.SendTimeout = new TimeSpan(0, 5, 0);
            (binding as BasicHttpBinding).MaxBufferPoolSize = Int32.MaxValue;
            (binding as BasicHttpBinding).MaxBufferSize = Int32.MaxValue;
            (binding as BasicHttpBinding).MaxReceivedMessageSize = Int32.MaxValue;
            (binding as BasicHttpBinding).ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            (binding as BasicHttpBinding).ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            (binding as BasicHttpBinding).ReaderQuotas.MaxDepth = Int32.MaxValue;
            (binding as BasicHttpBinding).ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
            (binding as BasicHttpBinding).ReaderQuotas.MaxStringContentLength = Int32.MaxValue;

            return new FileAccessClient(binding, address);
        }
    }
}
