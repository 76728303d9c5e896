/*
 * Declares an EGModule subclass that adds nothing beyond a parameterless constructor.
 */
using UnityEngine;

namespace DalvoDor.EGSystem
{
    public class EGModuleTemplate : EGModule
    {
        public EGModuleTemplate ()
        {
        }
    }
}
