using System.Collections.Generic;

namespace GoldDigger
{
    // The owner of a TransportGUI list: the machines to move between claims and their destinations.
    public interface ITransportClass
    {
        Dictionary<SellableObject, TransportCandidate> GetDictionary();

        void RefreshTransportButton();

        void RefreshPrices();
    }
}
