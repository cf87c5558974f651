// Stand-in for the game's servers: `dotnet run [-- cdnFolder] [--urls http://127.0.0.1:PORT]`, default cdn/ on port 8765.
internal static class Program
{
	public static void Main(string[] args)
	{
		string cdn = "cdn";
		string url = "http://127.0.0.1:8765";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--urls" && i + 1 < args.Length)
			{
				url = args[++i];
			}
			else if (args[i].StartsWith("--urls="))
			{
				url = args[i].Substring("--urls=".Length);
			}
			else
			{
				cdn = args[i];
			}
		}
		WebApplication app = StandInServer.Build(cdn, url);
		Console.WriteLine("stand-in server on " + url + ", CDN folder " + Path.GetFullPath(cdn));
		app.Run();
	}
}
