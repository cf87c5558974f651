/// <summary>
/// iOS channel with account system, OBB fetch and auto login off. Init and login stay
/// PlatformBase's.
/// </summary>
public class PlatformiOS : PlatformBase {

	public const string name="iOS";

	public PlatformiOS()
	{
		this.NeedAccountSystem = false;
		this.NeedFetchObb = false;
		this.AutoLogin = false;
		this.channelType = PlatformChannelType.IOS;
	}

}
