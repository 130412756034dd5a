// Stands in for the redaction vendor's UWS web service client library (UwsWebServLib.dll). The vendor
// is not reachable here: a submit gets no key, a status lists no documents and a retrieve returns none.
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;

namespace UwsWebServLib.Enums
{
    public enum DocumentStatus { Idle, Locked, Ready }

    public enum DocumentAcceptance { Accept, Reject }
}

namespace UwsWebServLib.UwsObjects
{
    public class UwsDocumentObject
    {
        public UwsDocumentObject(string path, string fileType, bool attachImage) { }
    }

    public class UwsMetadataObject
    {
        public string VendorJobName { get; set; }
        public string UserId { get; set; }
        public string BatchName { get; set; }
        public string CollectionId { get; set; }
        public string DocumentCode { get; set; }
        public string DocumentObjectId { get; set; }
        public string Location { get; set; }
    }

    public class UwsBundleObject
    {
        public UwsBundleObject(UwsDocumentObject document) { }
        public UwsMetadataObject UwsMetadataObject { get; set; }
    }

    public class UwsDocumentStatusObject
    {
        public string IntellidactId { get; set; }
        public Enums.DocumentStatus Status { get; set; }
    }

    public class UwsStatusResponseObject
    {
        public List<UwsDocumentStatusObject> UwsDocumentStatuses { get; set; }
    }

    public class UwsReturnDocumentObject
    {
        public void SaveImageToFile(string fileName) { }
    }

    public class UwsRegion
    {
        public int xPosition { get; set; }
        public int yPosition { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class UwsCoordinate
    {
        public UwsRegion Region { get; set; }
    }

    public class UwsPage
    {
        public string Number { get; set; }
        public List<UwsCoordinate> Coordinates { get; set; }
    }

    public class UwsIntellidactDataObject
    {
        public bool Redacted { get; set; }
        public List<UwsPage> Pages { get; set; }
    }

    public class UwsReturnBundleObject
    {
        public List<UwsReturnDocumentObject> UwsReturnDocumentObjects { get; set; }
        public UwsIntellidactDataObject UwsIntellidactDataObject { get; set; }
    }
}

namespace UwsWebServLib
{
    public class UwsServiceInterface : IDisposable
    {
        public UwsServiceInterface(string subscriberId, string userId, string password, string endpoint, Binding binding) { }

        public string Submit(bool useValidation, UwsObjects.UwsBundleObject bundle) { return null; }

        public UwsObjects.UwsStatusResponseObject Status(string intellidactId) { return new UwsObjects.UwsStatusResponseObject(); }

        public UwsObjects.UwsReturnBundleObject Retrieve(string intellidactId) { return new UwsObjects.UwsReturnBundleObject(); }

        public void Finale(string intellidactId, Enums.DocumentAcceptance acceptance, string message) { }

        public void Dispose() { }
    }
}
