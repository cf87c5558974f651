/// <summary>
/// Contract for a per-frame step, an end check and a finish.
/// </summary>
public abstract class BaseTween
{
	public abstract bool isEnd();

	public abstract void onUpdate();

	public abstract void onFininsh();
}
