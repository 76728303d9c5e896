/*
 * ScriptableObject pairing a Unity Gradient with a read-only name that stays null until Init sets
 * it.
 */
using UnityEngine;

namespace DalvoDor.EGSystem
{
    public class EGGradient : ScriptableObject
    {
        public Gradient Gradient;
        string _name;

        public EGGradient()
        {

        }

        public void Init(string pName)
        {
            _name = pName;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

    }
}
