/// <summary>
/// iOS channel with account system, OBB fetch and auto login all off. Init and login stay
/// PlatformBase's own.
/// </summary>
public class PlatformiOSLy : PlatformBase {

	public const string name="longyuan_iOS";

	public PlatformiOSLy()
	{
		this.NeedAccountSystem = false;
		this.NeedFetchObb = false;
		this.AutoLogin = false;
		this.channelType = PlatformChannelType.IOS_Alvenix;
	}

}
