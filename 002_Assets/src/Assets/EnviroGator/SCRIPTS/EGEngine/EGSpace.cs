using System.Collections.Generic;
using UnityEngine;

namespace DalvoDor.EGSystem
{
    /// <summary>
    /// Parent of the celestial bodies. CelestialBody.SetOwner reads this component from its parent.
    /// </summary>
    public class EGSpace : MonoBehaviour
    {
        public List<GameObject> CelestialBodies;
        public float StartRotationY = 40;
        public Vector3 StartRot;
        private EGEngine _owner;

        public EGEngine Owner
        {
            get
            {
                return _owner;
            }
        }

        public AnimationCurve SunHeightCurve;

        void OnEnable()
        {
            // Found by scene search on every enable; null while no engine exists.
            _owner = FindObjectOfType<EGEngine>();
        }
        // Use this for initialization
        void Start()
        {            
            
        }
  
        /// <summary>
        /// This method will return a GameObject from a List depending of its name.
        /// </summary>
        /// <param name="pName">A string containing the name of the object to search.</param>
        /// <returns></returns>
        public GameObject GetCB(string pName)
        {
            // Exact name match. Returns the first match, or null when none match.
            return CelestialBodies.Find(a => a.name == pName);
        }
    }//EOCls
}//EONsp
