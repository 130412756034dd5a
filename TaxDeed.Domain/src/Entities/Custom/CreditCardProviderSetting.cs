using System.Linq;

using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Entities.Custom
{
    /// <summary>
    /// Reads the card provider settings from the retriever when it is constructed. It never throws
    /// on bad settings and reports them through ErrorText instead.
    /// </summary>
    public class CreditCardProviderSetting
    {
        /// <summary>
        /// Endpoint for service
        /// </summary>
        public string EndPoint { get; set; }
        /// <summary>
        /// Credit Card provider username
        /// </summary>
        public string Username { get; set; }
        /// <summary>
        /// Credit Card provider password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// The send request to test account.
        /// </summary>
        public bool? SendRequestToTestAccount { get; set; }

        /// <summary>
        /// Null when all required settings are present. Otherwise it holds a message naming the
        /// three settings.
        /// </summary>
        public string ErrorText;

        /// <summary>
        /// Credit Card Provider Setting
        /// </summary>
        /// <param name="retriever"></param>
        public CreditCardProviderSetting(Setting.Retriever retriever)
        {
            EndPoint = retriever.GetCreditCardProviderEndpoint();
            Username = retriever.GetCreditCardProviderUsername();
            Password = retriever.GetCreditCardProviderPassword();
            // SendRequestToTestAccount is nullable and not part of the blank check.
            SendRequestToTestAccount = retriever.GetCreditCardProviderUseTestAccount();

            // Check parameters
            if ((new string[] {EndPoint, Username, Password}).Any(x => string.IsNullOrWhiteSpace(x)))
                this.ErrorText = "One or more settings is blank, wrong case or contains trailing blanks. (CreditCardProviderEndpoint, CreditCardProviderUsername,  CreditCardProviderPassword)";
        }
    }
}
