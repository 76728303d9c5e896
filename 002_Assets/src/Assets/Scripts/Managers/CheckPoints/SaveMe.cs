/*
 * Marks a GameObject hierarchy for checkpoint saving. On Awake it registers with
 * CheckPointManagerBase and collects the rigidbodies, hinge joints, ISerializableComponent
 * implementations and, optionally, the transforms beneath it into public arrays; it unregisters on
 * destroy. GameObjectsToExclude filters those lists, and by default every nested SaveMe's whole
 * subtree is added to it, so objects under a nested SaveMe are left to that one. GetSaveID gives
 * the key, qualified by ParentNameToApply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace SaveSystem
{
    public class SaveMe : MonoBehaviour
    {
        public string SaveID;
        public int Priority = 0;

        public List<GameObject> GameObjectsToExclude = new List<GameObject>();

        public bool ExcludeChildSaveMe = true;
        public bool GameObjectsToExcludeWithChild = false;

        private bool _childSaveMeExcluded = false;

        public GameObject ParentNameToApply;

        [NonSerialized]
        public bool WasActivated;
        public SaveMe AttachedSaveMe;

        public Transform[] MyTransforms = null;
        public Rigidbody[] MyBodies;
        public HingeJoint[] MyHJoints;

        public ISerializableComponent[] MySerializableComponents;
        public MonoBehaviour[] MySerializableComponentsMB;

        public bool SaveTransforms = false;
        bool _transformsDefined = false;

        public string MySceneName=string.Empty;
        
        public bool IgnoreChildRigidbodies = false;

        public virtual void Awake()
        {
            // Stops a second registration when Awake runs again on the same component;
            // NonSerialized keeps the flag from being stored with the object.
            if (WasActivated)
                return;

            WasActivated = true;

            Singleton<CheckPointManagerBase>.Instance.Add(this);

            GetAllComponets();
        }

        public virtual void  OnDestroy()
        {
            // Removes only when a manager instance already exists, so Instance is not touched
            // otherwise.
            if (Singleton<CheckPointManagerBase>.IsInstanced())
            {
                Singleton<CheckPointManagerBase>.Instance.Remove(this);
            }
        }

        /// <summary>
        /// Can run more than once: the nested-SaveMe exclusion is added only the first time, but
        /// the descendant expansion below appends again on every call.
        /// </summary>
        public void GetAllComponets()
        {
            // An array filled in the inspector is kept as it is, and no transforms are gathered.
            _transformsDefined = MyTransforms != null && MyTransforms.Length > 0;
            if (GameObjectsToExcludeWithChild)
            {
                List<GameObject> Temp = new List<GameObject>();

                foreach (GameObject go in GameObjectsToExclude)
                {
                    // GetComponentsInChildren includes the object's own transform, so each listed
                    // object stays in the list alongside its descendants.
                    Temp.AddRange(go.GetComponentsInChildren<Transform>().Select(d => d.gameObject).ToList());
                }
                GameObjectsToExclude.AddRange(Temp);
            }

            if(ExcludeChildSaveMe && !_childSaveMeExcluded)
            {
                // Inactive children are included, and this component itself is dropped from the
                // list.
                List<SaveMe> smeList = GetComponentsInChildren<SaveMe>(true).ToList();
                smeList.Remove(this);
				if(smeList.Count>0)
				{
					foreach (SaveMe sme in smeList)
					{
						GameObjectsToExclude.AddRange(
							sme.GetComponentsInChildren<Transform>().Select(d => d.gameObject).ToList());
					}
				}
                
                _childSaveMeExcluded = true;
            }
            
         
            List<ISerializableComponent> Iserializ_ = gameObject.GetComponentsInChildren<ISerializableComponent>(true).ToList();
            List<HingeJoint> Hj_ = gameObject.GetComponentsInChildren<HingeJoint>(true).ToList();
            List<Rigidbody> Rb_ = gameObject.GetComponentsInChildren<Rigidbody>(true).ToList();
            List<Transform> T_ = new List<Transform>();

            if (SaveTransforms && !_transformsDefined)
            {
                T_ = gameObject.GetComponentsInChildren<Transform>(true).ToList();
            }

            // Only the object's own Rigidbody is dropped; its own transform, hinge joints and
            // serializable components stay in their lists.
            Rigidbody myRB = GetComponent<Rigidbody>();

            for (int i = Rb_.Count - 1; i >= 0; --i)
            {
                if (myRB && Rb_[i] == myRB)
                {
                    Rb_.RemoveAt(i);
                    continue;
                }


                if (GameObjectsToExclude.Contains(Rb_[i].gameObject))
                {
                    Rb_.RemoveAt(i);
                }
            }

            // Apart from the own rigidbody above, nothing is filtered when the exclusion list is
            // empty.
            if (GameObjectsToExclude.Count > 0)
            {


                for (int i = Hj_.Count - 1; i >= 0; --i)
                {
                    if (GameObjectsToExclude.Contains(Hj_[i].gameObject))
                    {
                        Hj_.RemoveAt(i);
                    }
                }

                if (SaveTransforms && !_transformsDefined)
                {
                    for (int i = T_.Count - 1; i >= 0; --i)
                    {
                        if (GameObjectsToExclude.Contains(T_[i].gameObject))
                        {
                            T_.RemoveAt(i);
                        }
                    }
                }

                for (int i = Iserializ_.Count - 1; i >= 0; --i)
                {
                    // A component that is not a MonoBehaviour makes mb null; the resulting
                    // exception is swallowed and the component is kept.
                    try
                    {
                        MonoBehaviour mb = Iserializ_[i] as MonoBehaviour;

                        if (GameObjectsToExclude.Contains(mb.gameObject))
                        {
                            Iserializ_.RemoveAt(i);
                        }
                    }
                    catch { }
                }
            }

            MyBodies = Rb_.ToArray();
            MyHJoints = Hj_.ToArray();

            if (SaveTransforms && !_transformsDefined)
            {
                MyTransforms = T_.ToArray();
            }

            MySerializableComponents = Iserializ_.ToArray();
            // Parallel to MySerializableComponents, with null wherever the component is not a
            // MonoBehaviour.
            MySerializableComponentsMB = MySerializableComponents.Select(d => d as MonoBehaviour).ToArray();

        }

        public string GetSaveID()
        {
            // Example: SaveID "Door" with ParentNameToApply named "Hall" gives "Door in Hall";
            // with no parent it is just "Door".
            return SaveID + (ParentNameToApply == null ? string.Empty : (" in " + ParentNameToApply.name));
        }
    }

}
