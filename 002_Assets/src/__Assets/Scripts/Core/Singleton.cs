namespace SaveSystem
{
	// Same store as the global Singleton<T>: the static members are inherited from it.
	public class Singleton<T> : global::Singleton<T> where T : global::Singleton<T>
	{
	}
}
