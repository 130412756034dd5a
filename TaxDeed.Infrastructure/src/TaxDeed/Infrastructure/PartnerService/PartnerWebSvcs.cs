// Stands in for the card processor's partner web service (the generated proxy holds only its
// delegates): no processor is reachable here, so every payment is answered as declined.
namespace TaxDeed.Infrastructure.PartnerService
{
    /// <summary>
    /// A plain carrier: every field, including the card number, CVV and expiry month and year, is a
    /// string with no checks here.
    /// </summary>
    public class PaymentInfo
    {
        public string PaidName { get; set; }
        public string AddressStreet { get; set; }
        public string AddressCity { get; set; }
        public string AddressState { get; set; }
        public string AddressZip { get; set; }
        public string CardType { get; set; }
        public string PaymentType { get; set; }
        public string Email { get; set; }
        public string CardNum { get; set; }
        public string CVVCode { get; set; }
        public string ExpMonth { get; set; }
        public string ExpYear { get; set; }
    }

    public class AuthorizationReturn
    {
        /// <summary>
        /// False on every result MakePayment builds.
        /// </summary>
        public bool AuthorizationSuccess { get; set; }
        /// <summary>
        /// MakePayment never sets it, so it is null in every result.
        /// </summary>
        public string AuthorizationInvoice { get; set; }
        public string AuthorizationMessage { get; set; }
    }

    public class PartnerWebSvcs
    {
        /// <summary>
        /// No argument is read and nothing is thrown. Each call, whatever the amount or card,
        /// returns AuthorizationSuccess false with the message "Declined".
        /// </summary>
        public AuthorizationReturn MakePayment(string passcode, string paidName, string transactionId, double amount, PaymentInfo info, string username, string password)
        {
            return new AuthorizationReturn { AuthorizationSuccess = false, AuthorizationMessage = "Declined" };
        }
    }

    /// <summary>
    /// Each of these args classes carries only Error, Cancelled and UserState from
    /// AsyncCompletedEventArgs, with no result value.
    /// </summary>
    public class CalcConvenienceFeeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs { public CalcConvenienceFeeCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { } }
    public class MakePaymentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs { public MakePaymentCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { } }
    public class PayCitationsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs { public PayCitationsCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { } }
    public class PayCitationsSecureCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs { public PayCitationsSecureCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { } }
}
