/*
 * Runs an action chosen by a keyword typed into the selected party's CareOf field. RunMethod
 * matches the keyword and clears CareOf. Most branches then save, call a case-management or
 * service routine, and reload. The fee branches re-add fees, and the consideration branch shows a
 * value in a message box. The casexml branch writes four online-auction XML files under c:\temp
 * from the selected case and its bidder and new-owner parties.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom.OnlineAuction;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public partial class CaseViewModel : ViewModelBase
    {
        private void RunMethod()
        {
            // With no selected party there is no CareOf keyword to read, so nothing runs.
            if (SelectedParty == null) return;
            // The CareOf text, passed through CompareValue, is matched against lowercase keywords.
            // Any other text matches no case, so nothing runs and CareOf keeps its value.
            switch (SelectedParty.CareOf.CompareValue())
            {
                // CareOf is cleared before Save, so the saved party holds an empty CareOf rather
                // than the keyword. ReLoad runs last, after the service work has finished.
                case "erecordservice": SelectedParty.CareOf = ""; Save(); DoERecordServiceWork(); ReLoad(); break;
                case "auctionservice": SelectedParty.CareOf = ""; Save(); DoOnlineAuctionServiceWork(); ReLoad(); break;
                // This branch clears CareOf but does not call Save, so the cleared value is not
                // persisted here.
                case "mailreturntest":
                    SelectedParty.CareOf = "";
                    // The mail-return collection is loaded from the UNC path held in the shared
                    // settings.
                    MailReturnCollection mr2 = MailReturnCollection.LoadMailReturnCollection(Singleton.Setting.MailImportUNCPath);
                    string caseReference = mr2.GetCaseReference("92148901102492182140005263");
                    break;
                case "mailimport": SelectedParty.CareOf = ""; Save(); ServiceLocator.CaseManagementService.CheckToDoMailIntegrationWork(); ReLoad(); break;
                // The keywords taxcollectorimport and importtaxcollectorcases both reach
                // CheckToImportTaxCollectorCases.
                case "taxcollectorimport": SelectedParty.CareOf = ""; Save(); ServiceLocator.CaseManagementService.CheckToImportTaxCollectorCases(); ReLoad(); break;
                case "accountingservice": SelectedParty.CareOf = ""; Save(); ServiceLocator.CaseManagementService.CheckToProcessAccountingLinks(); ReLoad(); break;
                case "importtaxcollectorcases": SelectedParty.CareOf = ""; Save(); ServiceLocator.CaseManagementService.CheckToImportTaxCollectorCases(); ReLoad(); break;
                // The three fee branches run their re-add routine first and clear CareOf
                // afterwards. None of them calls Save or ReLoad here.
                case "defaultfees": ReAddDefaultFees(); SelectedParty.CareOf = ""; break;
                case "activefees": ReAddActiveFees(); SelectedParty.CareOf = ""; break;
                case "existingfees": ReAddExistingFees(); SelectedParty.CareOf = ""; break;
                // Shows the selected case's ERecordConsideration result, as text, in a message
                // box.
                case "consideration": SelectedParty.CareOf = ""; this._messageBoxService.Show(SelectedCase.ERecordConsideration().ToString(), "Consideration"); break;
                case "casexml":
                    SelectedParty.CareOf = "";

                    // Builds the case data from SelectedCase, so this branch needs a selected case
                    // as well as a selected party.
                    OnlineAuctionCaseData od = OnlineAuctionCaseData.GetOnlineAuctionCaseDate(SelectedCase);
                    // Any earlier file at this path is deleted before the save, and the same is
                    // done for each of the four output files.
                    if (File.Exists(@"c:\temp\CaseData.xml")) { File.Delete(@"c:\temp\CaseData.xml"); }
                    // The online auction provider from settings is passed to the case-data save.
                    od.SaveToXML(@"c:\temp\CaseData.xml", Singleton.Setting.GetOnlineAuctionProvider());

                    OnlineAuctionPaymentData opd = new OnlineAuctionPaymentData();
                    opd.Case.CaseID = SelectedCase.Id;
                    opd.Case.FileNumber = SelectedCase.CaseNumber;
                    // Each bidder field takes the last party whose type has a ProgramControl that
                    // trims and lowercases to bidder. A party type with that control must exist,
                    // because its Id is read directly. When no party matches, the null-conditional
                    // leaves the field null.
                    opd.Case.BidderNumber = SelectedCase.Parties.LastOrDefault(t=> t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "bidder").Id)?.OnLineAuctionNumber ?? null;
                    opd.Case.NewOwner = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "bidder").Id)?.PartyName ?? null;
                    // Street, City, State and Zip come from the first address of that same bidder
                    // party.
                    opd.Case.Street = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "bidder").Id)?.PartyAddresses.FirstOrDefault()?.Address1 ?? null;
                    opd.Case.City = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "bidder").Id)?.PartyAddresses.FirstOrDefault()?.City ?? null;
                    opd.Case.State = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "bidder").Id)?.PartyAddresses.FirstOrDefault()?.State ?? null;
                    opd.Case.Zip = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "bidder").Id)?.PartyAddresses.FirstOrDefault()?.Zip ?? null;
                    opd.Case.Phone = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "bidder").Id)?.Phone ?? null;
                    // The payment's name, address and phone are copied from opd.Case, so they
                    // depend on the bidder lookups above having run first.
                    opd.Payments.Add(new Payment { Amount = 500, PayType = "ACH", AuthNum = "123", Name = opd.Case.NewOwner, Street=opd.Case.Street,City=opd.Case.City,State=opd.Case.State,Zip=opd.Case.Zip,PhoneNumber = opd.Case.Phone });
                    if (File.Exists(@"c:\temp\Payment.xml")) { File.Delete(@"c:\temp\Payment.xml"); }
                    opd.SaveToXML(@"c:\temp\Payment.xml");

                    OnlineAuctionDeposit epd = new OnlineAuctionDeposit();
                    epd.Amount = 1000;
                    epd.PayType = "ACH";
                    epd.AuthNum = "456";
                    // The escrow deposit also copies the bidder number, name, address and phone
                    // from opd.Case, not from the parties directly.
                    epd.BidderNumber = opd.Case.BidderNumber;
                    epd.Name = opd.Case.NewOwner;
                    epd.Street = opd.Case.Street;
                    epd.City = opd.Case.City;
                    epd.State = opd.Case.State;
                    epd.Zip = opd.Case.Zip;
                    epd.PhoneNumber = opd.Case.Phone;
                    if (File.Exists(@"c:\temp\EscrowDeposit.xml")) { File.Delete(@"c:\temp\EscrowDeposit.xml"); }
                    epd.SaveToXML(@"c:\temp\EscrowDeposit.xml");

                    OnlineAuctionResultData rd = new OnlineAuctionResultData();
                    // The auction date is formatted as eight digits: year, month, day. A null
                    // SaleDate becomes DateTime.MinValue through GetValueOrDefault.
                    rd.AuctionDate = SelectedCase.SaleDate.GetValueOrDefault().ToString("yyyyMMdd");
                    CaseResult cr = new CaseResult();
                    cr.CaseID = SelectedCase.Id;
                    cr.FileNumber = SelectedCase.CaseNumber;
                    // The result's sale time uses the same defaulted SaleDate as the auction date
                    // above.
                    cr.SaleDateTime = SelectedCase.SaleDate.GetValueOrDefault();
                    cr.SalePrice = 75000m;
                    cr.Deposit = 1500m;
                    cr.ChWon = false;
                    cr.NoBid = false;
                    // The bidder fields of this result repeat the bidder lookup used for the
                    // payment data.
                    cr.BidderNumber = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "bidder").Id)?.OnLineAuctionNumber ?? null;
                    cr.Bidder = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "bidder").Id)?.PartyName ?? null;
                    cr.Street = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "bidder").Id)?.PartyAddresses.FirstOrDefault()?.Address1 ?? null;
                    cr.City = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "bidder").Id)?.PartyAddresses.FirstOrDefault()?.City ?? null;
                    cr.State = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "bidder").Id)?.PartyAddresses.FirstOrDefault()?.State ?? null;
                    cr.Zip = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "bidder").Id)?.PartyAddresses.FirstOrDefault()?.Zip ?? null;
                    cr.PhoneNumber = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "bidder").Id)?.Phone ?? null;
                    // The new-owner fields use the party type whose ProgramControl is newowner. A
                    // party type with that control must exist, and the last matching party
                    // supplies the name, first address and phone.
                    cr.NewOwnerName = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "newowner").Id)?.PartyName ?? null;
                    cr.NewOwnerStreet = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "newowner").Id)?.PartyAddresses.FirstOrDefault()?.Address1 ?? null;
                    cr.NewOwnerCity = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "newowner").Id)?.PartyAddresses.FirstOrDefault()?.City ?? null;
                    cr.NewOwnerState = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "newowner").Id)?.PartyAddresses.FirstOrDefault()?.State ?? null;
                    cr.NewOwnerZip = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "newowner").Id)?.PartyAddresses.FirstOrDefault()?.Zip ?? null;
                    cr.NewOwnerPhoneNumber = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == PartyTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "newowner").Id)?.Phone ?? null;
                    // Cases is given a new list here before any results are added to it.
                    rd.Cases = new List<CaseResult>();
                    rd.Cases.Add(cr);
                    // The first result is already in the list, so reusing the cr variable leaves
                    // it in place. The second result sets only its ID, file number and sale time,
                    // and marks NoBid.
                    cr = new CaseResult();
                    cr.CaseID = 34343;
                    cr.FileNumber = "2019-0045TD";
                    cr.SaleDateTime = SelectedCase.SaleDate.GetValueOrDefault();
                    cr.NoBid = true;
                    rd.Cases.Add(cr);
                    if (File.Exists(@"c:\temp\AuctionResults.xml")) { File.Delete(@"c:\temp\AuctionResults.xml"); }
                    // The results file holds both case results, written in the order they were
                    // added.
                    rd.SaveToXML(@"c:\temp\AuctionResults.xml");


                    break;
                        
            }
        }
    }
}
