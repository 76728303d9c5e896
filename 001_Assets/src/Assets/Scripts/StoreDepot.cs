/*
 * Implements a depot that uses the base place search only when activating the object, and
 * otherwise returns the first entry of DepotPlaces.
 */
using SaveSystem;

namespace GoldDigger
{
    public class StoreDepot : Depot
    {


        #region Methods

        public override DepotPlace GetFirstPlace(DepotPlace.DepotType type, bool setobjectactive = false)
        {
            if (setobjectactive)
            {
                return base.GetFirstPlace(type, setobjectactive);
            }

            return DepotPlaces[0];
        }
        #endregion


    }

}
