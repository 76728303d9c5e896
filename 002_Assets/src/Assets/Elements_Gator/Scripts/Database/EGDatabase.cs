/*
 * A generic ScriptableObject wraps one serialized list and offers a count, reads by index and
 * lookups by equality. Subclasses fix the element type so Unity can store each database as an
 * asset. Lookups compare with the element's own Equals, so a type without an override matches only
 * the same instance.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace DalvoDor.EGSystem
{
    [System.Serializable]
    public class EGDatabase <T> : ScriptableObject where T : class
    {
        [SerializeField]
        List<T> database;

        public EGDatabase()
        {
            database = new List<T>();
        }
        public int Count
        {
            get { return database.Count; }
        }
        public T GetAt ( int index )
        {
            return database.ElementAt<T> ( index );
        }
        public bool Find ( T item )
        {
            if ( database != null )
            {
                foreach ( T T_item in database )
                {
                    if ( T_item.Equals ( item ) )
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the position of the first element equal to item. An item that is not in the
        /// list, or a null list, also gives 0, the same value a match at the first position gives.
        /// </summary>
        public int GetIndex ( T item )
        {
            if ( database != null )
            {
                foreach ( T T_item in database )
                {
                    if ( T_item.Equals ( item ) )
                    {
                        return database.IndexOf ( T_item );
                    }
                }
            }
            return 0;
        }
    }
}
