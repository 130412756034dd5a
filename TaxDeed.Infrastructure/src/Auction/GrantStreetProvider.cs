/*
 * Moves tax deed case data out to an online auction source and reads auction results, payments and
 * deposits back from it. The source is a UNC file share, optionally accessed under an Impersonator
 * scope, or an FTP site, and the OnlineAuctionSource setting picks it again on every public call.
 * Submit writes each case as TaxSmart_<FileSafeCaseNumber>.xml and clears the case's
 * OnlineAuctionNeedToSend flag. The Get methods parse files in the receive folder and stamp each
 * result with its file name as SourceKey and its raw text as SourceData; the matching Remove
 * methods later use SourceKey to delete that file. Init must run first, because every other member
 * reads Setting, and FTPSettings is built lazily from those settings and then cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom.OnlineAuction;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FTP;

namespace TaxDeed.Infrastructure.Repositories.Auction
{
    /// <summary>
    /// Implements IOnlineAuctionProvider. All behaviour comes from the Retriever passed to Init, so
    /// an instance used before Init fails with a null reference on its first Setting access.
    /// </summary>
    public class GrantStreetProvider : IOnlineAuctionProvider
    {
        #region Initialization

        /// <summary>
        /// Stores the settings source and the log repository. It does not reset the cached
        /// _ftpSettings, so calling Init again with a different Retriever keeps any FTP settings
        /// already built from the earlier one.
        /// </summary>
        public void Init(Retriever retriever, ILogInfoRepository loginfoRepository)
        {
            Setting = retriever;
            _logInfoRepository = loginfoRepository;
        }

        /// <summary>
        /// Settings source read on every call; the provider keeps no other copy of URLs, paths or
        /// credentials.
        /// </summary>
        private Retriever Setting { get; set; }

        private ILogInfoRepository _logInfoRepository;
        /// <summary>
        /// Cache for the FTP connection settings, filled on first access to FTPSettings.
        /// </summary>
        private FTPSettings _ftpSettings;
        public FTPSettings FTPSettings
        {
            get
            {
                // Builds the settings once from the current FTP URL, username, password, SSH key,
                // SSL flag and passive flag. Later changes to those settings are not seen by this
                // instance after the first access.
                if (_ftpSettings == null)
                {
                    _ftpSettings = FTPSettings.Create(Setting.OnlineAuctionSourceFTPURL,
                                                      Setting.OnlineAuctionSourceFTPUsername,
                                                      Setting.OnlineAuctionSourceFTPPassword,
                                                      Setting.OnlineAuctionSourceFTPSSHKey,
                                                      Setting.OnlineAuctionSourceFTPUseSSL,
                                                      Setting.OnlineAuctionSourceFTPUsePassive);
                }
                return _ftpSettings;
            }
        }

        #endregion Initialization

        #region Logging

        /// <summary>
        /// Adds one log entry under the "OnlineAuction" category and saves it at once, so each
        /// message costs its own UnitofWork.Save call.
        /// </summary>
        private void WriteToTaxDeedOnlineAuctionLog(string message, bool important)
        {
            // NoLogging wins over everything. When it is off and ImportantLogging is on, only
            // calls with important set to true get past the next check. Example: NoLogging=false,
            // ImportantLogging=true, important=false returns without writing anything.
            if (Setting.NoLogging) return;
            if (!important && Setting.ImportantLogging) return;

            LogInfo entity = LogInfo.CreateNew(message, "OnlineAuction");

            _logInfoRepository.Add(entity);
            _logInfoRepository.UnitofWork.Save();
        }

        #endregion Logging

        #region Submit Cases

        /// <summary>
        /// Sends one case to whichever source is configured. Only the in-memory
        /// OnlineAuctionNeedToSend flag changes on success; this method does not save the case
        /// itself.
        /// </summary>
        public void Submit(Case caseInfo)
        {
            // Any value other than UNC or FTP throws, so an unset or new source value fails loudly
            // instead of silently skipping the case.
            switch (Setting.OnlineAuctionSource)
            {
                case OnlineAuctionSource.UNC:
                    SubmitToUNC(caseInfo);
                    break;

                case OnlineAuctionSource.FTP:

                    SubmitToFTP(caseInfo);
                    break;

                default:
                    throw new Exception("Unknown OnlineAuctionSource Setting");
            }
        }

        #region UNC

        /// <summary>
        /// Writes the case XML straight into the configured submit folder on the share.
        /// </summary>
        private void SubmitToUNC(Case caseInfo)
        {
            // Plain string concatenation with no separator added, so the configured path must
            // already end with a separator. Example: "\\\\server\\in\\" plus case number 2020-15
            // made file-safe gives "\\\\server\\in\\TaxSmart_<safe number>.xml".
            String destinationFile = Setting.OnlineAuctionSourceUNCPathtoSubmitCases +
                                     "TaxSmart_" +
                                     caseInfo.FileSafeCaseNumber + ".xml";

            // When UNC security is on, the delete and the write both run inside the Impersonator
            // scope, which is disposed as the using block exits.
            if (Setting.OnlineAuctionSourceUNCUseUNCSecurity)
            {
                using (new Impersonator(Setting.OnlineAuctionSourceUNCUsername,
                            Setting.OnlineAuctionSourceUNCDomain,
                            Setting.OnlineAuctionSourceUNCPassword))
                {
                    //First Delete the File if It Exists
                    if (File.Exists(destinationFile))
                        File.Delete(destinationFile);

                    // The existing file is removed first so each submission replaces the earlier
                    // one for the same case number instead of colliding with it.
                    OnlineAuctionCaseData.SaveCaseToXML(caseInfo, destinationFile, "grantstreet");
                }
            }
            else
            {
                //First Delete the File if It Exists
                if (File.Exists(destinationFile))
                    File.Delete(destinationFile);
                // Same delete-then-write sequence as the impersonated branch, run under the
                // process's own identity.
                OnlineAuctionCaseData.SaveCaseToXML(caseInfo, destinationFile, "grantstreet");
            }

            // Cleared only after SaveCaseToXML returns; if the write throws, the flag stays true
            // and the case is still marked as needing to be sent.
            caseInfo.OnlineAuctionNeedToSend = false;
        }

        #endregion UNC

        #region FTP

        /// <summary>
        /// Stages the case XML in a local temp file, uploads it under the TaxSmart_ name, then
        /// removes the temp file.
        /// </summary>
        private void SubmitToFTP(Case caseInfo)
        {
            // The remote name uses the same pattern as the UNC submit, so both sources receive
            // identically named files for a case.
            string destinationFileName = "TaxSmart_" + caseInfo.FileSafeCaseNumber + ".xml";

            try
            {
                //Create a Filename
                string tempFileName = System.IO.Path.GetTempFileName();
                // GetTempFileName creates an empty file to reserve a unique name; deleting it
                // leaves only the name, so SaveCaseToXML starts with no file at that path.
                File.Delete(tempFileName);

                //Write it to the file
                OnlineAuctionCaseData.SaveCaseToXML(caseInfo, tempFileName, "grantstreet");

                //Upload it to the FTP Server
                FTPWrap.Upload(FTPSettings, tempFileName, Setting.OnlineAuctionSourceFTPFilePathToSubmitCases + destinationFileName);

                // Set after the upload returns but before the temp file is deleted; if that final
                // delete throws, the flag has already been cleared even though the exception below
                // is raised.
                caseInfo.OnlineAuctionNeedToSend = false;

                //Remove the file
                File.Delete(tempFileName);
            }
            catch (Exception ex)
            {
                // Any failure in staging, upload or cleanup is rethrown with the original
                // exception kept as the inner exception, so callers see one exception type for
                // every step.
                throw new Exception("Could not upload RenreTia Data to FTP Site due to error:" + ex.Message, ex);
            }
        }

        #endregion FTP

        #endregion Submit Cases

        #region Auction Results

        /// <summary>
        /// Returns one parsed result object per auction results file found on the configured
        /// source; an unknown source throws.
        /// </summary>
        public List<OnlineAuctionResultData> GetAuctionResults()
        {
            switch (Setting.OnlineAuctionSource)
            {
                case OnlineAuctionSource.UNC:
                    return GetAuctionResultsFromUNC();

                case OnlineAuctionSource.FTP:
                    return GetAuctionResultsFromFTP();

                default:
                    throw new Exception("Unknown OnlineAuctionSource Setting");
            }
        }

        /// <summary>
        /// Downloads matching files from the FTP receive folder, passing "auction" and the closing
        /// tag "&lt;/taxdeedauction&gt;" to FTPWrap.Download, and parses each one.
        /// </summary>
        public List<OnlineAuctionResultData> GetAuctionResultsFromFTP()
        {
            // An empty folder yields an empty list, not null.
            List<OnlineAuctionResultData> results = new List<OnlineAuctionResultData>();

            OnlineAuctionResultData data = null;

            //Get the Files
            List<FTPFile> files = FTPWrap.Download(FTPSettings,Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults,"auction","</taxdeedauction>");

            //Convert them into a list objects
            foreach (var file in files)
            {
                // A file that LoadXML cannot parse returns null and stops the whole batch below;
                // none of the results gathered so far are returned.
                data = OnlineAuctionResultData.LoadXML(file.Data);

                // The message holds the full remote location and the raw file text, so the bad
                // file can be found and inspected from the exception alone.
                if (data == null)
                    throw new Exception("Could not load Auction Results File: " + Setting.OnlineAuctionSourceFTPURL + Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults + file.FileName + "\n\n" + file.Data);

                // SourceKey is the bare file name, which RemoveAuctionResultsFileFromFTP appends
                // to the receive folder path to delete this same file.
                data.SourceKey = file.FileName;
                data.SourceData = file.Data;
                // Each case inside the file gets the same key and raw text, so a single case can
                // be traced back to the file it came from.
                foreach (var c in data.Cases)
                {
                    c.SourceKey = data.SourceKey;
                    c.SourceData = data.SourceData;
                }

                results.Add(data);
            }

            //return the processed files
            return results;
        }

        /// <summary>
        /// Reads auction results files from the UNC receive folder. The two branches below do
        /// identical work, one inside an Impersonator scope and one under the process identity.
        /// </summary>
        public List<OnlineAuctionResultData> GetAuctionResultsFromUNC()
        {
            List<OnlineAuctionResultData> results = new List<OnlineAuctionResultData>();

            OnlineAuctionResultData data = null;

            //Get the Files
            string xml = "";
            // xml and file are shared across loop iterations and reset for each file; they are
            // kept outside the loop so the exception text can report them.
            string file = "";

            // The directory listing, the lock probe and the reads all happen inside the
            // impersonation scope, so each file access uses the configured UNC credentials.
            if (Setting.OnlineAuctionSourceUNCUseUNCSecurity)
            {
                using (new Impersonator(Setting.OnlineAuctionSourceUNCUsername,
                            Setting.OnlineAuctionSourceUNCDomain,
                            Setting.OnlineAuctionSourceUNCPassword))
                {
                    //Get a list of all XML files there
                    DirectoryInfo _directoryInfo = new DirectoryInfo(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults);
                    // GetFiles lists only the folder's top level; subfolders are not searched.
                    FileInfo[] fileInfo = _directoryInfo.GetFiles();

                    //Load each XML File
                    foreach (FileInfo finfo in fileInfo)
                    {
                        //Skip the log file
                        if (finfo.Name.Length < 3 || finfo.Name.ToLower().StartsWith("auction")==false)
                            continue;

                        //Skip files that are still in use
                        try
                        {
                            // Opening with exclusive ReadWrite access throws IOException while
                            // another process still holds the file, for example a file still being
                            // copied in. The handle is closed at once, so this is a check at one
                            // moment, not a lock kept for the read.
                            using (finfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                            {
                            }
                        }
                        catch (IOException)
                        {
                            // A busy file is left in place and is picked up by a later call once
                            // it is free.
                            continue;
                        }

                        // The name filter above passes names that start with "auction" in any
                        // letter case, for example "Auction_0412.xml"; a name like "log.txt" is
                        // skipped.
                        xml = String.Empty;
                        file = Path.Combine(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults,
                                                           finfo.Name);

                        // The whole file is read as text, and that same string is kept as
                        // SourceData.
                        xml = File.ReadAllText(file);

                        // Parsing is delegated to OnlineAuctionResultData.LoadXML; a null result
                        // is treated as a bad file.
                        data = OnlineAuctionResultData.LoadXML(xml);

                        // Throwing here abandons every file in this listing. Nothing is deleted
                        // here, so all of them stay in the folder for the next attempt.
                        if (data == null)
                            throw new Exception("Could not load Auction Results File: " + file + "\n\n" + xml);

                        // finfo.Name, not the full path, becomes SourceKey so the Remove methods
                        // can rebuild the path from the receive folder setting.
                        data.SourceKey = finfo.Name;
                        data.SourceData = xml;
                        foreach (var c in data.Cases)
                        {
                            c.SourceKey = data.SourceKey;
                            c.SourceData = data.SourceData;
                        }

                        // Files are added in the order GetFiles returned them.
                        results.Add(data);

                    }
                }
            }
            else
            {
                //Get a list of all XML files there
                DirectoryInfo _directoryInfo = new DirectoryInfo(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults);
                // Same listing, name filter, lock probe and parse steps as the impersonated branch
                // above, without switching identity.
                FileInfo[] fileInfo = _directoryInfo.GetFiles();

                //Load each XML File
                foreach (FileInfo finfo in fileInfo)
                {
                    //Skip the log file
                    if (finfo.Name.Length < 3 || finfo.Name.ToLower().StartsWith("auction") == false)
                        continue;

                    //Skip files that are still in use
                    try
                    {
                        // Same exclusive-open probe as above; IOException means the file is in use
                        // and it is skipped.
                        using (finfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                        {
                        }
                    }
                    catch (IOException)
                    {
                        continue;
                    }

                    xml = String.Empty;
                    file = Path.Combine(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults,
                                                       finfo.Name);

                    xml = File.ReadAllText(file);

                    data = OnlineAuctionResultData.LoadXML(xml);

                    if (data == null)
                        throw new Exception("Could not load Auction Results File: " + file + "\n\n" + xml);

                    data.SourceKey = finfo.Name;
                    data.SourceData = xml;
                    foreach (var c in data.Cases)
                    {
                        c.SourceKey = data.SourceKey;
                        c.SourceData = data.SourceData;
                    }

                    results.Add(data);

                }
            }

            //return the processed files
            return results;
        }

        /// <summary>
        /// Deletes the source file behind a processed result, located by its SourceKey. Use it only
        /// with objects returned by GetAuctionResults, since it relies on their SourceKey.
        /// </summary>
        public void RemoveAuctionResultsFile(OnlineAuctionResultData data)
        {
            switch (Setting.OnlineAuctionSource)
            {
                case OnlineAuctionSource.UNC:
                    RemoveAuctionResultsFileFromUNC(data);

                    break;

                case OnlineAuctionSource.FTP:
                    RemoveAuctionResultsFileFromFTP(data);

                    break;

                default:
                    throw new Exception("Unknown OnlineAuctionSource Setting");
            }
        }

        /// <summary>
        /// The key is appended to the receive folder path without a separator, so that setting must
        /// end with one, matching how Path.Combine built the name during reading.
        /// </summary>
        private void RemoveAuctionResultsFileFromUNC(OnlineAuctionResultData data)
        {
            if (Setting.OnlineAuctionSourceUNCUseUNCSecurity)
            {
                // The existence check and the delete both run under the UNC credentials when UNC
                // security is on.
                using (new Impersonator(Setting.OnlineAuctionSourceUNCUsername,
                            Setting.OnlineAuctionSourceUNCDomain,
                            Setting.OnlineAuctionSourceUNCPassword))
                {
                    //Delete the file
                    if (File.Exists(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults +
                        data.SourceKey))
                    {
                        // Guarded by File.Exists, so removing a file that is already gone does
                        // nothing instead of failing.
                        File.Delete(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults +
                        data.SourceKey);
                    }
                }
            }
            else
            {
                //Delete the file
                if (File.Exists(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults +
                data.SourceKey))
                {
                    // Same guarded delete as above, under the process's own identity.
                    File.Delete(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults +
                    data.SourceKey);
                }
            }
        }

        /// <summary>
        /// Deletes the file from the FTP receive folder with no existence check here; what happens
        /// when it is missing depends on FTPWrap.Delete.
        /// </summary>
        private void RemoveAuctionResultsFileFromFTP(OnlineAuctionResultData data)
        {
            FTPWrap.Delete(FTPSettings, Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults + data.SourceKey);
        }

        /// <summary>
        /// Returns parsed payment files from the configured source; an unknown source throws.
        /// </summary>
        public List<OnlineAuctionPaymentData> GetPaymentFiles()
        {
            switch (Setting.OnlineAuctionSource)
            {
                case OnlineAuctionSource.UNC:
                    return GetPaymentFilesFromUNC();

                case OnlineAuctionSource.FTP:
                    return GetPaymentFilesFromFTP();

                default:
                    throw new Exception("Unknown OnlineAuctionSource Setting");
            }
        }

        /// <summary>
        /// Payment files are downloaded from the same FTP folder as auction results and told apart
        /// by passing "payment" to FTPWrap.Download.
        /// </summary>
        public List<OnlineAuctionPaymentData> GetPaymentFilesFromFTP()
        {
            List<OnlineAuctionPaymentData> results = new List<OnlineAuctionPaymentData>();

            OnlineAuctionPaymentData data = null;

            //Get the Files
            List<FTPFile> files = FTPWrap.Download(FTPSettings, Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults,"payment","</taxdeedauction>");

            //Convert them into a list objects
            foreach (var file in files)
            {
                // A null parse result aborts the whole batch, as with auction results.
                data = OnlineAuctionPaymentData.LoadXML(file.Data);

                if (data == null)
                    throw new Exception("Could not load Payments File: " + Setting.OnlineAuctionSourceFTPURL + Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults + file.FileName + "\n\n" + file.Data);

                // Payment data has no per-case children here, so only the top-level object gets
                // SourceKey and SourceData.
                data.SourceKey = file.FileName;
                data.SourceData = file.Data;

                results.Add(data);
            }

            //return the processed files
            return results;
        }

        /// <summary>
        /// Reads payment files from the same UNC receive folder used for auction results; only
        /// names starting with "payment" are taken.
        /// </summary>
        public List<OnlineAuctionPaymentData> GetPaymentFilesFromUNC()
        {
            List<OnlineAuctionPaymentData> results = new List<OnlineAuctionPaymentData>();

            OnlineAuctionPaymentData data = null;

            //Get the Files
            string xml = "";
            string file = "";

            // Both branches do the same listing, filter, lock probe and parse work; only the
            // identity they run under differs.
            if (Setting.OnlineAuctionSourceUNCUseUNCSecurity)
            {
                using (new Impersonator(Setting.OnlineAuctionSourceUNCUsername,
                            Setting.OnlineAuctionSourceUNCDomain,
                            Setting.OnlineAuctionSourceUNCPassword))
                {
                    //Get a list of all XML files there
                    DirectoryInfo _directoryInfo = new DirectoryInfo(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults);
                    FileInfo[] fileInfo = _directoryInfo.GetFiles();

                    //Load each XML File
                    foreach (FileInfo finfo in fileInfo)
                    {
                        //Skip the log file
                        if (finfo.Name.Length < 3 || finfo.Name.ToLower().StartsWith("payment") == false)
                            continue;

                        //Skip files that are still in use
                        try
                        {
                            // Exclusive-open probe; a file held by another process raises
                            // IOException and is skipped until a later call.
                            using (finfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                            {
                            }
                        }
                        catch (IOException)
                        {
                            continue;
                        }

                        xml = String.Empty;
                        file = Path.Combine(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults,
                                                           finfo.Name);

                        xml = File.ReadAllText(file);

                        // A file that fails to parse throws below and stops the whole listing;
                        // earlier files stay on disk.
                        data = OnlineAuctionPaymentData.LoadXML(xml);

                        if (data == null)
                            throw new Exception("Could not load Payments File: " + file + "\n\n" + xml);

                        // The bare file name is kept so RemovePaymentFile can delete the same file
                        // later.
                        data.SourceKey = finfo.Name;
                        data.SourceData = xml;

                        results.Add(data);

                    }
                }
            }
            else
            {
                //Get a list of all XML files there
                DirectoryInfo _directoryInfo = new DirectoryInfo(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults);
                // Same steps as the impersonated branch, without impersonation.
                FileInfo[] fileInfo = _directoryInfo.GetFiles();

                //Load each XML File
                foreach (FileInfo finfo in fileInfo)
                {
                    //Skip the log file
                    if (finfo.Name.Length < 3 || finfo.Name.ToLower().StartsWith("payment") == false)
                        continue;

                    //Skip files that are still in use
                    try
                    {
                        using (finfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                        {
                        }
                    }
                    catch (IOException)
                    {
                        continue;
                    }
                    xml = String.Empty;
                    file = Path.Combine(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults,
                                                       finfo.Name);

                    xml = File.ReadAllText(file);

                    data = OnlineAuctionPaymentData.LoadXML(xml);

                    if (data == null)
                        throw new Exception("Could not load Payments File: " + file + "\n\n" + xml);

                    data.SourceKey = finfo.Name;
                    data.SourceData = xml;

                    results.Add(data);

                }
            }

            //return the processed files
            return results;
        }

        /// <summary>
        /// Deletes the source file of a processed payment by its SourceKey, on whichever source is
        /// configured.
        /// </summary>
        public void RemovePaymentFile(OnlineAuctionPaymentData data)
        {
            switch (Setting.OnlineAuctionSource)
            {
                case OnlineAuctionSource.UNC:
                    RemovePaymentFileFromUNC(data);

                    break;

                case OnlineAuctionSource.FTP:
                    RemovePaymentFileFromFTP(data);

                    break;

                default:
                    throw new Exception("Unknown OnlineAuctionSource Setting");
            }
        }

        /// <summary>
        /// Guarded delete from the UNC receive folder, impersonated when UNC security is on; the
        /// folder path must end with a separator because the key is appended directly.
        /// </summary>
        private void RemovePaymentFileFromUNC(OnlineAuctionPaymentData data)
        {
            if (Setting.OnlineAuctionSourceUNCUseUNCSecurity)
            {
                using (new Impersonator(Setting.OnlineAuctionSourceUNCUsername,
                            Setting.OnlineAuctionSourceUNCDomain,
                            Setting.OnlineAuctionSourceUNCPassword))
                {
                    //Delete the file
                    if (File.Exists(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults +
                        data.SourceKey))
                    {
                        File.Delete(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults +
                        data.SourceKey);
                    }
                }
            }
            else
            {
                //Delete the file
                if (File.Exists(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults +
                data.SourceKey))
                {
                    File.Delete(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults +
                    data.SourceKey);
                }
            }
        }

        /// <summary>
        /// Unconditional FTP delete of the payment file named by SourceKey in the receive folder.
        /// </summary>
        private void RemovePaymentFileFromFTP(OnlineAuctionPaymentData data)
        {
            FTPWrap.Delete(FTPSettings, Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults + data.SourceKey);
        }

        /// <summary>
        /// Returns parsed deposit files from the configured source; an unknown source throws.
        /// </summary>
        public List<OnlineAuctionDeposit> GetDepositFiles()
        {
            switch (Setting.OnlineAuctionSource)
            {
                case OnlineAuctionSource.UNC:
                    return GetDepositFilesFromUNC();

                case OnlineAuctionSource.FTP:
                    return GetDepositFilesFromFTP();

                default:
                    throw new Exception("Unknown OnlineAuctionSource Setting");
            }
        }

        /// <summary>
        /// Deposit files share the FTP receive folder with results and payments; this call passes
        /// "deposit" and the closing tag "&lt;/taxdeeddeposit&gt;" to FTPWrap.Download.
        /// </summary>
        public List<OnlineAuctionDeposit> GetDepositFilesFromFTP()
        {
            List<OnlineAuctionDeposit> results = new List<OnlineAuctionDeposit>();

            OnlineAuctionDeposit data = null;

            //Get the Files
            List<FTPFile> files = FTPWrap.Download(FTPSettings,Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults,"deposit","</taxdeeddeposit>");

            //Convert them into a list objects
            foreach (var file in files)
            {
                // A null parse result aborts the batch and reports the remote location and raw
                // text.
                data = OnlineAuctionDeposit.LoadXML(file.Data);

                if (data == null)
                    throw new Exception("Could not load Deposits File: " + Setting.OnlineAuctionSourceFTPURL + Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults + file.FileName + "\n\n" + file.Data);

                // SourceKey and SourceData let RemoveDepositFile and later callers find and
                // inspect the original file.
                data.SourceKey = file.FileName;
                data.SourceData = file.Data;

                results.Add(data);
            }

            //return the processed files
            return results;
        }

        /// <summary>
        /// Reads deposit files from the shared UNC receive folder; only names starting with
        /// "deposit" in any letter case pass the filter.
        /// </summary>
        public List<OnlineAuctionDeposit> GetDepositFilesFromUNC()
        {
            List<OnlineAuctionDeposit> results = new List<OnlineAuctionDeposit>();

            OnlineAuctionDeposit data = null;

            //Get the Files
            string xml = "";
            string file = "";

            // Impersonated and non-impersonated branches run the same steps.
            if (Setting.OnlineAuctionSourceUNCUseUNCSecurity)
            {
                using (new Impersonator(Setting.OnlineAuctionSourceUNCUsername,
                            Setting.OnlineAuctionSourceUNCDomain,
                            Setting.OnlineAuctionSourceUNCPassword))
                {
                    //Get a list of all XML files there
                    DirectoryInfo _directoryInfo = new DirectoryInfo(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults);
                    FileInfo[] fileInfo = _directoryInfo.GetFiles();

                    //Load each XML File
                    foreach (FileInfo finfo in fileInfo)
                    {
                        //Skip the log file
                        if (finfo.Name.Length < 3 || finfo.Name.ToLower().StartsWith("deposit") == false)
                            continue;

                        //Skip files that are still in use
                        try
                        {
                            // Files another process still holds fail this exclusive open and are
                            // skipped.
                            using (finfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                            {
                            }
                        }
                        catch (IOException)
                        {
                            continue;
                        }

                        xml = String.Empty;
                        file = Path.Combine(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults,
                                                           finfo.Name);
                        xml = File.ReadAllText(file);

                        // Parsing is left to OnlineAuctionDeposit.LoadXML; null means the file is
                        // rejected and the whole listing stops.
                        data = OnlineAuctionDeposit.LoadXML(xml);

                        if (data == null)
                            throw new Exception("Could not load Deposits File: " + file + "\n\n" + xml);

                        data.SourceKey = finfo.Name;
                        data.SourceData = xml;

                        results.Add(data);

                    }
                }
            }
            else
            {
                //Get a list of all XML files there
                DirectoryInfo _directoryInfo = new DirectoryInfo(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults);
                // Same steps as above under the process identity.
                FileInfo[] fileInfo = _directoryInfo.GetFiles();

                //Load each XML File
                foreach (FileInfo finfo in fileInfo)
                {
                    //Skip the log file
                    if (finfo.Name.Length < 3 || finfo.Name.ToLower().StartsWith("deposit") == false)
                        continue;

                    //Skip files that are still in use
                    try
                    {
                        using (finfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                        {
                        }
                    }
                    catch (IOException)
                    {
                        continue;
                    }

                    xml = String.Empty;
                    file = Path.Combine(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults,
                                                       finfo.Name);
                    xml = File.ReadAllText(file);

                    data = OnlineAuctionDeposit.LoadXML(xml);

                    if (data == null)
                        throw new Exception("Could not load Deposits File: " + file + "\n\n" + xml);

                    data.SourceKey = finfo.Name;
                    data.SourceData = xml;

                    results.Add(data);

                }
            }
            //return the processed files
            return results;
        }

        /// <summary>
        /// Deletes the source file of a processed deposit, located by its SourceKey, on whichever
        /// source is configured.
        /// </summary>
        public void RemoveDepositFile(OnlineAuctionDeposit data)
        {
            switch (Setting.OnlineAuctionSource)
            {
                case OnlineAuctionSource.UNC:
                    RemoveDepositFileFromUNC(data);

                    break;

                case OnlineAuctionSource.FTP:
                    RemoveDepositFileFromFTP(data);

                    break;

                default:
                    throw new Exception("Unknown OnlineAuctionSource Setting");
            }
        }

        /// <summary>
        /// Guarded delete from the UNC receive folder, so a missing file is a no-op; impersonated
        /// when UNC security is on.
        /// </summary>
        private void RemoveDepositFileFromUNC(OnlineAuctionDeposit data)
        {
            if (Setting.OnlineAuctionSourceUNCUseUNCSecurity)
            {
                using (new Impersonator(Setting.OnlineAuctionSourceUNCUsername,
                            Setting.OnlineAuctionSourceUNCDomain,
                            Setting.OnlineAuctionSourceUNCPassword))
                {
                    //Delete the file
                    if (File.Exists(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults +
                        data.SourceKey))
                    {
                        File.Delete(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults +
                        data.SourceKey);
                    }
                }
            }
            else
            {
                //Delete the file
                if (File.Exists(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults +
                data.SourceKey))
                {
                    File.Delete(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults +
                    data.SourceKey);
                }
            }
        }

        /// <summary>
        /// Unconditional FTP delete of the deposit file named by SourceKey in the shared receive
        /// folder.
        /// </summary>
        private void RemoveDepositFileFromFTP(OnlineAuctionDeposit data)
        {
            FTPWrap.Delete(FTPSettings, Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults + data.SourceKey);
        }

        #endregion Auction Results
    }
}
