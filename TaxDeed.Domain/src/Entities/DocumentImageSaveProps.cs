/*
 * Carries the settings that decide where document images are kept: whether
 * DocumentImage.SetImageBytes stores the bytes on the entity as ImageBytes, plus the share, path
 * and folder-layout strings. Values come either from the four-argument constructor or from a list
 * of Setting rows; the Get helpers make sure share and path end with a backslash.
 */
using System;
using System.Collections.Generic;

namespace TaxDeed.Domain.Entities
{
    public class DocumentImageSaveProps
    {
        public DocumentImageSaveProps()
        {
        }

        public DocumentImageSaveProps(bool storeDocumentImagesInBlob, string documentImageShare, string documentImagesPath, string documentImagesFileStructure)
        {
            StoreDocumentImagesInBlob = storeDocumentImagesInBlob;
            DocumentImagesShare = documentImageShare;
            DocumentImagesPath = documentImagesPath;
            DocumentImagesFileStructure = documentImagesFileStructure;
        }

        public DocumentImageSaveProps(List<Setting> settings)
        {
            foreach (var setting in settings)
            {
                // Keys are matched after trimming and lowercasing, so " DocumentImagesPath" also
                // matches; unknown keys are ignored, and a repeated key overwrites the earlier
                // value.
                switch ((setting.SettingKey ?? "").Trim().ToLower())
                {
                    case "documentimagesshare":
                        DocumentImagesShare = setting.SettingValue;
                        break;
                    case "documentimagespath":
                        DocumentImagesPath = setting.SettingValue;
                        break;
                    case "documentimagesfilestructure":
                        DocumentImagesFileStructure = setting.SettingValue;
                        break;
                    case "storedocumentimagesinblob":
                        // Only "true", "1" or "-1" (case and surrounding spaces ignored) turn the
                        // flag on; any other value leaves it unchanged, so a later "false" cannot
                        // undo an earlier "true".
                        switch ((setting.SettingValue ?? "").Trim().ToLower())
                        {
                            case "true":
                                StoreDocumentImagesInBlob = true;
                                break;

                            case "1":
                                StoreDocumentImagesInBlob = true;
                                break;

                            case "-1":
                                StoreDocumentImagesInBlob = true;
                                break;
                        }
                        break;
                }
            }
        }

        public bool StoreDocumentImagesInBlob { get; set; }
        public string DocumentImagesShare { get; set; }

        public string GetDocumentImagesShare()
        {
            // A null or blank share becomes a lone backslash, "share" becomes "share\", and a
            // value already ending in a backslash is returned trimmed but otherwise unchanged.
            var rv = (DocumentImagesShare ?? "").Trim();
            if (!rv.EndsWith(@"\"))
            {
                rv += @"\";
            }

            return rv;
        }
        public string DocumentImagesPath { get; set; }

        public string GetDocumentImagesPath()
        {
            var rv = (DocumentImagesPath ?? "").Trim();
            if (!rv.EndsWith(@"\"))
            {
                rv += @"\";
            }

            return rv;

        }
        public string DocumentImagesFileStructure { get; set; }
        public string CaseNumber{ get; set; }

        public bool UseCaseNumberLayout()
        {
            // True only when the trimmed, lowercased value is "casenumber"; null and every other
            // value give false.
            return (DocumentImagesFileStructure ?? "").Trim().ToLower() == "casenumber";
        }
    }
}
