/*
 * Tests how a check-request queue item moves through the approval levels for its amount, and how
 * denial, re-approval and automatic processing set its status.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using Xunit;

namespace TaxDeed.Domain.Tests
{
    public class ApprovalQueueTests
    {
        static CheckRequestQueue QueueItem(decimal amount)
        {
            // ApprovalLevels is static, so each QueueItem call resets it before building the item.
            // The levels are listed out of rank order. The type-9 level never applies because the
            // request type is 4.
            CheckRequest.ApprovalLevels = new List<ApprovalLevel>
            {
                new ApprovalLevel { Id = 2, Description = "Director", ApprovalRank = 2, MaxAmount = 5000m, CheckRequestTypeId = 4 },
                new ApprovalLevel { Id = 1, Description = "Supervisor", ApprovalRank = 1, MaxAmount = 1000m, CheckRequestTypeId = 4 },
                new ApprovalLevel { Id = 3, Description = "Other", ApprovalRank = 1, MaxAmount = 99999m, CheckRequestTypeId = 9 },
            };
            var q = CheckRequestQueue.CreateNew();
            q.CheckRequestTypeId = 4;
            q.Amount = amount;
            return q;
        }

        // Each approval takes the lowest level of the request's type whose limit covers the amount;
        // the item is approved once none is left. A denial undoes it, a later approval reverses the denial.
        [Theory]
        [InlineData(800, 2)]
        [InlineData(3000, 1)]
        public void ApprovalClimbsTheLevelsCoveringTheAmount(decimal amount, int approvals)
        {
            // An amount of 800 fits under both Supervisor (1000) and Director (5000), so it needs
            // two approvals and shows Director pending after the first. An amount of 3000 exceeds
            // the Supervisor limit, so a single approval finishes it.
            var q = QueueItem(amount);
            for (int i = 1; i < approvals; i++)
            {
                q.ProcessApprove("ok");
                Assert.Equal("PENDING APPROVAL - DIRECTOR", q.StatusString);
            }
            q.ProcessApprove("ok");
            Assert.Equal(eRefundStatus.APPROVED, q.Status);
            // One approval record is expected for each level passed.
            Assert.Equal(approvals, q.CheckRequestQueueApprovals.Count);

            q.ProcessDeny("wrong payee");
            Assert.Equal(eRefundStatus.DENIED, q.Status);
            q.ProcessApprove("payee fixed");
            Assert.Equal(eRefundStatus.APPROVED, q.Status);
        }

        [Fact]
        public void AutoApprovalPassesEveryLevel()
        {
            var q = QueueItem(800);
            // With autoApprove on, the item is expected to be approved and marked as
            // auto-approved. With autoDeny on, the item is expected to be denied.
            q.ProcessAuto(autoDeny: false, autoApprove: true);
            Assert.True(q.IsApproved);
            Assert.True(q.IsAutoApproved);

            q = QueueItem(800);
            q.ProcessAuto(autoDeny: true, autoApprove: false);
            Assert.True(q.IsDenied);
        }
    }
}
