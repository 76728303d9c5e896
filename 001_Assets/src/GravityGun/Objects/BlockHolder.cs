/*
 * Holder whose CanOperate flag can only be changed while nothing is held; assignments are ignored
 * otherwise.
 */
using UnityEngine;

namespace GoldDigger
{
    public class BlockHolder : Holder
    {
        protected bool _canOperate = true;

        public bool CanOperate
        {
            get { return _canOperate; }
            set
            {
                if (ObjectInHolder == null)
                    _canOperate = value;
            }
        }
    }
}
