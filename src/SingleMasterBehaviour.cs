/// <summary>
/// A master of which the scene holds one, reached through Instance (set in Awake).
/// </summary>
public class SingleMasterBehaviour<T> : MasterBehaviour
{
	public static T Instance { get; private set; }

	protected virtual void Awake()
	{
		Instance = (T)(object)this;
	}
}
