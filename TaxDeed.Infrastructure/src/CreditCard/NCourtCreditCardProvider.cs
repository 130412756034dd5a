/*
 * Charges a card payment for a receipt through the PartnerWebSvcs web service and writes the
 * outcome back onto the ReceiptPayment. SetupSettings stores the provider settings, and
 * ProcessPayment reads them first, so SetupSettings must be called before any payment.
 * ProcessPayment builds the service client and a PaymentInfo through two helpers. The helpers
 * report problems into a shared StringBuilder instead of throwing, and the service is called only
 * while that builder is empty. The outcome is written as payment.Status "SUCCESS" or "ERROR", with
 * the reason in CreditInfo.ErrorMessage on error.
 */
using System;
using System.Text;
using TaxDeed.Infrastructure.PartnerService;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.Entities.Custom;

namespace TaxDeed.Infrastructure.Repositories.CreditCard
{
    public class NCourtCreditCardProvider : ICreditCardProvider
    {
        /// <summary>
        /// Holds whatever SetupSettings last received and is null until then. ProcessPayment reads
        /// it outside its try block, so a missing setup throws straight out of ProcessPayment.
        /// </summary>
        private CreditCardProviderSetting _setting { get; set; }

        public NCourtCreditCardProvider()
        {
        }

        public void SetupSettings(CreditCardProviderSetting settings)
        {
            this._setting = settings;
        }

        public void ProcessPayment(ReceiptPayment payment, Receipt receipt)
        {
            // A test-account request is refused before any work is done, because this provider
            // selects test or live only through the Username setting.
            if (_setting.SendRequestToTestAccount == true)
            {
                payment.CreditInfo.ErrorMessage = "ERROR: The NCourt payment provider depends on setting UserName to direct to a test/live account.  Set CreditCardProviderUseTestAccount to False. ";
                payment.Status = "ERROR";
                return;
            }

            // Put together parameters 
            StringBuilder paramErrors = new StringBuilder();

            // passcode is never filled in, so it goes to MakePayment as an empty string.
            string passcode = string.Empty;
            string username = _setting.Username;
            string password = _setting.Password;

                PaymentInfo info = null;
                PartnerWebSvcs webServ = null;
                AuthorizationReturn pResult = null;

            // Both helpers run even if the first one fails, so paramErrors can collect more than
            // one problem. MakePayment runs only when both objects exist and no error has been
            // recorded.
            try
            {
                webServ = GetPartnerWebSvcs(ref paramErrors);
                info = GetPaymentInfo(ref paramErrors, payment, receipt);

                if (webServ != null && info != null)
                {
                    // Verify payment

                    string transactionID = receipt.ReceiptNumber.ToString();
                    // ReceiptNumber becomes the transaction ID sent to the service. An empty or
                    // blank value is recorded as an error and blocks the call.
                    if (string.IsNullOrWhiteSpace(transactionID))
                    {
                        paramErrors.AppendLine("Error: FENRIZA Receipt Number is required.");
                    }

                    // The amount is converted to double for the service. Anything under one cent
                    // is rejected, such as 0.009 or a negative amount, while 0.01 passes.
                    double amount = System.Convert.ToDouble(payment.PaymentAmount);
                    if (amount < 0.01)
                    {
                        paramErrors.AppendLine("The amount is invalid.");
                    }

                    if (paramErrors.Length == 0)
                    {
                        pResult = webServ.MakePayment(passcode, info.PaidName, transactionID, amount, info, username, password);
                    }
                }
            }
            catch (Exception ex)
            {
                pResult = null;
                payment.CreditInfo.ErrorMessage = "ERROR: " + ex.Message;
                payment.Status = "ERROR";
            }

            // A null result with nothing recorded gets its own note, so the error message built
            // below is never just "ERROR: ".
            if (pResult == null && paramErrors.Length == 0)
            {
                payment.Status = "ERROR";
                paramErrors.AppendLine("Error:  partnerWebSvcs.MakePayment() returned null");
            }

            if (pResult != null)
            {
                if (pResult.AuthorizationSuccess)
                {
                    // On success the authorization invoice is stored as the code and appended to
                    // the existing ReferenceNumber. String concatenation treats a null
                    // ReferenceNumber as empty, so in that case it becomes just the code.
                    payment.Status = "SUCCESS";
                    payment.AuthorizationCode = pResult.AuthorizationInvoice;
                    payment.ReferenceNumber += payment.AuthorizationCode;
                    payment.ReferenceNumber = payment.ReferenceNumber.NullSafeTrim();
                }
                else
                {
                    payment.CreditInfo.ErrorMessage = "ERROR: " + pResult.AuthorizationMessage;
                    payment.Status = "ERROR";
                }
            }

            // Any null result ends as an error whose message is everything gathered in
            // paramErrors, one entry per line.
            if (pResult == null)
            {
                payment.Status = "ERROR";
                payment.CreditInfo.ErrorMessage = "ERROR: " + paramErrors.ToString();
            }

        }


        /// <summary>
        /// A constructor failure is caught here: its full exception text is appended to
        /// errorMessages and null is returned, so ProcessPayment skips the call.
        /// </summary>
        private PartnerWebSvcs GetPartnerWebSvcs(ref StringBuilder errorMessages)
        {
            PartnerWebSvcs svcs = null;
            try
            {
                svcs = new PartnerWebSvcs();
            }
            catch (Exception ex)
            {
                svcs = null;
                errorMessages.AppendLine(ex.ToString());
            }
            return svcs;
        }

        /// <summary>
        /// Street, city and state come from the receipt, while ZIP and card data come from
        /// CreditInfo. Any exception while copying returns null with the exception text appended.
        /// </summary>
        private PaymentInfo GetPaymentInfo(ref StringBuilder errorMessages, ReceiptPayment payment, Receipt receipt)
        {
            PaymentInfo info = null;
            try
            {
                info = new 
                    PaymentInfo();
                info.PaidName = string.Format("{0} {1}", payment.CreditInfo.FirstName, payment.CreditInfo.LastName);
                info.AddressStreet = receipt.Address1;
                info.AddressCity = receipt.City;
                info.AddressState = receipt.State;
                info.AddressZip = payment.CreditInfo.ZipCode;
                info.CardType = payment.CreditInfo.CardType;
                info.PaymentType = "ccard";
                info.Email = string.Empty; //Not available
                info.CardNum = payment.CreditInfo.CardNumber;
                info.CVVCode = payment.CreditInfo.CVV;
                info.ExpMonth = payment.CreditInfo.ExpirationMonth;
                info.ExpYear = payment.CreditInfo.ExpirationYear;

                 

                // PaidName is "first last". With both parts empty or null it is a single space,
                // which trims to empty and is flagged here. info is still returned, and the
                // recorded error alone is what blocks the call.
                if (info.PaidName.Trim() == string.Empty)
                {
                    errorMessages.AppendLine("PaidName is required");
                }
            }
            catch (Exception ex)
            {
                info = null;
                errorMessages.AppendLine(ex.ToString());
            }
            return info;
        }
    }
}
