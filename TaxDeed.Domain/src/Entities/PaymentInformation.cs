/*
 * Carries the details of one payment: a nullable NSF flag, a flag asking for NSF or un-NSF
 * processing, and credit card data with reference and authorization codes. It has no behavior.
 */
using System.Dynamic;
using ExpressMath;
using System.Runtime.CompilerServices;

using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
  public class PaymentInformation
  {
    #region NSF Case.
    public bool? NSF { get; set; }
    public bool ProcessNSFOrUnNSFCheck { get; set; }
    #endregion NSF Case.

    #region Credit Card Info.
    public CreditCardInformation CreditInfo { get; set; }
    public string ReferenceNumber { get; set; }
    public string AuthorizationCode { get; set; }
    #endregion Credit Card Info.
  }
}
