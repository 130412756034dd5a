/*
 * Builds a case, takes its DBSynch copy, serializes both with FastSerialize and compares their
 * top-level elements.
 */
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Xml.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using Xunit;

namespace TaxDeed.Infrastructure.Tests
{
    public class CaseAuditTests
    {
        // CaseRepository.Modify writes the audit's new value from the case and its old value
        // from the case's DBSynch, which Copy() makes without the status list.
        [Fact]
        public void ModifiedCaseAuditWritesTheOldAndTheNewValuesWithTheSameFields()
        {
            var entity = new Case { Id = 7, CaseNumber = "2019-0042", StatusId = 3 };
            entity.StatusList = new List<Status> { new Status { Id = 3, OnlineAuctionCode = "A" } };
            // Runs after the fields are set, so the copy is expected to carry CaseNumber
            // 2019-0042.
            entity.UpdateDBCopy();
            var dbEntity = entity.DBSynch;

            // GetObjectType maps an Entity Framework proxy type to its entity type and leaves a
            // plain Case as it is, so the document is named after the entity.
            string newValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name,
                TypeAccessor.Create(entity.GetType()));
            string oldValue = FastSerialize.SerializeObject(dbEntity, ObjectContext.GetObjectType(dbEntity.GetType()).Name,
                TypeAccessor.Create(dbEntity.GetType()));

            var oldFields = XElement.Parse(oldValue).Elements().ToList();
            // Both documents must list the same field names in the same order.
            Assert.Equal(XElement.Parse(newValue).Elements().Select(x => x.Name), oldFields.Select(x => x.Name));
            Assert.Equal("2019-0042", oldFields.Single(x => x.Name == "CaseNumber").Value);
        }
    }
}
