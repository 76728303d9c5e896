/*
 * Provides a test-type module whose only data is a serialized Gradient exposed through a property.
 * OnEnable registers its name, ID, placeholder description and Test type through the base module.
 */
using UnityEngine;
using DalvoDor.EGSystem;


namespace DalvoDor.EGSystem
{
    #region TestModule
    [System.Serializable]
    public class EGTestModule : EGModule
    {
        public EGTestModule ()
        {
        }

        #region Module Data
        /// <summary>
        /// Serialized, so the gradient set on the asset persists across reloads.
        /// </summary>
        [SerializeField] private Gradient _testGradient;
        #endregion

        #region EGModule Required
        public void OnEnable ()
        {
            // Runs on every enable, because the base class does not serialize the module type.
            InitModuleInfos ( "Test Module",
                             4, 
                             null,
                             "Description: Todo",
                             ModuleType.Test, 
                             0.1f);
        }

        public override void InitModuleInfos ( string pName , int pID , Sprite pIcon , string pDescription , ModuleType mType , 
                                              float ScriptRevisionNumber )
        {
            base.InitModuleInfos ( pName , pID , pIcon , pDescription , mType , ScriptRevisionNumber );
        }
        #endregion

        public Gradient TestGradient
        {
            get { return _testGradient; }
            set { _testGradient = value; }
        }   
    }
    #endregion
}
