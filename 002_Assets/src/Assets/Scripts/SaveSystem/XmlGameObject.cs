/*
 * Records one saved GameObject: its transform, rigidbody, hinge joints, child rigidbodies and each
 * ISerializableComponent and ISerializableComponentToBase, tagged with its transform path below
 * the object. Static lists shared by all instances tie reference IDs to live objects. PreSerialize
 * hands out IDs from a counter and registers the object for saving, and PreDeserialize registers
 * the loaded object under its saved ID so GetGameObject can resolve references. ClearStaticValues
 * must run before each pass, or IDs and list indexes drift apart. Restoring uses Deserialize
 * (matching by index order) or DeserializeByNames (matching by path and type name), followed by
 * AfterDeserialize.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ionic.Zlib;

namespace SaveSystem {
	public class XmlGameObject : XmlBase {
		/// <summary>
		/// This counter rises in step with SavedGameObjects during a save, so after
		/// ClearStaticValues an object's ID equals its index in that list.
		/// </summary>
		static int ReferenceCounter = 0;
		[XmlAttribute]
		public string SaveID;
		[XmlAttribute]
		public int ReferenceID;
		[XmlAttribute]
		public string Name;                                 
		
		[XmlAttribute]
		public bool ISEnabled;
		[XmlAttribute]
        public bool WasActivated;
        public string SceneName;
				
		public XmlTransform MainTransform;
		public XmlRigidbody MainRigidbody;		
		
		[XmlArrayItem("Transforms")]
		public XmlTransform[] Transforms;

		[XmlArrayItem("HingeJoints")]
		public XmlBase[] HingeJoints;
		
		[XmlArrayItem("SpringJoints")]
		public XmlSpringJoint[] SpringJoints;

		[XmlArrayItem("ChildRigidBodies")]
		public XmlBase[] ChildRigidBodies;		
						
		
		[XmlArrayItem("Component")] 
		public XmlComponent[] Components;

		[XmlArrayItem("BaseComponents")]
		public XmlBase[] BaseComponents;
		
		[XmlIgnore]
		public GameObject MyGameObject;
		
		[XmlIgnore]
		public bool MarkForReset;
		
		
		
		/// <summary>
		/// These are the live objects registered in this pass; while loading,
		/// SavedGameObjectsReferences holds the saved ID at the same index.
		/// </summary>
		static List<GameObject> SavedGameObjects = new List<GameObject>();
		static List<int> SavedGameObjectsReferences = new List<int>();
		
		
		public XmlGameObject(){
			
		}
		public XmlGameObject(GameObject gO)
		{
			MyGameObject = gO;
		}
		
		/// <summary>
		/// Returns the object's own index when it carries SaveMe. Otherwise it returns the nearest
		/// SaveMe ancestor's index and puts the object's name in refname. The result is -1 when no
		/// ancestor has SaveMe, or when the holder was never registered, since IndexOf then finds
		/// nothing.
		/// </summary>
		public static int GetReferenceID(GameObject gameObject, ref string refname)
		{
			// Jest saveme i reference to on
			if (gameObject.GetComponent<SaveMe>()) return SavedGameObjects.IndexOf(gameObject);
			SaveMe sv = (TraverseUP(gameObject.transform));
			if (sv)
			{
				refname = gameObject.name;
				return SavedGameObjects.IndexOf(sv.gameObject);
			}
			// nie ma reference na laose||gameObject Destroied
			return -1;
		}
		
		/// <summary>
		/// The search starts at the parent, so a SaveMe on tr itself is never returned.
		/// </summary>
		public static SaveMe TraverseUP(Transform tr)
		{
	    	while (tr.parent)
			{
				tr = tr.parent;
				SaveMe p = tr.GetComponent<SaveMe>();
				if (p) return p;
			}
			return null;
		}
		
		public static GameObject GetGameObject(int referenceID)
		{
			if (referenceID == -1) return null;
			// Translates a saved ID to the index where PreDeserialize stored it; an unregistered
			// ID makes IndexOf return -1 and the indexer throw.
			return SavedGameObjects[SavedGameObjectsReferences.IndexOf(referenceID)];
		}
		
		public static GameObject GetGameObject(int referenceID, string refName)
		{
			if (referenceID == -1) return null;
			
			GameObject go = SavedGameObjects[SavedGameObjectsReferences.IndexOf(referenceID)];
			if (go != null)
			{
				// refName is the bare name stored by GetReferenceID and is passed to
				// Utils.FindDeepChild under the registered object; null is returned when nothing
				// is found.
				Transform tr = Utils.FindDeepChild(go.transform, refName);
				if (tr) return tr.gameObject;
			}
			
			return null;
		}
		
		public static void ClearStaticValues()
		{
			ReferenceCounter = 0;
			SavedGameObjects.Clear();
			SavedGameObjectsReferences.Clear();
		}
		
		public void PreSerialize(string saveID, GameObject gameObject)
		{
			SaveID = saveID;
			// Because of the post-increment, after a reset the first object gets 0 and the second
			// gets 1, matching their indexes in SavedGameObjects.
			ReferenceID = ReferenceCounter++;
			MyGameObject = gameObject;           
			ISEnabled = MyGameObject.activeSelf;
			SavedGameObjects.Add(MyGameObject);
			Name = gameObject.name;
			
			SaveMe me = gameObject.GetComponent<SaveMe>();
			
			// Without SaveMe, WasActivated and SceneName are left unchanged.
			if (me)
			{
				this.WasActivated = me.WasActivated;
				this.SceneName = me.MySceneName;
			}
			 
		}
		 
		public void PreDeserialize(GameObject gameObject)
		{
			
			SaveMe me = gameObject.GetComponent<SaveMe>();
			
			if (me)
			{
				me.MySceneName = this.SceneName;
			}
			
					 	
		 	MyGameObject = gameObject;
			gameObject.name = Name;         
			SavedGameObjects.Add(MyGameObject);
			// Registering under the saved ReferenceID lets GetGameObject map IDs written during
			// saving to this object.
			SavedGameObjectsReferences.Add(ReferenceID);
		}

		

		
		
		public void Serialize()
		{
			//Serialize MainRigidbody,Transform
			MainTransform = new XmlTransform(MyGameObject.transform);
			// MainRigidbody is assigned only when the object has a Rigidbody; otherwise it keeps
			// its current value, which is null on a new record.
			if (MyGameObject.GetComponent<Rigidbody>())
			{
				MainRigidbody = new XmlRigidbody(MyGameObject.GetComponent<Rigidbody>());
			}
			
			ISerializableComponent[] components;
			SaveMe mySaveMe = MyGameObject.GetComponent<SaveMe>();
			
			if (mySaveMe)
			{
				// GetAllComponets fills SaveMe's cached arrays when it has not been activated; the
				// code below reads those caches.
				if(!mySaveMe.WasActivated)
				{
					Debug.LogWarning("Get All components przy Serialize.");
					mySaveMe.GetAllComponets();
				}
					
				if(mySaveMe.SaveTransforms) 
				{
					// When SaveTransforms is false, Transforms stays null, and Deserialize checks
					// for that.
					Transforms = SerializeAll<Transform, XmlTransform>(mySaveMe.MyTransforms);
				}
				
				HingeJoints = SerializeAll<HingeJoint, XmlHingeJoint>(mySaveMe.MyHJoints);
				if(!mySaveMe.IgnoreChildRigidbodies)
				{
					ChildRigidBodies = SerializeAll<Rigidbody, XmlRigidbody>(mySaveMe.MyBodies);
				}	
				
				/// Attach references
				if (mySaveMe) SetComponentName(HingeJoints, mySaveMe.MyHJoints);
				if(!mySaveMe.IgnoreChildRigidbodies) SetComponentName(ChildRigidBodies, mySaveMe.MyBodies);
				if(mySaveMe.SaveTransforms) SetComponentName(Transforms, mySaveMe.MyTransforms );
				components = mySaveMe.MySerializableComponents;
			}else
			{
				HingeJoints = SerializeAll<HingeJoint, XmlHingeJoint>();
				ChildRigidBodies = SerializeAll<Rigidbody, XmlRigidbody>();
				// Without SaveMe, every matching component in the hierarchy is saved in
				// GetComponentsInChildren order, inactive ones included; Deserialize relies on
				// getting the same order back.
				components = MyGameObject.GetComponentsInChildren<ISerializableComponent>(true);
			}

			
			
			Components = new XmlComponent[components.Length];
			//Serialize ISerializableComponents
			for(int i= 0; i < components.Length; ++i)
			{
				ISerializableComponent component = components[i];
				try
				{
					// A component whose Serialize throws leaves a null slot, so the array stays
					// index-aligned with components; Deserialize skips null slots with a warning.
					Components[i] = new XmlComponent(component.GetType().ToString(), component.Serialize());
				}catch(Exception)
				{
					Debug.LogError("Serialize error: " + component.GetType().ToString() + " " + MyGameObject.name);
				}
			}
			/// Attach names
			
			SetComponentName(Components, components.Select(d=> d as Component).ToArray());
			
			// Base components are always gathered from the whole hierarchy, whether or not SaveMe
			// is present.
			ISerializableComponentToBase[]  toBaseComponents = MyGameObject.GetComponentsInChildren<ISerializableComponentToBase>(true);
			
			BaseComponents = new XmlBase[toBaseComponents.Length];
			
			for(int i= 0; i < toBaseComponents.Length; ++i)
			{
				ISerializableComponentToBase component = toBaseComponents[i];
				BaseComponents[i] = component.SerializeToXmlBase();
				
			}
			
			SetComponentName(BaseComponents, toBaseComponents.Select(d=> d as Component).ToArray());
		}
		
		private void SetComponentName(XmlBase[] xmlComponents, Component[] components)
		{
			for(int i= 0; i < xmlComponents.Length; ++i)
			{
				// Each entry's Path is the transform path from this object to its component, which
				// Deserialize compares and DeserializeByNames uses for lookup. The two arrays are
				// treated as parallel, and null entries on either side are skipped.
				if(MyGameObject && components[i] != null && xmlComponents[i] != null)
				{
					xmlComponents[i].Path = Utils.GetTransformPath(MyGameObject.transform, components[i].transform);
					
				}
			}			
		}
		
		private T2[] SerializeAll<T1,T2>() where T1 : Component where T2 : XmlBase, new()
		{
			T1[] components = MyGameObject.GetComponentsInChildren<T1>(true);
			
			if(components != null && components.Length > 0)
			{
				T2 [] xmlComponents = new T2[components.Length];
				for(int i = 0; i < components.Length; ++i)
				{
					xmlComponents[i] = new T2();
					xmlComponents[i].Serialize(components[i]);
				}				
				return xmlComponents;
			}else
			{
				// An empty array rather than null means later Length reads work when nothing is
				// found.
				return new T2[0];			
			}
		}
		
		/// <summary>
		/// Works the same as the overload above, but over the array SaveMe cached instead of a
		/// fresh hierarchy search.
		/// </summary>
		private T2[] SerializeAll<T1,T2>(T1[] hjoints) where T1 : Component where T2 : XmlBase, new()
		{
			if(hjoints != null && hjoints.Length > 0)
			{
				T2 [] xmlComponents = new T2[hjoints.Length];
				for(int i = 0; i < hjoints.Length; ++i)
				{
					xmlComponents[i] = new T2();
					xmlComponents[i].Serialize(hjoints[i]);
				}				
				return xmlComponents;
			}else
			{
				return new T2[0];			
			}
		}
		
		
		public void Deserialize()
		{
			/// DeserializeRB
			
			if (MainRigidbody != null)
			{
				// MarkForReset is raised only when a rigidbody was saved and either record reports
				// a bad position. Nothing here clears a flag that is already set.
				if (MainTransform.IsNaN() || MainRigidbody.IsNaN()) this.MarkForReset = true;
			}
			
			if (MyGameObject.GetComponent<Rigidbody>()) 
			{
				if (MainRigidbody == null) Debug.Log("Jak to " + MyGameObject.name);
				else MainRigidbody.DeserializeTo(MyGameObject.GetComponent<Rigidbody>());
			}			 

			// MainTransform is applied after the rigidbody and must be non-null, since it is
			// dereferenced unconditionally.
			MainTransform.DeserializeTo(MyGameObject.transform);
			
			ISerializableComponent[] components;
			SaveMe mySaveMe = MyGameObject.GetComponent<SaveMe>();
			if (mySaveMe)
			{
				if(!mySaveMe.WasActivated)
				{
					mySaveMe.GetAllComponets();
				}
				
				if(!mySaveMe.IgnoreChildRigidbodies)
				{
					DeserializeAll<Rigidbody>(ChildRigidBodies, mySaveMe.MyBodies);
				}	
				
				DeserializeAll<HingeJoint>(HingeJoints, mySaveMe.MyHJoints);
				
				if(mySaveMe.SaveTransforms && Transforms != null) 
				{
					DeserializeAll<Transform>(Transforms, mySaveMe.MyTransforms);
				}
				
				components = mySaveMe.MySerializableComponents;
				
			}else
			{
				DeserializeAll<Rigidbody>(ChildRigidBodies);
				DeserializeAll<HingeJoint>(HingeJoints);
				components = MyGameObject.GetComponentsInChildren<ISerializableComponent>(true);
			}
			
			ISerializableComponentToBase[] toBaseComponents = MyGameObject.GetComponentsInChildren<ISerializableComponentToBase>(true);
			// A count mismatch is only logged; the loops still pair entries by index up to the
			// shorter length, so 3 live components and 2 saved entries restore the first 2.
			if(components.Length != Components.Count() || toBaseComponents.Length != BaseComponents.Count())
			{
				Debug.LogError("Incompatibile gameobjectdata: " + MyGameObject.name);
			}

			//Deserialize ISerializableComponents
				
			for(int i= 0; i < components.Count() && i < Components.Length; ++i)
			{
				try{
					XmlComponent component = Components[i];
					if(component == null) // if component class has changed
					{
						Debug.LogWarning("Missing XmlComponent in " + MyGameObject.name + " " + components[i].GetType().ToString());
						continue; ///move to next
					}
					string path = Utils.GetTransformPath(MyGameObject.transform, (components[i] as Component).transform);
					// Path and type mismatches are logged only for objects with SaveMe, and the
					// data is applied anyway.
					if(mySaveMe && component.Path != path)
					{
						Debug.LogError("Incompatibile component data : " + MyGameObject.name + " " + component.Name + " " + component.Path + " "  + path);
					}
					
					string n = components[i].GetType().ToString();
					if(mySaveMe && n != component.Name)
					{
						Debug.LogError("Incompatibile component type : " + MyGameObject.name+ " " + component.Path + " "  + n + " "  + component.Name);
					}
					
					// Each component is restored inside its own try, so one failure does not stop
					// the rest.
					components[i].Deserialize(component.Keys.ToList());
				}catch(Exception exc)
				{
					Debug.LogException(exc);
				}
			}
						
			// Base components are paired by index the same way, without path or type checks.
			for(int i= 0; i < toBaseComponents.Count() && i < BaseComponents.Length; ++i)
			{
				try
				{
					XmlBase component = BaseComponents[i];
					toBaseComponents[i].DeserializeToBase(component);
				}catch(Exception exc)
				{
					Debug.LogException(exc);
				}
			}
		}	
		
		public void DeserializeByNames()
		{
			if (MainRigidbody != null)
			{
				if (MainTransform.IsNaN() || MainRigidbody.IsNaN()) this.MarkForReset = true;
			}
			
			if (MyGameObject.GetComponent<Rigidbody>()) 
			{
				if (MainRigidbody == null) Debug.Log("Jak to " + MyGameObject.name);
				else MainRigidbody.DeserializeTo(MyGameObject.GetComponent<Rigidbody>());
			}			 

			MainTransform.DeserializeTo(MyGameObject.transform);

			
			// mySaveMe is dereferenced without a check, so this path requires the object to carry
			// SaveMe.
			SaveMe mySaveMe = MyGameObject.GetComponent<SaveMe>();
				
				if(!mySaveMe.IgnoreChildRigidbodies)
				{
					DeserializeAllFromPath<Rigidbody>(ChildRigidBodies);
				}	
				
				DeserializeAllFromPath<HingeJoint>(HingeJoints);
				
				if(mySaveMe.SaveTransforms && Transforms != null) 
				{
					DeserializeAllFromPath<Transform>(Transforms);
				}
				
				
			//Deserialize ISerializableComponents
				
			for(int i= 0; i < Components.Length; ++i)
			{
				try{
					XmlComponent component = Components[i];
					
					Transform tr = MyGameObject.transform.Find(component.Path);
					if (tr)
					{
						Component comp = tr.GetComponent(component.Name);
						if (comp)
						{
							if (comp is ISerializableComponent) (comp as ISerializableComponent).Deserialize(component.Keys.ToList());								
						}
					}
				}catch(Exception e)
				{
					Debug.LogException(e);
				}
			}
		}			
		public void AfterDeserialize()
		{
			// This returns for both a destroyed and an unset object, since Unity's bool conversion
			// treats both as false.
			if(!MyGameObject) return;
			ISerializableComponent[] components;
			SaveMe mySaveMe = MyGameObject.GetComponent<SaveMe>();
			if (mySaveMe)
			{
				if(!mySaveMe.WasActivated)
				{
					mySaveMe.GetAllComponets();
				}
				components = mySaveMe.MySerializableComponents;
			}else
			{
				components = MyGameObject.GetComponentsInChildren<ISerializableComponent>(true);
			}
			// AfterDeserialize runs on no more live components than there are saved entries, in
			// the same index order.
			for(int i= 0; i < components.Count() && i < Components.Length; ++i)
			{
				components[i].AfterDeserialize();
			}		
		}
		
	
		private void DeserializeAll<T>(XmlBase[] hingeJoints) where T: Component
		{
			T[] components = MyGameObject.GetComponentsInChildren<T>(true);
			// Pairs the i-th record with the i-th component found, inactive ones included; any
			// surplus on either side is ignored.
			if(components != null && components.Length > 0 && hingeJoints.Length > 0)
			{
				for(int i = 0; i < components.Length && i < hingeJoints.Length; ++i)
				{
						hingeJoints[i].DeserializeTo(components[i]);
				}
			}
		}
		
		private void DeserializeAll<T>(XmlBase[] hingeJoints, T[] hjoints) where T: Component
		{
			if(hjoints != null && hjoints.Length > 0 && hingeJoints.Length > 0)
			{
				for(int i = 0; i < hjoints.Length && i < hingeJoints.Length; ++i)
				{
						string path = Utils.GetTransformPath(MyGameObject.transform, hjoints[i].transform);
						// A path mismatch is logged, but the record is still applied to the
						// component at that index.
						if(hingeJoints[i].Path != path)
						{
							Debug.LogError("Incompatibile component data : " + MyGameObject.name + " "  + typeof(T).Name + " "+ hingeJoints[i].Path + " "  + path);
						}

						hingeJoints[i].DeserializeTo(hjoints[i]);
				}
			}
		}
		
		private void DeserializeAllFromPath<T>(XmlBase[] hingeJoints) where T: Component
		{
			
			for(int i = 0; i < hingeJoints.Length; ++i)
			{
					// Transform.Find resolves the stored relative path; records whose path or
					// component is gone are skipped.
					Transform tr = MyGameObject.transform.Find(hingeJoints[i].Path);
					if (tr)
					{
						T t = tr.GetComponent<T>();
					
						if (t)
						{
							hingeJoints[i].DeserializeTo(t);
						}
					}
			}
		}		
	}
}
