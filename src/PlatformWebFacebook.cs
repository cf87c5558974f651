/// <summary>
/// Web channel with account system, OBB fetch and auto login off. Init and login stay
/// PlatformBase's own.
/// </summary>
public class PlatformWebFacebook : PlatformBase {

	public const string name="fb_web";

	public PlatformWebFacebook()
	{
		this.NeedAccountSystem = false;
		this.NeedFetchObb = false;
		this.AutoLogin = false;
		this.channelType = PlatformChannelType.Web_Facebook;
	}

}
