using System.Collections.Generic;
using UnityEngine;

namespace DalvoDor.EGSystem
{
    /// <summary>
    /// Holds the sky sphere objects in GSpheres and has no per-frame behaviour.
    /// </summary>
    public class EGSky : MonoBehaviour
    {
        public List<GameObject> GSpheres;

        // Use this for initialization
        void Start()
        {

            
        }

        // Update is called once per frame
        void Update()
        {

            
        }
    }//EOCls
}//EONsp
