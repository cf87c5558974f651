// Built-in English texts, shown before or without the config.
public static class StringRes
{
	/// <summary>
	/// Ids run from 1 to 15 with no 7. Id 7 and any id outside that range give an empty string, so
	/// a caller shows blank text rather than failing.
	/// </summary>
	public static string getStr(int id)
	{
		switch (id)
		{
			case 1: return "You are not on Wi-Fi. Downloading will use your mobile data. Continue?";
			case 2: return "Retry";
			case 3: return "Quit";
			case 4: return "Download complete. The game will now restart.";
			case 5: return "Download failed. Please check your network and try again.";
			case 6: return "Do you want to quit the game?";
			case 8: return "Starting download...";
			case 9: return "Download failed";
			case 10: return "Download paused";
			case 11: return "Waiting to download";
			case 12: return "Downloading";
			case 13: return "Download complete";
			case 14: return "Cancel";
			case 15: return "Restart";
			default: return string.Empty;
		}
	}
}
