/*
 * Defines a Prism event type whose subscribers receive an ImageViewAction.
 */
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.ImageViewer;

namespace TaxDeed.WPF.Events
{
    public class ImageAction : CompositePresentationEvent<ImageViewAction>
    {
    }
}
