/*
 * Provides a rope holder that adds a numeric switch id and inherits all behaviour unchanged.
 */
using UnityEngine;
namespace GoldDigger
{
    public class RopeHolderPowerStation : RopeHolder {

        public int SwitchId;

    }
}
