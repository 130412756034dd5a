/*
 * Moves online-auction data between this system and an outside exchange location, chosen on each
 * call by the OnlineAuctionSource setting as either a UNC share or an FTP site. Outgoing cases are
 * written as XML files named TaxSmart_<case number>.xml. Incoming auction result, payment and
 * deposit files are read from one shared receive folder, parsed into domain objects, and tagged
 * with their file name and raw text. Each of the three Get operations pairs with a Remove
 * operation that deletes the source file by that stored name, so callers read, process, then
 * remove. Init must run first, because the other members read the Retriever it stores.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;

using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom;
using TaxDeed.Domain.Entities.Custom.OnlineAuction;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FTP;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using static TaxDeed.Domain.Entities.Setting;
using System.Collections.Concurrent;

namespace TaxDeed.Infrastructure.Repositories.Auction
{
    /// <summary>
    /// Submit and each Get and Remove operation is a switch on Setting.OnlineAuctionSource that
    /// forwards to a UNC or an FTP variant, and any other value throws. A UNC variant runs its file
    /// work either inside an Impersonator built from the UNC username, domain and password settings
    /// or directly, depending on OnlineAuctionSourceUNCUseUNCSecurity. Both branches repeat the
    /// same steps.
    /// </summary>
    public class RenreTiaProvider : IOnlineAuctionProvider
    {
        /// <summary>
        /// Holds the configuration source passed to Init. It is null until Init runs, so any member
        /// used earlier fails with a NullReferenceException.
        /// </summary>
        private Retriever Setting { get; set; }
        /// <summary>
        /// Repository that log entries are added to and saved through; it is also set only by Init.
        /// </summary>
        private ILogInfoRepository _logInfoRepository;

        /// <summary>
        /// Cache behind FTPSettings. It is filled on the first read and never reset, so changing
        /// Setting afterwards, even through another Init call, does not change the FTP connection
        /// values in use.
        /// </summary>
        private FTPSettings _ftpSettings;
        public FTPSettings FTPSettings
        {
            get
            {
                // Built lazily because Setting is empty until Init. The first FTP operation builds
                // it from the URL, username, password, SSH key, SSL and passive-mode settings.
                if (_ftpSettings == null)
                {
                    _ftpSettings = FTPSettings.Create(Setting.OnlineAuctionSourceFTPURL, Setting.OnlineAuctionSourceFTPUsername, Setting.OnlineAuctionSourceFTPPassword, Setting.OnlineAuctionSourceFTPSSHKey, Setting.OnlineAuctionSourceFTPUseSSL, Setting.OnlineAuctionSourceFTPUsePassive);
                }
                return _ftpSettings;
            }
        }

        /// <summary>
        /// Decides from two flags whether to write. NoLogging true drops every message. Otherwise,
        /// ImportantLogging true keeps only messages passed with important set to true, and both
        /// flags false keeps everything. For example, NoLogging false, ImportantLogging true and
        /// important false returns without writing.
        /// </summary>
        private void WriteToTaxDeedOnlineAuctionLog(string message, bool important)
        {
            //Return if NoLogging or No ImportantLogging       
            if ((Setting.NoLogging) ||
                (!important && Setting.ImportantLogging))
                return;

            //Add Log 
            LogInfo loginfo = LogInfo.CreateNew(message, "OnlineAuction");
            // Each message is added and saved at once through the unit of work, so one log entry
            // costs one save, and a failing save throws to whoever asked for the log.
            _logInfoRepository.Add(loginfo);
            _logInfoRepository.UnitofWork.Save();
        }

        #region IOnlineAuctionProvider Members
        /// <summary>
        /// Must be called before any other member; it stores the two dependencies without checking
        /// them for null.
        /// </summary>
        public void Init(Retriever retriever, ILogInfoRepository loginfoRepository)
        {
            Setting = retriever;
            _logInfoRepository = loginfoRepository;
        }

        /// <summary>
        /// Submit a case to RenreTia Server
        /// </summary>
        /// <param name="caseInfo"></param>
        public void Submit(Case caseInfo)
        {
            // The transport is read from the setting on every call, so a setting change takes
            // effect on the next submit. A value other than UNC or FTP throws before anything is
            // written.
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

        private void SubmitToUNC(Case caseInfo)
        {
            // The submit folder is joined by concatenation, not Path.Combine, so the setting must
            // end with a separator. With a folder ending in a backslash and FileSafeCaseNumber
            // ABC123, the file is that folder plus TaxSmart_ABC123.xml.
            string filename = Setting.OnlineAuctionSourceUNCPathtoSubmitCases + "TaxSmart_" + caseInfo.FileSafeCaseNumber + ".xml";

            if (Setting.OnlineAuctionSourceUNCUseUNCSecurity)
            {
                // The Impersonator is disposed when the using block ends, so only the delete and
                // the write run inside it.
                using (new Impersonator(Setting.OnlineAuctionSourceUNCUsername, Setting.OnlineAuctionSourceUNCDomain, Setting.OnlineAuctionSourceUNCPassword))
                {
                    // Any earlier file for the same case is deleted first, so the new XML is
                    // written to a path with no leftover file for that case.
                    if (File.Exists(filename))
                        File.Delete(filename);
                    OnlineAuctionCaseData.SaveCaseToXML(caseInfo, filename, "renretia");
                }
            }
            else
            {
                if (File.Exists(filename))
                    File.Delete(filename);
                OnlineAuctionCaseData.SaveCaseToXML(caseInfo, filename, "renretia");
            }


            // Cleared only after the XML write returns. If the delete or the write throws, the
            // flag stays set and the case is still marked to be sent. The change is made on the
            // in-memory case only, and nothing in this class saves it.
            caseInfo.OnlineAuctionNeedToSend = false;
        }

        private void SubmitToFTP(Case caseInfo)
        {
            // Uses the same TaxSmart_<case number>.xml pattern as the UNC path. The name is
            // appended to the FTP submit folder setting by plain concatenation, so that setting
            // must end with the remote separator.
            string remoteFileName = "TaxSmart_" + caseInfo.FileSafeCaseNumber + ".xml";

            try
            {
                // GetTempFileName creates an empty file with a unique name. Deleting it keeps only
                // the unique path, which SaveCaseToXML then writes as a new file.
                string tmpFileName = Path.GetTempFileName();
                File.Delete(tmpFileName);

                OnlineAuctionCaseData.SaveCaseToXML(caseInfo, tmpFileName, "renretia");
                FTPWrap.Upload(FTPSettings, tmpFileName, Setting.OnlineAuctionSourceFTPFilePathToSubmitCases + remoteFileName);
                // Cleared only after Upload returns, so a failed upload leaves the case marked for
                // sending.
                caseInfo.OnlineAuctionNeedToSend = false;
                File.Delete(tmpFileName);
            }
            catch (Exception ex)
            {
                // A failure in saving, uploading or the temp-file delete is rethrown with the
                // original as the inner exception, so its type and stack stay available. If only
                // the final temp-file delete fails, the case has already been marked as sent when
                // this exception reaches the caller.
                throw new Exception("Could not upload RenreTia Data to FTP Site due to error:" + ex.Message, ex);
            }

        }

        public List<OnlineAuctionResultData> GetAuctionResults()
        {
            // Chooses the source on each call, like Submit. The list holds one entry per file
            // successfully read.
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
        /// Return Array of Data with Sale Date and XML Files containing Result data for each case that has been auctioned online
        /// </summary>
        /// <returns></returns>
        public List<OnlineAuctionResultData> GetAuctionResultsFromFTP()
        {
            // Picking which remote files to fetch is left to FTPWrap.Download. It is given the
            // receive folder, the keyword "auction" and the results document's closing tag, and
            // each returned FTPFile carries a file name and that file's full text.
            List<OnlineAuctionResultData> renretias = new List<OnlineAuctionResultData>();
            OnlineAuctionResultData renretia = null;


            //Get RenreTia Files
            List<FTPFile> Files = FTPWrap.Download(FTPSettings, Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults, "auction", "</taxdeedauction>");


            //Clean Data
            foreach (FTPFile renretiafile in Files)
            {
                renretia = OnlineAuctionResultData.LoadXML(renretiafile.Data);
                // A file that does not parse stops the whole call with an exception naming the FTP
                // location and including the raw text. Results already parsed in this call are not
                // returned, and nothing is removed, so the same file is met again on the next
                // call.
                if (renretia == null)
                    throw new Exception("Could not load Auction Results File: " + Setting.OnlineAuctionSourceFTPURL + Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults + renretiafile.FileName + "\n\n" + renretiafile.Data);
                // SourceKey is the bare file name. RemoveAuctionResultsFile later appends it to
                // the receive folder to delete this file, so it must stay unchanged between
                // reading and removal.
                renretia.SourceKey = renretiafile.FileName;
                renretia.SourceData = renretiafile.Data;
                // Each case result gets the same file name and raw text as its batch, so a single
                // result can be traced back to the file it came from.
                foreach (CaseResult result in renretia.Cases)
                {
                    result.SourceKey = renretia.SourceKey;
                    result.SourceData = renretia.SourceData;
                }
                renretias.Add(renretia);
            }
            return renretias;
        }
        /// <summary>
        /// Reads each file in the receive folder whose lower-cased name starts with "auction".
        /// Auction_1.xml and AUCTION.XML both qualify, while payment and deposit files in the same
        /// folder are left for their own readers.
        /// </summary>
        public List<OnlineAuctionResultData> GetAuctionResultsFromUNC()
        {
            List<OnlineAuctionResultData> renretias = new List<OnlineAuctionResultData>();
            OnlineAuctionResultData renretia = null;
            string renretiafile = "";
            string fileName = "";

            if (Setting.OnlineAuctionSourceUNCUseUNCSecurity)
            {
                using (new Impersonator(Setting.OnlineAuctionSourceUNCUsername, Setting.OnlineAuctionSourceUNCDomain, Setting.OnlineAuctionSourceUNCPassword))
                {
                    DirectoryInfo di = new DirectoryInfo(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults);
                    FileInfo[] files = di.GetFiles();

                    foreach (FileInfo fi in files)
                    {
                        //Get RenreTia Files
                        if (fi.Name.Length >= 3 && fi.Name.ToLower().StartsWith("auction"))
                        {
                            //Check to see if file is open.
                            try
                            {
                                // Opening with ReadWrite access and FileShare.None succeeds only
                                // if no other handle is open on the file. A file still being
                                // written elsewhere throws IOException and is skipped until a
                                // later call. The handle is closed at once, before the text is
                                // read. Failures such as UnauthorizedAccessException are not
                                // IOException and propagate.
                                using (fi.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                                {
                                }
                            }
                            catch (IOException)
                            {
                                //file is in use       
                                continue;
                            }

                            renretiafile = string.Empty;
                            // The read uses Path.Combine, but RemoveAuctionResultsFileFromUNC
                            // concatenates the same folder setting with the name. The folder
                            // setting therefore needs a trailing separator for the later delete to
                            // find the file read here.
                            fileName =   Path.Combine(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults, fi.Name);
                            renretiafile =  File.ReadAllText(fileName);

                            //Clean Data
                            renretia = OnlineAuctionResultData.LoadXML(renretiafile);
                            // As on FTP, one unparsable file ends the call, and batches read
                            // earlier in this call are dropped with it.
                            if (renretia == null)
                                throw new Exception("Could not load Auction Results File: " + fileName + "\n\n" + renretiafile);
                            renretia.SourceKey = fi.Name;
                            renretia.SourceData = renretiafile;
                            foreach (CaseResult result in renretia.Cases)
                            {
                                result.SourceKey = renretia.SourceKey;
                                result.SourceData = renretia.SourceData;
                            }
                            renretias.Add(renretia);
                        }


                    }
                }
            }
            else
            {
                // Same steps as the impersonated branch, run under the process's own identity.
                DirectoryInfo di = new DirectoryInfo(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults);
                FileInfo[] files = di.GetFiles();

                foreach (FileInfo fi in files)
                {
                    //Get RenreTia Files
                    if (fi.Name.Length >= 3 && fi.Name.ToLower().StartsWith("auction"))
                    {
                        //Check to see if file is open.
                        try
                        {
                            // Skips a file that another process still holds open.
                            using (fi.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                            {
                            }
                        }
                        catch (IOException)
                        {
                            //file is in use       
                            continue;
                        }

                        renretiafile =  string.Empty;
                        fileName =   Path.Combine(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults, fi.Name);
                        renretiafile =  File.ReadAllText(fileName);

                        //Clean Data
                        renretia = OnlineAuctionResultData.LoadXML(renretiafile);
                        if (renretia == null)
                            throw new Exception("Could not load Auction Results File: " + fileName + "\n\n" + renretiafile);
                        renretia.SourceKey = fi.Name;
                        renretia.SourceData = renretiafile;
                        foreach (CaseResult result in renretia.Cases)
                        {
                            result.SourceKey = renretia.SourceKey;
                            result.SourceData = renretia.SourceData;
                        }
                        renretias.Add(renretia);
                    }
                }
            }
            return renretias;
        }



        /// <summary>
        /// Deletes the file a batch was read from, using the SourceKey set by GetAuctionResults.
        /// Call it only after the batch has been processed, because the file cannot be read again
        /// once removed.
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

        private void RemoveAuctionResultsFileFromUNC(OnlineAuctionResultData data)
        {
            if (Setting.OnlineAuctionSourceUNCUseUNCSecurity)
            {
                using (new Impersonator(Setting.OnlineAuctionSourceUNCUsername, Setting.OnlineAuctionSourceUNCDomain, Setting.OnlineAuctionSourceUNCPassword))
                {
                    // The existence check makes removal quiet when the file is already gone, so
                    // removing the same batch twice does nothing the second time. The path is the
                    // folder setting plus SourceKey, with no separator added.
                    if (File.Exists(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults + data.SourceKey))
                        File.Delete(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults + data.SourceKey);
                }
            }
            else
            {
                if (File.Exists(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults + data.SourceKey))
                    File.Delete(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults + data.SourceKey);
            }

        }

        private void RemoveAuctionResultsFileFromFTP(OnlineAuctionResultData data)
        {
            // The delete targets the FTP receive folder setting with the stored file name appended
            // directly.
            FTPWrap.Delete(FTPSettings, Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults + data.SourceKey);
        }


        /// <summary>
        /// Same source choice as the other operations; any value other than UNC or FTP throws.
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
        /// Return Array of Data loaded from the XML Files containing Payment data for cases that have been auctioned online
        /// </summary>
        /// <returns></returns>
        public List<OnlineAuctionPaymentData> GetPaymentFilesFromFTP()
        {
            // Payments are fetched from the same receive folder as auction results and are told
            // apart only by the keyword "payment".
            List<OnlineAuctionPaymentData> renretias = new List<OnlineAuctionPaymentData>();
            OnlineAuctionPaymentData renretia = null;


            //Get RenreTia Files
            List<FTPFile> Files = FTPWrap.Download(FTPSettings, Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults, "payment", "</taxdeedauction>");


            //Clean Data
            foreach (FTPFile renretiafile in Files)
            {
                renretia = OnlineAuctionPaymentData.LoadXML(renretiafile.Data);
                // A file that fails to parse ends the call, and payments already loaded in this
                // call are dropped.
                if (renretia == null)
                    throw new Exception("Could not load Payments File: " + Setting.OnlineAuctionSourceFTPURL + Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults + renretiafile.FileName + "\n\n" + renretiafile.Data);
                // Payment data has no per-case list to tag here; only the batch gets SourceKey and
                // SourceData.
                renretia.SourceKey = renretiafile.FileName;
                renretia.SourceData = renretiafile.Data;

                renretias.Add(renretia);
            }
            return renretias;
        }

        /// <summary>
        /// Return Array of Data loaded from the XML Files containing Payment data for cases that have been auctioned online
        /// </summary>
        /// <returns></returns>
        public List<OnlineAuctionPaymentData> GetPaymentFilesFromUNC()
        {
            // Same scan as the auction-result reader, with the prefix "payment". Locked files are
            // skipped, an unparsable file throws and ends the call, and each loaded batch keeps
            // its file name for RemovePaymentFile.
            List<OnlineAuctionPaymentData> renretias = new List<OnlineAuctionPaymentData>();
            OnlineAuctionPaymentData renretia = null;
            string renretiafile = "";
            string fileName = "";

            if (Setting.OnlineAuctionSourceUNCUseUNCSecurity)
            {
                using (new Impersonator(Setting.OnlineAuctionSourceUNCUsername, Setting.OnlineAuctionSourceUNCDomain, Setting.OnlineAuctionSourceUNCPassword))
                {
                    DirectoryInfo di = new DirectoryInfo(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults);
                    FileInfo[] files = di.GetFiles();
                    foreach (FileInfo fi in files)
                    {
                        //Get RenreTia Files
                        if (fi.Name.Length >= 3 && fi.Name.ToLower().StartsWith("payment"))
                        {

                            //Check to see if file is open.
                            try
                            {
                                // Skips a file that another process still holds open; other I/O
                                // errors are not caught here.
                                using (fi.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                                {
                                }
                            }
                            catch (IOException)
                            {
                                //file is in use       
                                continue;
                            }

                            renretiafile = string.Empty;
                            // Read through Path.Combine, while RemovePaymentFileFromUNC
                            // concatenates, so the folder setting needs its trailing separator.
                            fileName =   Path.Combine(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults, fi.Name);
                            renretiafile =   File.ReadAllText(fileName);

                            //Clean Data
                            renretia = OnlineAuctionPaymentData.LoadXML(renretiafile);
                            if (renretia == null)
                                throw new Exception("Could not load Payments File: " + fileName + "\n\n" + renretiafile);
                            renretia.SourceKey = fi.Name;
                            renretia.SourceData = renretiafile;

                            renretias.Add(renretia);
                        }
                    }
                }
            }
            else
            {

                DirectoryInfo di = new DirectoryInfo(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults);
                FileInfo[] files = di.GetFiles();
                foreach (FileInfo fi in files)
                {
                    //Get RenreTia Files
                    if (fi.Name.Length >= 3 && fi.Name.ToLower().StartsWith("payment"))
                    {

                        //Check to see if file is open.
                        try
                        {
                            // Same lock test as the impersonated branch.
                            using (fi.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                            {
                            }
                        }
                        catch (IOException)
                        {
                            //file is in use       
                            continue;
                        }

                        renretiafile =  string.Empty;
                        fileName =  Path.Combine(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults, fi.Name);
                        renretiafile =   File.ReadAllText(fileName);

                        //Clean Data
                        renretia = OnlineAuctionPaymentData.LoadXML(renretiafile);
                        if (renretia == null)
                            throw new Exception("Could not load Payments File: " + fileName + "\n\n" + renretiafile);
                        renretia.SourceKey = fi.Name;
                        renretia.SourceData = renretiafile;

                        renretias.Add(renretia);
                    }
                }
            }
            return renretias;
        }



        /// <summary>
        /// Removes a payment file using the SourceKey set by GetPaymentFiles, through the transport
        /// the setting names at call time.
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

        private void RemovePaymentFileFromUNC(OnlineAuctionPaymentData data)
        {
            if (Setting.OnlineAuctionSourceUNCUseUNCSecurity)
            {
                using (new Impersonator(Setting.OnlineAuctionSourceUNCUsername, Setting.OnlineAuctionSourceUNCDomain, Setting.OnlineAuctionSourceUNCPassword))
                {
                    // Missing files are ignored, so a repeated removal is harmless; the path is
                    // the folder setting plus SourceKey.
                    if (File.Exists(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults + data.SourceKey))
                        File.Delete(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults + data.SourceKey);
                }
            }
            else
            {
                // Same check and delete as the impersonated branch, run under the process's own
                // identity.
                if (File.Exists(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults + data.SourceKey))
                    File.Delete(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults + data.SourceKey);
            }

        }

        private void RemovePaymentFileFromFTP(OnlineAuctionPaymentData data)
        {
            // Deletes from the shared FTP receive folder, the same folder payments were fetched
            // from.
            FTPWrap.Delete(FTPSettings, Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults + data.SourceKey);
        }



        /// <summary>
        /// Deposits follow the same dispatch as results and payments.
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
        /// Return Array of Data loaded from the XML Files containing Deposit data for online auctions
        /// </summary>
        /// <returns></returns>
        public List<OnlineAuctionDeposit> GetDepositFilesFromFTP()
        {
            // Deposits share the receive folder too. Here the keyword is "deposit" and the end
            // marker is the deposit document's closing tag rather than the auction one.
            List<OnlineAuctionDeposit> renretias = new List<OnlineAuctionDeposit>();
            OnlineAuctionDeposit renretia = null;


            //Get RenreTia Files
            List<FTPFile> Files = FTPWrap.Download(FTPSettings, Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults, "deposit", "</taxdeeddeposit>");


            //Clean Data
            foreach (FTPFile renretiafile in Files)
            {
                renretia = OnlineAuctionDeposit.LoadXML(renretiafile.Data);
                // One unparsable deposit file ends the call, and deposits loaded earlier in it are
                // dropped.
                if (renretia == null)
                    throw new Exception("Could not load Deposits File: " + Setting.OnlineAuctionSourceFTPURL + Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults + renretiafile.FileName + "\n\n" + renretiafile.Data);
                renretia.SourceKey = renretiafile.FileName;
                renretia.SourceData = renretiafile.Data;

                renretias.Add(renretia);
            }
            return renretias;
        }
        /// <summary>
        /// Return Array of Data loaded from the XML Files containing Deposit data for online auctions
        /// </summary>
        /// <returns></returns>
        public List<OnlineAuctionDeposit> GetDepositFilesFromUNC()
        {
            // Same scan as the other UNC readers, with the prefix "deposit", so auction and
            // payment files in the shared folder are left alone.
            List<OnlineAuctionDeposit> renretias = new List<OnlineAuctionDeposit>();
            OnlineAuctionDeposit renretia = null;
            string renretiafile = "";
            string fileName = "";

            if (Setting.OnlineAuctionSourceUNCUseUNCSecurity)
            {
                using (new Impersonator(Setting.OnlineAuctionSourceUNCUsername, Setting.OnlineAuctionSourceUNCDomain, Setting.OnlineAuctionSourceUNCPassword))
                {
                    DirectoryInfo di = new DirectoryInfo(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults);
                    FileInfo[] files = di.GetFiles();
                    foreach (FileInfo fi in files)
                    {
                        //Get RenreTia Files
                        if (fi.Name.Length >= 3 && fi.Name.ToLower().StartsWith("deposit"))
                        {

                            //Check to see if file is open.
                            try
                            {
                                // Skips a deposit file that is still held open elsewhere.
                                using (fi.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                                {
                                }
                            }
                            catch (IOException)
                            {
                                //file is in use       
                                continue;
                            }

                            renretiafile = string.Empty;
                            // Path.Combine here, concatenation in RemoveDepositFileFromUNC, so the
                            // folder setting must end with a separator for both to name the same
                            // file.
                            fileName =  Path.Combine(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults, fi.Name);
                            renretiafile =  File.ReadAllText(fileName);

                            //Clean Data
                            renretia = OnlineAuctionDeposit.LoadXML(renretiafile);
                            if (renretia == null)
                                throw new Exception("Could not load Deposits File: " + fileName + "\n\n" + renretiafile);
                            renretia.SourceKey = fi.Name;
                            renretia.SourceData = renretiafile;

                            renretias.Add(renretia);
                        }
                    }
                }
            }
            else
            {
                DirectoryInfo di = new DirectoryInfo(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults);
                FileInfo[] files = di.GetFiles();
                foreach (FileInfo fi in files)
                {
                    //Get RenreTia Files
                    if (fi.Name.Length >= 3 && fi.Name.ToLower().StartsWith("deposit"))
                    {

                        //Check to see if file is open.
                        try
                        {
                            // Same lock test as the impersonated branch.
                            using (fi.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                            {
                            }
                        }
                        catch (IOException)
                        {
                            //file is in use       
                            continue;
                        }

                        renretiafile =  string.Empty;
                        fileName =   Path.Combine(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults, fi.Name);
                        renretiafile =  File.ReadAllText(fileName);

                        //Clean Data
                        renretia = OnlineAuctionDeposit.LoadXML(renretiafile);
                        if (renretia == null)
                            throw new Exception("Could not load Deposits File: " + fileName + "\n\n" + renretiafile);
                        renretia.SourceKey = fi.Name;
                        renretia.SourceData = renretiafile;

                        renretias.Add(renretia);
                    }
                }
            }
            return renretias;
        }



        /// <summary>
        /// Removes a deposit file using the SourceKey set by GetDepositFiles.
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

        private void RemoveDepositFileFromUNC(OnlineAuctionDeposit data)
        {
            if (Setting.OnlineAuctionSourceUNCUseUNCSecurity)
            {
                using (new Impersonator(Setting.OnlineAuctionSourceUNCUsername, Setting.OnlineAuctionSourceUNCDomain, Setting.OnlineAuctionSourceUNCPassword))
                {
                    // Missing files are ignored, so removing a deposit batch twice is harmless.
                    if (File.Exists(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults + data.SourceKey))
                        File.Delete(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults + data.SourceKey);
                }
            }
            else
            {
                if (File.Exists(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults + data.SourceKey))
                    File.Delete(Setting.OnlineAuctionSourceUNCPathtoReceiveAuctionResults + data.SourceKey);
            }

        }
        private void RemoveDepositFileFromFTP(OnlineAuctionDeposit data)
        {
            // Deletes from the same FTP receive folder the deposits were fetched from.
            FTPWrap.Delete(FTPSettings, Setting.OnlineAuctionSourceFTPFilePathToReceiveAuctionResults + data.SourceKey);
        }
        #endregion
    }

}
