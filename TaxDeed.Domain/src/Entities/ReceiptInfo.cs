/*
 * Works out how much of a receipt was paid with payment types whose ProgramControl reads
 * "deferred", and copies those amounts onto fees added to a saved order. The AmountPaidByDeferred
 * overloads walk down from the params' first Case to each CaseFee and each CaseFeeDisbursement. At
 * the bottom they sum the receipt's ReceiptGL rows tied to that disbursement. Every payment-type
 * check searches the list given to the constructor.
 */
using System;
using System.Collections.Generic;

namespace TaxDeed.Domain.Entities
{
    public class ReceiptInfo
    {
        List<PaymentType> _paymenTypes;

        public ReceiptInfo(List<PaymentType> paymentTypes)
        {
            _paymenTypes = paymentTypes;
        }

        // Deferred
        public decimal AmountPaidByDeferred(ReceiptPostParams entity)
        {
            // Only entity.Case, the first entry of Cases, is counted; any other cases in the
            // params are not visited.
            decimal total = 0M;
            total+=AmountPaidByDeferred(entity, entity.Case);
            return total;
        }
        public decimal AmountPaidByDeferred(ReceiptPostParams entity, Case doc)
        {
            decimal result = 0M;
            foreach (CaseFee fee in doc.CaseFees)
                result += AmountPaidByDeferred(entity, fee);
            return result;
        }
        public decimal AmountPaidByDeferred(ReceiptPostParams entity, CaseFee docFee)
        {
            decimal result = 0M;
            foreach (CaseFeeDisbursement dis in docFee.CaseFeeDisbursements)
                result += AmountPaidByDeferred(entity, dis);
            return result;
        }
        /// <summary>
        /// Sums each GL row of the receipt whose CaseFeeDisbursementId equals this disbursement's
        /// Id and whose payment type is deferred; a null Amount counts as zero. Example: rows of 10
        /// and 5 on deferred types and 3 on another type, all for disbursement 7, give 15.
        /// </summary>
        public decimal AmountPaidByDeferred(ReceiptPostParams entity, CaseFeeDisbursement feeDisbursement)
        {
            decimal result = 0M;
            foreach (ReceiptGL gl in entity.Receipt.ReceiptGLs)
                if (gl.CaseFeeDisbursementId == feeDisbursement.Id && IsGLPaidByDeferred(gl))
                    result += gl.Amount.GetValueOrDefault(0M);
            return result;
        }

        /// <summary>
        /// A null or non-positive PaymentTypeId returns false without scanning. Otherwise the first
        /// payment type with that Id is taken and its ProgramControl is passed through NullSafeTrim
        /// and lower-cased before comparing; an Id with no matching payment type returns false.
        /// </summary>
        public bool IsGLPaidByDeferred(ReceiptGL gl)
        {
            PaymentType pt = null;
            if (gl.PaymentTypeId.GetValueOrDefault(0) > 0)
            {
                foreach (PaymentType ptr in _paymenTypes)
                {
                    if (ptr.Id == gl.PaymentTypeId.GetValueOrDefault(0))
                    {
                        pt = ptr;
                        break;
                    }
                }

                if (pt != null && pt.ProgramControl.NullSafeTrim().ToLower() == "deferred")
                    return true;
            }
            return false;
        }
        public bool IsPaymentDeferred(ReceiptPayment payment)
        {
            PaymentType pt = null;
            if (payment.PaymentTypeId.GetValueOrDefault(0) > 0)
            {
                foreach (PaymentType ptr in _paymenTypes)
                {
                    if (ptr.Id == payment.PaymentTypeId.GetValueOrDefault(0))
                    {
                        pt = ptr;
                        break;
                    }
                }

                if (pt != null && pt.ProgramControl.NullSafeTrim().ToLower() == "deferred")
                    return true;
            }
            return false;
        }
        /// <summary>
        /// A disbursement with no deferred GL rows still ends up overridden, with an amount of
        /// zero.
        /// </summary>
        public void SetDeferredAmountOnFee(ReceiptPostParams entity, CaseFee newFee)
        {
            foreach (CaseFeeDisbursement dis in newFee.CaseFeeDisbursements)
            {
                dis.OverridenAmount = AmountPaidByDeferred(entity, dis);
                dis.Overriden = true;
            }
        }

        public void AddDeferredFeesToOrder(List<ReceiptPostParams> entities, Case order)
        {
            // An order whose Id is still 0 is rejected with an exception before any fee is cloned
            // or added.
            if (order.Id == 0)
                throw new Exception("Cannot add to deferred, order not saved");
            foreach (ReceiptPostParams entity in entities)
            {
                foreach (CaseFee fee in entity.Case.CaseFees)
                {
                    // Only fees with a positive deferred total are copied.
                    if (AmountPaidByDeferred(entity, fee) > 0M)
                    {
                        CaseFee newFee = fee.Clone(false);
                        // SetDeferredAmountOnFee matches GL rows by each disbursement's Id, so it
                        // runs on the clone before WipeClonesIds is called.
                        SetDeferredAmountOnFee(entity, newFee);
                        newFee.WipeClonesIds();
                        order.AddFee(newFee);
                    }
                }
                foreach (ReceiptPayment payment in entity.Receipt.ReceiptPayments)
                {
                    IsPaymentDeferred(payment);
                }
            }
        }
    }
}
