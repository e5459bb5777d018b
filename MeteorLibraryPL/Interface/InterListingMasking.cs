/*
 * Retrieves the container panels that belong to a given listing.
 */
using System.Collections.Generic;

namespace MeteorLibraryPL.Interface
{
    public interface InterListingMasking
    {
        List<InterContainerControl> FntRetrievePanels(InterListing r);
    }
}
