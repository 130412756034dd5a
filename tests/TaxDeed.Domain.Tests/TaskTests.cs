using System;
using TaxDeed.Domain.Entities;
using Xunit;

namespace TaxDeed.Domain.Tests
{
    public class TaskTests
    {
        // The task type's rule is applied step by step from the sale date (Friday 3/20/2026);
        // a weekday step moves to the previous or next such weekday.
        [Theory]
        [InlineData("-10d", "2026-03-10")]
        [InlineData("-1w-fri", "2026-03-06")]
        [InlineData("+2mon", "2026-03-30")]
        [InlineData("1m", "2026-04-20")]
        public void DueDateFollowsTheTaskTypeRule(string rule, string due)
        {
            var task = new Task();
            task.SetDueDate(new TaskType { DueDateCalculation = rule }, new DateTime(2026, 3, 20));
            Assert.Equal(DateTime.Parse(due), task.TaskDate);
        }
    }
}
