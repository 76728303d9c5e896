/*
 * Holds the identity, state and links that every environment module shares, stored as a
 * ScriptableObject. Subclasses pass their name, ID, icon, description, type and revision to
 * InitModuleInfos, InitContent attaches the preset, and InitLogics attaches the owning EGEngine.
 * Subclass InitLogics overrides read the preset, so InitContent must run before them. The owner
 * and the module type are not serialized, so after a reload they stay unset until InitModuleInfos
 * and InitLogics run again.
 */
using UnityEngine;

namespace DalvoDor.EGSystem
{
    [System.Serializable]
    public class EGModule: ScriptableObject
    {
        #region Public Enums
        public enum ModuleType
        {
            Primary,
            Secondary,
            Advanced,
            Test
        }
        #endregion

        #region Module Data
        [SerializeField] private string _name;
        [SerializeField] private int _shortID;
        [SerializeField] private Sprite _icon;
        [SerializeField] private string _description;
        [SerializeField] private bool _isActive;
        [SerializeField] private EGPreset _mLoadedPreset;
        [SerializeField] private float _moduleRevisionNumber;
        [SerializeField] private bool _editMode;       
        /// <summary>
        /// Not serialized, so it stays null after deserialization until InitLogics or the Owner
        /// setter assigns it.
        /// </summary>
        private EGEngine _owner;
        /// <summary>
        /// Not serialized either; subclasses restore it by calling InitModuleInfos from their
        /// OnEnable.
        /// </summary>
        private ModuleType _mType;
        #endregion

        #region Init Functions
        /// <summary>
        /// Only stores the reference. Modules read the preset's values later, in InitLogics and in
        /// their update methods.
        /// </summary>
        public void InitContent(EGPreset pPreset)
        {
            _mLoadedPreset = pPreset;
        }

        public virtual void InitModuleInfos ( string pName ,
                                              int pID ,
                                              Sprite pIcon ,
                                              string pDescription ,
                                              ModuleType pModuleType ,
                                              float pScriptRevisionNumber ) //virtual
        {
            _name = pName;
            _shortID = pID;
            _icon = pIcon;
            _description = pDescription;
            _mType = pModuleType;
            _moduleRevisionNumber = pScriptRevisionNumber;
        }

        public virtual void InitLogics ( EGEngine pOwner )
        {
            _owner = pOwner;
        }

        public virtual void RefreshModule()
        {
        }
        #endregion

        #region Getters Setters
        public string Name
        {
            get { return _name; }
        }

        public int ShortID
        {
            get { return _shortID; }
        }

        public Sprite Icon
        {
            get { return _icon; }
        }

        public string Description
        {
            get { return _description; }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        public EGPreset MLoadedPreset
        {
            get { return _mLoadedPreset; }
        }

        public EGEngine Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public ModuleType MType
        {
            get { return _mType; }
        }

        public float ScriptRevisionNumber
        {
            get { return _moduleRevisionNumber; }
        }

        public bool EditMode
        {
            get { return _editMode; }
            set { _editMode = value; }
        }
        #endregion
    }
}
