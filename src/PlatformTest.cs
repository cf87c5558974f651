/// <summary>
/// Test channel with account system, OBB fetch and auto login off. Init and login stay
/// PlatformBase's.
/// </summary>
public class PlatformTest : PlatformBase {

	public const string name="Test";

	public PlatformTest()
	{
		this.NeedAccountSystem = false;
		this.NeedFetchObb = false;
		this.AutoLogin = false;
		this.channelType = PlatformChannelType.Test;
	}

}
