using UnityEngine;


/// <summary>
/// Base class for singleton that will spawn themselves if run when one doesn't exist, and has optional optons
/// to prevent duplication, destroy gameobject when duplicate spotted.
/// This is the most robust version of my singleton template
/// </summary>
public class SelfSpawningSingleton<T> : MonoBehaviour where T : SelfSpawningSingleton<T>
{
    [SerializeField]
    private bool _destroyWholeObject;

    /// <summary>
    /// The singleton instance, if one does not exist a new object is created and assigned the script and the instance is returned
    /// </summary>
    public static T Instance
    {
        get
        {
            // Unity's overloaded == makes a destroyed instance compare equal to null, so the scene
            // is searched again after the instance is destroyed.
            if (_instance == null)
            {
                T[] tmp = FindObjectsOfType<T>();
                for (int i = 0; i < tmp.Length; i++)
                {
                    if (_instance == null)
                    {
                        _instance = tmp[i];
                    }
                    else
                    {
                        // Removes only the duplicate component, whatever _destroyWholeObject says.
                        Destroy(tmp[i]);
                    }
                }
                if (_instance == null)
                {
                    // Passing typeof(T) attaches the component, which runs Awake at once. Awake
                    // claims _instance and applies DontDestroyOnLoad.
                    _instance = new GameObject(typeof(T).Name, typeof(T)).GetComponent<T>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Helps facilitate prodecent singleton stucture. Make sure to call this as the first statement in subclasses!
    /// </summary>
    public virtual void Awake()
    {

        // Claiming the slot before reading Instance keeps the getter from searching the scene and
        // picking a different copy.
        if (_instance == null)
        {
            _instance = GetComponent<T>();
        }

        if (Instance != this)
        {
            // Chooses between removing the duplicate's whole GameObject or only this component.
            if (_destroyWholeObject)
            {
                Destroy(gameObject);    //Destroy this object
            }
            else
            {
                Destroy(this);           //Destroy just the class 
            }
        }
        else if (_dontDestroyOnLoad)
        {
            // Only the surviving instance persists across scene loads. This is on by default.
            DontDestroyOnLoad(gameObject);
        }
    }


    private static T _instance;

    [SerializeField]
    private bool _dontDestroyOnLoad = true;
}
