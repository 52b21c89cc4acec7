/// <summary>
/// The root of a scene (Loader, Jellies): in Start it starts every MasterBehaviour not yet started;
/// in Update it starts those that appeared since and ticks every started master (see Root).
/// </summary>
public class RootBehaviour<T> : MasterBehaviour
{
	public static T Instance { get; private set; }

	protected virtual void Awake()
	{
		Instance = (T)(object)this;
	}

	protected virtual void Start()
	{
		Root.StartNewMasters();
	}

	protected virtual void Update()
	{
		Root.TickFrame(this);
	}
}
