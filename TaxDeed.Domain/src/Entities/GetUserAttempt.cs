/*
 * Carries the result of a user lookup: the User found, or a failure reason whose absence means
 * success.
 */
using System;

namespace TaxDeed.Domain.Entities
{
    public class GetUserAttempt : IDisposable
    {
        public TaxDeed.Domain.Entities.User User { get; set; }

        public string FailureReason { get; set; }

        public bool Success
        {
            get
            {
                // A reason made only of spaces still counts as success.
                return FailureReason == null || FailureReason.Trim().Length == 0;
            }
        }

        public void Dispose()
        {
            this.User = null;
        }
    }
}
