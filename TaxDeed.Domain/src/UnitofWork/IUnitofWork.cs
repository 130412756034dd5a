/*
 * Declares the unit of work that many repositories expose as a property. Its one member is Save,
 * which takes no arguments and returns nothing.
 */
namespace TaxDeed.Domain.UnitofWork
{
    public interface IUnitofWork
    {

        void Save();
    }
}
