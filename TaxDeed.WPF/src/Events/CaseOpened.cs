/*
 * Defines a Prism event type whose subscribers receive a Case entity.
 */
using Microsoft.Practices.Prism.Events;
using TaxDeed.Domain.Entities;

namespace TaxDeed.WPF.Events
{
    public class CaseOpened : CompositePresentationEvent<Case>
    {
    }
}
