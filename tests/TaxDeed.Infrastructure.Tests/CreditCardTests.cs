/*
 * Runs each card provider's ProcessPayment with settings built in the test and checks that the
 * payment ends with status ERROR and the expected message. In the NCourt case with the test
 * account switched on, the refusal is a settings message instead of a decline.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.Repositories.CreditCard;
using Xunit;

namespace TaxDeed.Infrastructure.Tests
{
    public class CreditCardTests
    {
        // No card processor is reachable here: the stand-ins decline, and the provider turns the
        // answer (or its own check) into the payment's status and message.
        [Theory]
        [InlineData(typeof(SwipeForKidsCreditCardProvider), "False", "ERROR: This transaction has been declined.")]
        [InlineData(typeof(NCourtCreditCardProvider), "False", "ERROR: Declined")]
        [InlineData(typeof(NCourtCreditCardProvider), "True", "ERROR: The NCourt payment provider depends on setting UserName to direct to a test/live account.  Set CreditCardProviderUseTestAccount to False. ")]
        public void CardPaymentIsRefusedWithTheReason(System.Type providerType, string useTestAccount, string message)
        {
            var settings = new List<Setting>();
            // Each key/value pair becomes a Setting; only the test-account flag changes between
            // cases.
            foreach (var kv in new[] { new[] { "CreditCardProviderEndpoint", "https://cards.example" }, new[] { "CreditCardProviderUsername", "user" }, new[] { "CreditCardProviderPassword", "pass" }, new[] { "CreditCardProviderUseTestAccount", useTestAccount } })
                settings.Add(new Setting { SettingKey = kv[0], SettingValue = kv[1] });
            var provider = (ICreditCardProvider)System.Activator.CreateInstance(providerType);
            provider.SetupSettings(new CreditCardProviderSetting(new Setting.Retriever(settings)));
            var payment = new ReceiptPayment { PaymentAmount = 25m, CreditInfo = new CreditCardInformation { FirstName = "Ann", LastName = "Lee", CardNumber = "4111111111111111", ExpirationMonth = "12", ExpirationYear = "30" } };

            // Nothing is returned; the provider writes its outcome onto the payment and its
            // CreditInfo, which the assertions read.
            provider.ProcessPayment(payment, new Receipt { ReceiptNumber = 1001 });

            Assert.Equal("ERROR", payment.Status);
            // Compared whole, including the "ERROR: " prefix and, in the NCourt settings case, the
            // trailing space.
            Assert.Equal(message, payment.CreditInfo.ErrorMessage);
        }
    }
}
