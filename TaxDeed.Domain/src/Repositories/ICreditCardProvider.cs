using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    /// <summary>
    /// Serves as an adapter between a credit card provider and TaxDeed.NET
    /// </summary>
    public interface ICreditCardProvider
    {
        /// <summary>
        /// Charges one receipt payment through the provider configured by SetupSettings.
        /// </summary>
        void ProcessPayment(ReceiptPayment payment, Receipt receipt);
        void SetupSettings(Entities.Custom.CreditCardProviderSetting settings);
    }
}
