/// <summary>
/// Channel kinds. Each platform class sets one as channelType in its constructor.
/// </summary>
public enum PlatformChannelType
{
	FenvivexGame,
	Android_GooglePlay,
	IOS,
	Android_Alvenix,
	IOS_Alvenix,
	Android_Alvenix_YYB,
	Android_APUS,
	Web_Facebook,
	Test
}
