/*
 * Wraps a remote UWS redaction web service to run the lifecycle of one document: Submit sends a
 * TIFF and gets back a redaction key, GetStatus polls that key, GetRedactedImage downloads the
 * result to a local folder and turns its per-page regions into annotation stamps, and FinaleImage
 * reports acceptance back. Each public method builds its own service interface through
 * GetServiceInterface from the request's provider settings and disposes it in a using block, so no
 * connection is shared between calls. The key returned by Submit is what ties the later calls
 * together, and each method times only its remote call with a Stopwatch, in milliseconds.
 */
#region Imports

using System;
using System.ServiceModel.Channels;
using TaxDeed.Domain.Entities.Custom.Redaction;
using TaxDeed.Domain.Repositories;
using System.ServiceModel;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using TaxDeed.Domain.Entities.Custom;


#endregion

namespace TaxDeed.Infrastructure.Repositories.Redaction.RedactionProviders
{
    public class CSIRedaction : IRedactionProvider
    {
        public SubmitResponse Submit(SubmitRequest request)
        {
            // The TIFF path is the share root joined with the document's relative path;
            // Path.Combine returns DocumentPath alone if that path is rooted.
            var tifPath = System.IO.Path.Combine(request.DocumentShare, request.DocumentPath);

            string redactKey = null;
            string errorDescription = null;
            long executionTime = 0;

            // The interface is disposed when this block ends, so the key and timing are copied
            // into variables declared outside it before the response is built.
            using (var uwsInterface = this.GetServiceInterface(request.ProviderSettings))
            {
                //Create an UWS document object and attach the image
                var uwsDocument = new UwsWebServLib.UwsObjects.UwsDocumentObject(tifPath, "tif", true);

                //Create the associated UWS metadata object containing things like job name/number and who submitted it
                var uwsMetadata = new UwsWebServLib.UwsObjects.UwsMetadataObject()
                {
                    VendorJobName = request.DocumentCode,
                    UserId = request.ProviderSettings.MetadataUserId,
                    BatchName = string.Format("{0}   {1}   {2}   {3}", request.CaseNumber, request.DocumentCode, request.DocumentDate.ToShortDateString(), request.DocumentID),
                    CollectionId = "",
                    DocumentCode = request.DocumentCode,
                    DocumentObjectId = request.DocumentID,
                    Location = request.ProviderSettings.Location,
                };

                //Combine all things into an UWS bundle object to be submitted
                var uwsBundle = new UwsWebServLib.UwsObjects.UwsBundleObject(uwsDocument)
                {
                    UwsMetadataObject = uwsMetadata
                };

                // Timing starts only after the bundle is built, so ExecutionTime covers just the
                // remote Submit call and not the image loading above.
                var stopwatch = new Stopwatch();
                stopwatch.Start();

                //Submit the document for redaction
                redactKey = uwsInterface.Submit(request.ProviderSettings.UseValidation, uwsBundle);
                stopwatch.Stop();
                executionTime = stopwatch.ElapsedMilliseconds;
            }

            // A blank or whitespace key counts as an error on its own, so a service returning ""
            // gives HasError true while ErrorDescription stays null.
            return new SubmitResponse()
            {
                HasError = string.IsNullOrWhiteSpace(redactKey) || !string.IsNullOrWhiteSpace(errorDescription),
                ErrorDescription = errorDescription,
                RedactKey = redactKey,
                ExecutionTime = executionTime
            };
        }

        /// <summary>
        /// Maps the service status for the key to workflow flags: Ready means the redacted image
        /// should be fetched, Locked means the service is still working, and Idle means there is
        /// nothing to redact. Any other status leaves every flag false but still reports its name
        /// in Status.
        /// </summary>
        public StatusResponse GetStatus(StatusRequest request)
        {
            UwsWebServLib.UwsObjects.UwsStatusResponseObject status = null;
            var stringStatus = string.Empty;
            long executionTime = 0;
            var watch = new Stopwatch();

            using (var uwsInterface = this.GetServiceInterface(request.ProviderSettings))
            {
                watch.Start();
                status = uwsInterface.Status(request.RedactKey);
                watch.Stop();
                executionTime = watch.ElapsedMilliseconds;
            }

            var hasRedactions = false;
            var updateRedactStatus = false;
            var redactedImage = false;
            var inProcess = false;
            var idleReady = false;

            // The response can carry several document statuses, so the entry whose IntellidactId
            // equals the requested key is picked; a null response, an empty list or no matching
            // entry leaves every flag false and Status empty.
            if (status != null && status.UwsDocumentStatuses != null && status.UwsDocumentStatuses.Count > 0)
            {
                var uwsDocumentStatusObject = status.UwsDocumentStatuses.FirstOrDefault(x => x.IntellidactId == request.RedactKey);
                if (uwsDocumentStatusObject != null)
                {
                    stringStatus = uwsDocumentStatusObject.Status.ToString();
                    switch (uwsDocumentStatusObject.Status)
                    {
                        case UwsWebServLib.Enums.DocumentStatus.Ready:
                            redactedImage = true;
                            updateRedactStatus = true;
                            break;

                        case UwsWebServLib.Enums.DocumentStatus.Locked:
                            updateRedactStatus = true;
                            inProcess = true;
                            break;

                        case UwsWebServLib.Enums.DocumentStatus.Idle:
                            idleReady = true;
                            break;

                    }
                }
            }

            // HasRedactionWorkToDo is true for both Ready and Idle, so NeedToSaveRedactedImage and
            // ProcessCompleteNoWorkToDo tell those two apart; Locked sets only InProcess and
            // UpdateRedactionStatusToInProcess.
            return new StatusResponse()
            {
                DoesHaveRedactions = hasRedactions,
                UpdateRedactionStatusToInProcess = updateRedactStatus,
                NeedToSaveRedactedImage = redactedImage,
                InProcess = inProcess,
                Status = stringStatus,
                ErrorInfo = string.Empty,
                ProcessCompleteNoWorkToDo = idleReady,
                ExecutionTime = executionTime,
                HasRedactionWorkToDo = redactedImage || idleReady
            };
        }
        /// <summary>
        /// Retrieves the bundle for the key, writes its first returned document to a fixed local
        /// folder under the caller's file name, and returns the per-page blackout regions. When no
        /// documents come back it returns early with only HasRedactions false and
        /// ProcessCompleteNoWorkToDo true, leaving Filename and ExecutionTime unset.
        /// </summary>
        public RedactedImageResponse GetRedactedImage(RedactedImageRequest request)
        {
            var filename = string.Empty;
            string errorInfo = null;
            var hasRedactions = false;
            var newFilename = string.Empty;
            long executionTime = 0;
            var watch = new Stopwatch();

            UwsWebServLib.UwsObjects.UwsReturnBundleObject result = null;
            using (var uwsInterface = this.GetServiceInterface(request.ProviderSettings))
            {
                watch.Start();
                result = uwsInterface.Retrieve(request.RedactKey);
                watch.Stop();
                executionTime = watch.ElapsedMilliseconds;
            }

            if ((result.UwsReturnDocumentObjects == null || result.UwsReturnDocumentObjects.Count == 0))
                return new RedactedImageResponse()
                {
                    HasRedactions = false,
                    ProcessCompleteNoWorkToDo = true
                };

            // The folder is created on demand, and any file with the same name is deleted first,
            // so retrieving again for the same file name replaces the earlier image.
            var tempPath = @"C:\Redaction\in";
            if (!System.IO.Directory.Exists(tempPath))
                System.IO.Directory.CreateDirectory(tempPath);

            newFilename = System.IO.Path.Combine(tempPath, request.Filename);
            if (System.IO.File.Exists(newFilename))
                System.IO.File.Delete(newFilename);

            // Only the first returned document is saved; any further entries in the list are
            // ignored.
            var first = result.UwsReturnDocumentObjects[0];
            first.SaveImageToFile(newFilename);
            var intelliData = result.UwsIntellidactDataObject;
            // The null-conditional comparison makes a missing data object count as not redacted
            // instead of throwing.
            hasRedactions = intelliData?.Redacted == true;

            var dic = GetRedactAnnotationStampsPerPage(intelliData);

            // ProcessCompleteNoWorkToDo is the inverse of HasRedactions, so an image that comes
            // back without redactions is reported as complete with nothing to do.
            return new RedactedImageResponse()
            {
                Filename = newFilename,
                Result = !string.IsNullOrWhiteSpace(newFilename),
                HasRedactions = hasRedactions,
                ProcessCompleteNoWorkToDo = !hasRedactions,
                ErrorInfo = errorInfo,
                ExecutionTime = executionTime,
                RedactionData = dic
            };
        }
        /// <summary>
        /// Sends the final acceptance decision and message for a key, and returns the milliseconds
        /// measured around that remote call.
        /// </summary>
        public long FinaleImage(FinaleImageRequest request)
        {
            long executionTime = 0;
            var watch = new Stopwatch();

            UwsWebServLib.Enums.DocumentAcceptance status = default(UwsWebServLib.Enums.DocumentAcceptance);
            // The domain status maps onto the service's DocumentAcceptance enum by member name; if
            // no member has that name, TryParse fails and status stays at the enum's default
            // value.
            var stringStatus = request.Status.ToString();
            Enum.TryParse(stringStatus, out status);

            using (var uwsInterface = this.GetServiceInterface(request.ProviderSettings))
            {
                watch.Start();
                uwsInterface.Finale(request.RedactKey, status, request.Message);
                executionTime = watch.ElapsedMilliseconds;
            }
            watch.Stop();
            return executionTime;
        }

        #region Private Methods

        /// <summary>
        /// Builds a new service interface from the settings' subscriber, credentials and endpoint.
        /// An endpoint beginning with "https" in any letter case gets a BasicHttpsBinding with
        /// five-minute send, open and close timeouts and maximum message and buffer sizes, which
        /// lifts the small WCF defaults for large bundles; other endpoints pass a null binding to
        /// the library.
        /// </summary>
        private UwsWebServLib.UwsServiceInterface GetServiceInterface(RedactionProviderSetting providerSettings)
        {
            Binding binding = null;
            if (providerSettings.Endpoint.ToLower().StartsWith("https"))
            {
                binding = new BasicHttpsBinding()
                {
                    SendTimeout = new System.TimeSpan(0, 5, 0),
                    OpenTimeout = new System.TimeSpan(0, 5, 0),
                    CloseTimeout = new System.TimeSpan(0, 5, 0),
                    MaxReceivedMessageSize = int.MaxValue,
                    MaxBufferPoolSize = long.MaxValue,
                    MaxBufferSize = int.MaxValue
                };
            }

            //provide a valid user name and password to use basic authentication to the web service.
            return new UwsWebServLib.UwsServiceInterface(providerSettings.SubscriberId, providerSettings.UserId, providerSettings.Password,
                providerSettings.Endpoint, binding);
        }

        /// <summary>
        /// Converts the service's page data into a dictionary keyed by page number, with one
        /// blackout stamp per coordinate region and its position and size copied across. It returns
        /// null, not an empty dictionary, when the data is missing or not marked redacted, and two
        /// pages with the same number make ToDictionary throw.
        /// </summary>
        private Dictionary<int, AnnotationStamps> GetRedactAnnotationStampsPerPage(UwsWebServLib.UwsObjects.UwsIntellidactDataObject intellidactData)
        {
            Dictionary<int, AnnotationStamps> dic = null;
            if (intellidactData != null && intellidactData.Redacted)
            {
                dic = intellidactData.Pages.Select(x => new { PageNumber = Convert.ToInt32(x.Number), Annotations = new AnnotationStamps()
                {
                    Items = x.Coordinates.Select(c => new AnnotationStamp()
                    {
                        Left = c.Region.xPosition,
                        Top = c.Region.yPosition,
                        Width = c.Region.Width,
                        Height = c.Region.Height,
                        Type = "blackout"
                    }).ToList()
                } })
                .ToDictionary(x => x.PageNumber, y => y.Annotations);
            }
            return dic;
        }
        #endregion

    }
}
