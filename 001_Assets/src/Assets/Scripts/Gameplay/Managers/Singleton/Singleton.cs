using UnityEngine;

// One store per T for all three spellings: SaveSystem.Singleton<T> and GoldDigger.Singleton<T> derive from this class.
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
			}
			return _instance;
		}
	}

	public static T instance
	{
		get { return Instance; }
	}

	public static bool IsInstanced()
	{
		return Instance != null;
	}

	public virtual void Awake()
	{
		if (_instance == null)
		{
			_instance = this as T;
		}
	}
}
