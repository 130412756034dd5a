/*
 * Defines the repository contract for VersionInfo records: list all, add, modify, delete and fetch
 * by long id, alongside Init with the logged-in user id, an IUnitofWork property and
 * GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IVersionInfoRepository
    {
        List<VersionInfo> GetAll();

        void Modify(VersionInfo entity);

        void Delete(VersionInfo entity);

        void Add(VersionInfo entity);

        VersionInfo ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
