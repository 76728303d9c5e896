/*
 * A Holder that runs the base attach and then turns on its trigger collider; saving passes the
 * base class data through unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    public class Bowl : Holder
    {
        public override void AttachObject(GameObject obj)
        {
            base.AttachObject(obj);
            MyTrigger.enabled = true;
        }

        public override List<SaveSystem.XmlKey> Serialize()
        {
            return base.Serialize();
        }

        public override void Deserialize(List<SaveSystem.XmlKey> data)
        {
        }
    }
}
