/*
 * Reports a fixed version number for the domain entities as a long.
 */
namespace TaxDeed.Domain.Entities
{
    public static class DomainDBVersion
    {
        public static long DomainEntitiesVersion()
        {
			return 638;
        }
    }
}
