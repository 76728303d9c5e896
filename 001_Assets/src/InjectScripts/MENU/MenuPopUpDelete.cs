/*
 * Its close behaviour is the unchanged base MenuPopUp one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GoldDigger
{
    public class MenuPopUpDelete : MenuPopUp
    {
        public override void HidePopUp(bool exit)
        {
            base.HidePopUp(exit);
        }
    }
}
