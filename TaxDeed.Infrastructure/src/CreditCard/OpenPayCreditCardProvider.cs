/*
 * Posts a card payment to a configured endpoint as a URL-encoded form, and records the outcome on
 * the payment itself. ProcessPayment needs SetupSettings to have run first, since it reads the
 * endpoint, credentials and test flag from the stored settings. Serialize builds the form body,
 * with each value escaped by FormEncode. InterpretResponse then reads the pipe-delimited reply
 * into an approved or denied result. Every outcome is reported through payment.Status ("SUCCESS"
 * or "ERROR") and CreditInfo.ErrorMessage rather than by throwing. Apart from the test-account
 * refusal, CreditInfo is also written to payment.Info as XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Infrastructure.Repositories.CreditCard;

public class OpenPayCreditCardProvider : ICreditCardProvider
{
    /// <summary>
    /// Stays null until SetupSettings is called; ProcessPayment dereferences it without a check.
    /// </summary>
    private CreditCardProviderSetting _setting { get; set; }

    public OpenPayCreditCardProvider()
    {
    }

    public void SetupSettings(CreditCardProviderSetting settings)
    {
        _setting = settings;
    }

    public void ProcessPayment(ReceiptPayment payment, Receipt receipt)
    {
        // The test-account switch is refused here because only the endpoint selects test or live.
        // This early return also skips the XML write to payment.Info at the end.
        if (_setting.SendRequestToTestAccount.HasValue && _setting.SendRequestToTestAccount == true)
        {
            payment.CreditInfo.ErrorMessage = "ERROR: The OpenPay payment provider depends on CreditCardProviderEndpoint to direct to a test account.  Set CreditCardProviderUseTestAccount to False. ";
            payment.Status = "ERROR";
            return;
        }

        try
        {
            //  Create POST URL
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_setting.EndPoint);

            //  Custom Parameters
            request.KeepAlive = false;
            request.AllowAutoRedirect = false;
            // Timeout is in milliseconds, so the request is abandoned after 180 seconds.
            request.Timeout = 180000;

            // POST Variables
            Byte[] byteRequest = Encoding.GetEncoding(1252).GetBytes(Serialize(payment));

            // ContentLength is the byte count after code page 1252 encoding, so it must be taken
            // from byteRequest and not from the string length.
            request.ContentLength = byteRequest.Length;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            using (var requestStream = request.GetRequestStream())
            {
                requestStream.Write(byteRequest, 0, byteRequest.Length); //  write data to request stream
            }

            //  Get Response from POST
            using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
            {
                using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                {
                    payment.CreditInfo.Response = reader.ReadToEnd();

                    // On approval, " AuthCode=<code>" is appended to ReferenceNumber and the
                    // result trimmed. A null ReferenceNumber yields "  AuthCode=<code>" before the
                    // trim.
                    if (InterpretResponse(payment.CreditInfo.Response, out string status, out string authCode))
                    {
                        payment.Status = "SUCCESS";
                        payment.AuthorizationCode = authCode;
                        payment.ReferenceNumber += "  AuthCode=" + payment.AuthorizationCode;
                        payment.ReferenceNumber = payment.ReferenceNumber.NullSafeTrim();
                    }
                    else
                    {
                        payment.CreditInfo.ErrorMessage = "ERROR: " + status;
                        payment.Status = "ERROR";
                    }
                }
            }

        }
        catch (WebException ex)
        {
            // Timeouts, refused connections and non-success HTTP statuses thrown by GetResponse
            // land here, with the endpoint included for diagnosis.
            payment.CreditInfo.ErrorMessage = "ERROR: Communications Failure on Credit Payment to url  " + _setting.EndPoint.ToString() + ": " + ex.ToString();
            payment.Status = "ERROR";
        }
        catch (Exception ex)
        {
            payment.CreditInfo.ErrorMessage = "ERROR: " + ex.ToString();
            payment.Status = "ERROR";
        }

        //   Write the CreditInfo (object)  to payment.Info as an xml string
        try
        {
            // Runs after success and after either catch, so the response or error text is kept in
            // payment.Info. A serialization failure overwrites Status with "ERROR" even when the
            // charge itself succeeded.
            using (var oSW = new StringWriter())
            {
                var oSerializer = new XmlSerializer(typeof(CreditCardInformation));
                oSerializer.Serialize(oSW, payment.CreditInfo);
                payment.Info = oSW.ToString();
            }
        }
        catch (Exception)
        {
            payment.CreditInfo.ErrorMessage = "ERROR: Could not serialize information.";
            payment.Status = "ERROR";
        }
    }

    /// <summary>
    /// Scans each line, splits it on '|', and splits each segment on '='. Keys are matched
    /// case-insensitively, and later segments override earlier ones. For example,
    /// "rc=0|paymentuniqueid=881" gives true, code "881", status "Approved".
    /// "rc=0|message=Declined" gives false with status "Declined". "paymentuniqueid=-1" leaves the
    /// flag as the earlier segments set it. Segments without '=' are ignored.
    /// </summary>
    private static bool InterpretResponse(string result, out string responseCode, out string authorizationCode)
    {
        bool boolAuthorized = false;
        responseCode = string.Empty;
        authorizationCode = string.Empty;

        //   Get response
        ASCIIEncoding encoding = new ASCIIEncoding();
        byte[] byteArray = encoding.GetBytes(result);
        MemoryStream stream = new MemoryStream(byteArray);
        StreamReader sr = new StreamReader(stream);
        while (sr.Peek() >= 0)
        {
            string s = sr.ReadLine();
            foreach (string strSegment in s.Split('|'))
            {
                if (strSegment.IndexOf("=") >= 0)
                {
                    string[] strParams = strSegment.Split('=');
                    switch (strParams[0].ToLower())
                    {
                        case "rc":
                            if (strParams[1] == "0")
                            {
                                boolAuthorized = true;
                            }
                            else
                            {
                                boolAuthorized = false;
                            }
                            break;
                        case "message":
                            boolAuthorized = false;
                            responseCode = strParams[1];
                            break;
                        case "errormsg":
                            boolAuthorized = false;
                            responseCode = strParams[1];
                            break;
                        case "paymentuniqueid":
                            authorizationCode = strParams[1];
                            //   A payment id of -1 means the payment was not accepted
                            if (authorizationCode.Trim() != "-1")
                            {
                                boolAuthorized = true;
                            }
                            break;
                    }
                }
            }
        }
        //   If no response message was returned, report the authorization result.
        if (responseCode.Trim().Length ==  0)
        {
            if (boolAuthorized)
            {
                responseCode = "Approved";
            }
            else
            {
                responseCode = "Denied";
            }
        }

        return boolAuthorized;
    }

    /// <summary>
    /// Produces
    /// "UserID=..&amp;serviceID=..&amp;BILL_TO_FNAME=..&amp;...&amp;PAYMENT_AMOUNT=..&amp;CONV_FEE=..&amp;mode=AS".
    /// The '&amp;' before mode is supplied by the last Append, since CONV_FEE carries no trailing
    /// separator.
    /// </summary>
    private string Serialize(ReceiptPayment payment)
    {
        //  Build the form post parameters sent by ProcessPayment
        var sb = new StringBuilder();

        sb.Append(string.Format("{0}={1}&", "UserID", FormEncode(_setting.Username)));
        sb.Append(string.Format("{0}={1}&", "serviceID", FormEncode(_setting.Password)));
        sb.Append(string.Format("{0}={1}&", "BILL_TO_FNAME", FormEncode(payment.CreditInfo.FirstName)));
        sb.Append(string.Format("{0}={1}&", "BILL_TO_LNAME", FormEncode(payment.CreditInfo.LastName)));
        sb.Append(string.Format("{0}={1}&", "CARD_NUMBER", FormEncode(payment.CreditInfo.CardNumber)));
        sb.Append(string.Format("{0}={1}&", "CARD_TYPE", FormEncode(payment.CreditInfo.CardType)));
        sb.Append(string.Format("{0}={1}&", "CARD_EXP_MONTH", FormEncode(payment.CreditInfo.ExpirationMonth)));
        sb.Append(string.Format("{0}={1}&", "CARD_EXP_YEAR", FormEncode(payment.CreditInfo.ExpirationYear)));
        sb.Append(string.Format("{0}={1}&", "CVV", FormEncode(payment.CreditInfo.CVV)));
        sb.Append(string.Format("{0}={1}&", "ZIPCODE", FormEncode(payment.CreditInfo.ZipCode)));
        // The "###0.00" format always gives two decimals and at least one integer digit: 1234.5
        // becomes "1234.50" and 0.5 becomes "0.50". A null amount or fee is sent as "0.00".
        sb.Append(string.Format("{0}={1}&", "PAYMENT_AMOUNT", string.Format("{0:###0.00}", payment.PaymentAmount.GetValueOrDefault())));
        sb.Append(string.Format("{0}={1}", "CONV_FEE", string.Format("{0:###0.00}", payment.OutsideCreditCardFee.GetValueOrDefault())));
        sb.Append("&mode=AS");

        return sb.ToString();
    }

    /// <summary>
    /// Encodes the value's code page 1252 bytes. Letters, digits and - _ . * pass through, a space
    /// becomes '+', and every other byte becomes %XX in upper-case hex. For example, "O'Neil Jr"
    /// becomes "O%27Neil+Jr". A null value encodes to an empty string.
    /// </summary>
    private static string FormEncode(object value)
    {
        string text = Convert.ToString(value) ?? string.Empty;
        var sb = new StringBuilder();
        foreach (byte b in Encoding.GetEncoding(1252).GetBytes(text))
        {
            char c = (char)b;
            if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
                sb.Append(c);
            else if (c == ' ')
                sb.Append('+');
            else
                sb.AppendFormat("%{0:X2}", b);
        }
        return sb.ToString();
    }
    

}
