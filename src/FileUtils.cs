/*
 * Path helpers and file input and output for the game's local storage. Read-only assets are
 * addressed under Application.streamingAssetsPath, while save data and downloaded bundles live
 * under Application.persistentDataPath. Each of these directories is computed on first request and
 * cached in a static field. Writes create missing parent directories and replace any existing
 * file, reporting failure by logging the exception and returning false. Free space is read through
 * Android's StatFs, and configuration file names are built from a language's short name.
 */
using System;
using System.IO;
using UnityEngine;

public sealed class FileUtils
{
	/// <summary>
	/// Ends in "/", so relative paths passed to getAppFilePath should not start with one.
	/// </summary>
	public static readonly string ASSET_ROOT_PATH = Application.streamingAssetsPath + "/";

	private static string m_savePath = null;
	private static string m_bundlePath = null;
	private static byte[] m_buffer = new byte[1024 * 100];

	public static string[] customSDcardPath = new string[]{
		"/storage/sdcard1",
		"/storage/sdcard2",
		"/storage/sdcard0",
		"/mnt/sdcard",
		"/mnt/sdcard2",
		"/sdcard",
		};

	//这个功能停留在模版中，实际项目中可以进行加解密操作	
	private static int load_unity_res(byte[] input, int inputLens, byte[] output, string fileName)
	{
		return inputLens;
	}
    public static string getFilePathWithoutExtention(string path)
    {
        // Cuts at the last '.', so "a/b.c.txt" becomes "a/b.c"; a path with no '.' makes
        // LastIndexOf return -1 and Substring throw.
        return path.Substring(0, path.LastIndexOf("."));
    }
    public static string getFileName(string path)
    {
        // Takes everything after the last '/': "a/b/c.txt" gives "c.txt", and a path with no '/'
        // is returned whole since -1 + 1 is 0. Backslashes are not treated as separators.
        return path.Substring(path.LastIndexOf("/") + 1);
    }
	/// <summary>
	/// 取APP本地应用文件
	/// </summary>
	public static string getAppFilePath(string relativePath)
	{
        return (ASSET_ROOT_PATH + relativePath);
	}

	public static string getSaveFilePath()
	{
		// Computed once; both branches give persistentDataPath + "/Data/", so the directory check
		// does not change the result.
		if (string.IsNullOrEmpty(m_savePath))
		{
			string sdcardPath = getSDCardPath();
			if (Directory.Exists(sdcardPath))
			{
				m_savePath = Application.persistentDataPath + "/Data/";
			}
			else
			{
				m_savePath = Application.persistentDataPath + "/Data/";
			}
		}
        return m_savePath;
	}

    public static string getBundleFilePath()
    {
        // Cached like getSaveFilePath, resolving to persistentDataPath + "/Bundle/".
        if (string.IsNullOrEmpty(m_bundlePath))
        {
            string sdcardPath = getSDCardPath();
            if (Directory.Exists(sdcardPath))
            {
                m_bundlePath = Application.persistentDataPath + "/Bundle/";
            }
            else
            {
                m_bundlePath = Application.persistentDataPath + "/Bundle/";
            }
        }
        return m_bundlePath;
    }
	
	public static string getSDCardPath()
	{
		string sdcardPath = string.Empty;
		sdcardPath = Application.persistentDataPath + "/";
		return sdcardPath;
	}

    public static void deleteDirectory(string rootPath)
    {
        // Works depth first: subdirectories are emptied and removed before this directory's files,
        // and a missing rootPath does nothing. A file that fails to delete is logged and skipped,
        // and the final non-recursive Directory.Delete then fails on the non-empty directory and
        // is logged too. Nothing is thrown to the caller.
        if (Directory.Exists(rootPath))
        {
            DirectoryInfo info = new DirectoryInfo(rootPath);
            DirectoryInfo[] dirs = info.GetDirectories();
            foreach (DirectoryInfo eachInfo in dirs)
            {
                deleteDirectory(eachInfo.FullName);
            }
            FileInfo[] files = info.GetFiles();
            foreach (FileInfo eachInfo in files)
            {
                try
                {
                    File.Delete(eachInfo.FullName);
                }
                catch (Exception e){
                    LoggerHelper.Except(e);
                }
            }
            try
            {
                Directory.Delete(rootPath);
            }
            catch (Exception e){
                LoggerHelper.Except(e);
            }
        }
    }

    //创建文件夹
    public static bool saveFile(string filePath, string content)
    {
        bool isValue = false;
        try
        {
            if (content == null)
            {
                // Null content writes an empty file rather than failing.
                content = string.Empty;
            }

            LoggerHelper.Debug("saveFile.." + filePath);
            // Backslashes are normalised first so the directory split also works on Windows-style
            // paths: "a\b\c.txt" gives pathDir "a/b/". A path with no separator yields an empty
            // pathDir, CreateDirectory throws on it, and the method returns false.
            filePath = filePath.Replace("\\", "/");
            int idx = filePath.LastIndexOf("/");
            string pathDir = filePath.Substring(0, idx + 1);

            bool exists = Directory.Exists(pathDir);
            if (!exists)
            {
                Directory.CreateDirectory(pathDir);
            }
            // The old file is removed first because FileMode.CreateNew throws if the file already
            // exists.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            // Both are closed on the way out, even when a write throws.
            using FileStream fs = new FileStream(filePath, FileMode.CreateNew);
            using StreamWriter streamWriter = new StreamWriter(fs);
            streamWriter.Write(content);
            streamWriter.Flush();
            streamWriter.Close();
            fs.Close();
            isValue = true;
        }
        catch (Exception e)
        {
            LoggerHelper.Except(e);        
            isValue = false;
        }
        return isValue;
    }

    public static void delFile(string path)
    {
        path = path.Replace("\\", "/");
        // Not guarded: any exception from File.Delete, such as for a missing directory, reaches
        // the caller.
        File.Delete(path);
    }

    /// <summary>
    /// 保存文件
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="buffer"></param>
    /// <returns></returns>
    public static bool saveFile(string filePath, byte[] buffer)
    {
        bool isValue = false;
        try
        {
            LoggerHelper.Debug ("saveFile.." + filePath);
            // Same directory handling as the string overload; here FileMode.Create would also
            // truncate an existing file.
            filePath = filePath.Replace("\\", "/");
            int idx = filePath.LastIndexOf("/");
            string pathDir = filePath.Substring(0, idx + 1);

            bool exists = Directory.Exists(pathDir);
            if (!exists)
            {
                Directory.CreateDirectory(pathDir);
            }
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            using FileStream fs = new FileStream(filePath, FileMode.Create);
            using BinaryWriter bw = new BinaryWriter(fs);
            bw.Write(buffer);
            bw.Flush();
            bw.Close();
            fs.Close();
            isValue =  true;
        }
        catch (Exception e)
        {
            LoggerHelper.Except(e);
            isValue = false;
        }
        return isValue;
    }

    /// <summary>
    /// 获取某目录剩余空间
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static long getFreeSpace(string path)
    {
        using (AndroidJavaObject stat = new AndroidJavaObject("android.os.StatFs", path))
        {
            long blockSize = stat.Call<int>("getBlockSize");//unit bytes
            long availableBlocks = stat.Call<int>("getAvailableBlocks");
            // Both values are widened to long before multiplying; a negative product is clamped to
            // long.MaxValue.
            long space = blockSize * availableBlocks;
            if (space < 0)
            {
                // overflowed
                space = long.MaxValue;
            }

            return space;
        }
    }

    /// <summary>
    /// 加载资源
    /// </summary>
    /// <param name="input"></param>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public static byte[] loadRes(byte[] input, string fileName)
    {
        int len = input.Length;
        // Returns the given array itself, unchanged.
        return input;
    }

	public static string getConfigPath()
	{
		return getAppFilePath("config.ini");
	}
	
	public static string getDefaultConfigExtPath()
	{
		// Always the English file, whatever AppConfig.Language is set to.
		string relativePath = getConfigExtPath(ELanguage.EN);
		return getAppFilePath(relativePath);
	}
	
	public static string getConfigExtPath()
	{
		string relativePath = getConfigExtPath(AppConfig.Language);
		return getAppFilePath(relativePath);
	}
	
	public static string getConfigExtPath(ELanguage lan)
	{
		string language = GameLanguageInternal.Instance.getLanShort(lan);
		// A short name s gives "config_extend_s.ini", which the callers above resolve against the
		// streaming assets root.
		return string.Format("config_extend_{0}.ini", language);
	}
}
