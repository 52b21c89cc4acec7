/// <summary>
/// An item of a ReusePool, told when it goes back to the pool.
/// </summary>
public interface IReusable
{
	void PrepareForReuse();
}
