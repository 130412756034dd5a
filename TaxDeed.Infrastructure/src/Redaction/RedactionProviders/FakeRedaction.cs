/*
 * Implements IRedactionProvider with fixed answers and no remote calls: Submit hands out a fresh
 * GUID key, GetStatus reports Ready with an image to save, GetRedactedImage points at a fixed
 * local TIFF with one blackout region on page 1, and FinaleImage returns 1. No request field is
 * read and nothing is kept between calls.
 */
#region Imports

using System;
using TaxDeed.Domain.Entities.Custom.Redaction;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.Entities.Custom;

#endregion

namespace TaxDeed.Infrastructure.Repositories.Redaction.RedactionProviders
{
    public class FakeRedaction : IRedactionProvider
    {
        /// <summary>
        /// Returns 1 as the elapsed milliseconds without doing any work.
        /// </summary>
        public long FinaleImage(FinaleImageRequest request)
        {
            return 1;
        }

        /// <summary>
        /// Builds page 1's data as a single blackout rectangle at left 1508 and top 668, 755 wide
        /// and 562 high, in the same shape the real provider's page conversion produces.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, AnnotationStamps> GetFakeRedactionData()
        {
            var fakeData = new System.Collections.Generic.Dictionary<int, AnnotationStamps>();
            var annotationStamps = new AnnotationStamps();
            annotationStamps.Items.Add(new AnnotationStamp
            {
                Left = 1508,
                Top = 668,
                Width = 755,
                Height = 562,
                Type = "blackout"
            });
            fakeData.Add(1, annotationStamps);

            return fakeData;
        }
        public RedactedImageResponse GetRedactedImage(RedactedImageRequest request)
        {
            // The file is neither created nor checked here; the path is returned as it stands.
            var newFilename = @"C:\temp\TaxDeedRedact\redact.tif";
            var fakeData = GetFakeRedactionData();
            return new RedactedImageResponse()
            {
                Filename = newFilename,
                Result = true,
                HasRedactions = true,
                ProcessCompleteNoWorkToDo = false,
                ErrorInfo = string.Empty,
                ExecutionTime = 0,
                RedactionData = fakeData
            };
        }
        public StatusResponse GetStatus(StatusRequest request)
        {
            // Matches the flags the real provider sets for a Ready document, except that
            // DoesHaveRedactions is true here.
            return new StatusResponse()
            {
                DoesHaveRedactions = true,
                UpdateRedactionStatusToInProcess = true,
                NeedToSaveRedactedImage = true,
                InProcess = false,
                Status = "Ready",
                ErrorInfo = string.Empty,
                ProcessCompleteNoWorkToDo = false,
                ExecutionTime = 0,
                HasRedactionWorkToDo = true
            };
        }
        public SubmitResponse Submit(SubmitRequest request)
        {
            // A new GUID on each call gives every submission a distinct non-blank key, which
            // agrees with HasError false under the real provider's blank-key check.
            return new SubmitResponse()
            {
                HasError = false,
                ErrorDescription = string.Empty,
                RedactKey = Guid.NewGuid().ToString(),
                ExecutionTime = 0
            };
        }
    }
}
