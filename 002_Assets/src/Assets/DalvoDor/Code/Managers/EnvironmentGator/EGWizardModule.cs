/*
 * Module registered as "Wizard" with ID 0 and revision 0.1 when enabled. Its module-info and logic
 * initialization only forward to the base EGModule, so it behaves exactly like the base module.
 */
namespace DalvoDor.EGSystem
{
    using UnityEngine;

    [System.Serializable]
    public class EGWizardModule : EGModule
    {

        public EGWizardModule()
        {

        }
        public void OnEnable()
        {
            InitModuleInfos("Wizard", 0, null,"Description: Todo", ModuleType.Primary,0.1f);
        }

        public override void InitModuleInfos(string pName, int pID, Sprite pIcon, string pDescription, ModuleType mType, float ScriptRevisionNumber)
        {
            base.InitModuleInfos(pName, pID, pIcon, pDescription, mType,ScriptRevisionNumber);
        }

        public override void InitLogics(EGEngine pOwner)
        {
            base.InitLogics(pOwner);
        }

    }
}
