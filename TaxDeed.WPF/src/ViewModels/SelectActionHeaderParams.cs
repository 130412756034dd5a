/*
 * Holds the result of choosing an action header: a flag saying whether one was chosen, and the
 * chosen header.
 */
using System;
using TaxDeed.Domain.Entities;

namespace TaxDeed.WPF.ViewModels
{
    public class SelectActionHeaderParams
    {
        public bool ActionSet { get; set; }
        public ActionHeader Action { get; set; }
    }
}
