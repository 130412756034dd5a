/*
 * Charges a card as a single authorize-and-capture transaction through the AuthorizeNet Gateway,
 * and records the result on the payment. SetupSettings must run first, since ProcessPayment reads
 * credentials and the test-account flag from the stored settings. QueueRequest maps the card data
 * and receipt number into gateway fields. Failures appear as payment.Status "ERROR" with
 * CreditInfo.ErrorMessage, not as exceptions.
 */
using AuthorizeNet;
using System;
using System.Collections.Specialized;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Infrastructure.Repositories.CreditCard;

public class SwipeForKidsCreditCardProvider : ICreditCardProvider
{
    private CreditCardProviderSetting _setting { get; set; }

    public SwipeForKidsCreditCardProvider()
    {
    }

    public void SetupSettings(CreditCardProviderSetting settings)
    {
        _setting = settings;
    }

    public void ProcessPayment(ReceiptPayment payment, Receipt receipt)
    {
        AuthorizeNet.IGateway gateway = null;
        AuthorizeNet.IGatewayResponse response = null;

        try
        {
            // The test flag must be explicitly true or false because it is passed to the Gateway
            // to choose the test or live account. When it is null nothing is sent and response
            // stays null.
            if (!_setting.SendRequestToTestAccount.HasValue)
            {
                payment.CreditInfo.ErrorMessage = "ERROR: Setting CreditCardProviderUseTestAccount must be True or False";
                payment.Status = "ERROR";
            }
            else
            {
                gateway = new Gateway(_setting.Username, _setting.Password, Convert.ToBoolean(_setting.SendRequestToTestAccount));
                response = gateway.Send(QueueRequest(payment, receipt.ReceiptNumber.ToString()));
            }
        }
        catch (Exception ex)
        {
            payment.CreditInfo.ErrorMessage = "ERROR: " + ex.Message;
            payment.Status = "ERROR";
        }

        if (response != null)
        {
            if (response.Approved)
            {
                payment.Status = "SUCCESS";
                // Combines authorization code and transaction id, e.g. "A1B2C3 - 40012345". It is
                // appended to ReferenceNumber with no separator.
                payment.AuthorizationCode = response.AuthorizationCode + " - " + response.TransactionID;
                payment.ReferenceNumber += payment.AuthorizationCode;
                payment.ReferenceNumber = payment.ReferenceNumber.NullSafeTrim();
            }
            else
            {
                payment.CreditInfo.ErrorMessage = "ERROR: " + response.Message;
                payment.Status = "ERROR";
            }
        }
    }

    private IGatewayRequest QueueRequest(ReceiptPayment payment, string receiptNum)
    {
        AuthorizeNet.IGatewayRequest request = new AuthorizationRequest(
            new NameValueCollection());
        request.Queue("x_type", "AUTH_CAPTURE");

        request.Queue("x_invoice_num", receiptNum);
        request.Queue("x_first_name", payment.CreditInfo.FirstName);
        request.Queue("x_last_name", payment.CreditInfo.LastName);
        request.Queue("x_card_num", payment.CreditInfo.CardNumber);
        request.Queue("x_card_type", payment.CreditInfo.CardType);
        // The month and year are joined with '+'; for strings "12" and "27" this sends "1227".
        request.Queue("x_exp_date", payment.CreditInfo.ExpirationMonth + payment.CreditInfo.ExpirationYear);
        request.Queue("x_card_code", payment.CreditInfo.CVV);
        request.Queue("x_zip", payment.CreditInfo.ZipCode);
        // Amount plus convenience fee, e.g. 100.00 + 3.50 sends "103.50". If either nullable value
        // is null, the lifted sum is null and the field is sent empty.
        request.Queue("x_amount", string.Format("{0:###0.00}", payment.PaymentAmount + payment.OutsideCreditCardFee));

        return request;
    }
}
