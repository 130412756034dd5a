using System;

namespace TaxDeed.Domain.Entities.Custom
{
    /// <summary>
    /// Custom Credit Card Exception
    /// </summary>
    public class CreditCardException : Exception
    {
        /// <summary>
        /// ProcessMessage
        /// </summary>
        public string ProcessMessage { get; set; }

        /// <summary>
        /// Custom constructor
        /// </summary>
        /// <param name="processMessage"></param>
        public CreditCardException(string processMessage)
        {
            // Only ProcessMessage is set. The base Exception message stays the default one.
            ProcessMessage = processMessage;
        }
    }
}
