/*
 * Drives a resource bundle download as a small state machine that advances one step each time
 * DownLoadLoop is called, so Init must run first and DownLoadLoop must then be called repeatedly.
 * A download first goes to the Android activity's native downloader and, if that does not start,
 * falls back to SocketDownload, an HTTP reader that resumes a partial .dltemp file. checkDownLoad
 * polls whichever path is active and maps its progress onto the launcher's load bar, between the
 * starting percent and 0.8. The outcome states each run their handler once, and isComplete turns
 * true only after the success handler has run.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;

/// <summary>
/// 资源下载器
/// </summary>
public class BundleDownloader
{

    private static AndroidJavaClass Environment = new AndroidJavaClass("android.os.Environment");
    private const string Environment_MEDIA_MOUNTED = "mounted";

    //当前状态
    private static BundleDownLoadState curState = BundleDownLoadState.EInit;

    //上次检查时间戳
    private static float lastCheckTimeStamp = 0f;

    //上次下载任务的起始点
    private static float lastProcess = 0f;

    /// <summary>
    /// These flags pick the path that checkDownLoad polls; with both false it polls the native
    /// downloader's status string.
    /// </summary>
    private static bool m_useWWW = false;
    private static bool m_useSocket = false;

    //下载文件的大小（KB）
    private static long downloadSize = 0;

    //下载任务必要注册信息
    private static string url;

    /// <summary>
    /// The socket target is savepath + filename by plain concatenation, so any directory separator
    /// must already end savepath.
    /// </summary>
    private static string savepath;
    private static string filename;

    /// <summary>
    /// A new instance replaces this one on every socket fallback, including each retry.
    /// </summary>
    private static SocketDownload socketDownload = null;

    //初始化资源更新器
    public static void Init(string _url, string _savepath, string _filename, long _downloadSize, bool skipinit = false)
    {
        url = _url;
        savepath = _savepath;
        filename = _filename;
        // The size is stored in KB, so a byte count under 1024 divides to 0 and takes the fallback
        // below. Progress later multiplies a 0..1 share by this value: for example, 0.5 of 2048 KB
        // gives 1024, which setProcess shows as 1.00M.
        downloadSize = _downloadSize / 1024;
        if (downloadSize == 0)
        {
            downloadSize = 110 * 1024;
        }
        // With skipinit the next loop starts the download at once and the bar counts from 0.
        // Otherwise one more loop passes through EInit, and the bar starts from the launcher's
        // current percent.
        if (skipinit)
        {
            curState = BundleDownLoadState.EStart;
            lastProcess = 0f;
        }
        else
        {
            curState = BundleDownLoadState.EInit;
            lastProcess = GameLauncher.Instance.getLoadPercent();
        }
        m_useWWW = false;
    }

    /// <summary>
    /// 资源更新器循环
    /// </summary>
    public static void DownLoadLoop()
    {
        // Each call does one step. The outcome cases set EIdle before their handler, so each
        // handler runs only once. ESuccess and EIdle fall to default and do nothing until a retry
        // or Init sets a new state.
        switch (curState)
        {
            case BundleDownLoadState.EInit:
                checkNetState();
                break;

            case BundleDownLoadState.EStart:
                startDownLoad(url, savepath, filename);
                break;

            case BundleDownLoadState.ERuning:
                checkDownLoad();
                break;

            case BundleDownLoadState.EComplete:
                curState = BundleDownLoadState.EIdle;
                procSuccess();
                break;

            case BundleDownLoadState.EFaild:
                curState = BundleDownLoadState.EIdle;
                procFaild();
                break;

            case BundleDownLoadState.EDMErr:
                curState = BundleDownLoadState.EIdle;
                procDMErr();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// True only after procSuccess has run, which takes one more DownLoadLoop call after the
    /// download ends.
    /// </summary>
    public static bool isComplete()
    {
        return curState == BundleDownLoadState.ESuccess;
    }

    private static Action quitAction = () =>
    {
        Application.Quit();
    };

    /// <summary>
    /// 关闭游戏
    /// </summary>
    public static void showExitGame()
    {
        // Returns while an alert is open, so exit prompts never stack.
        if (GameLauncher.Instance.isAlertShow())
            return;
        GameLauncher.Instance.showAlert(getString("VERSION_MSG_EXIT_TIPS"), getString("VERSION_MSG_QUIT_BUTTON"), getString("VERSION_MSG_CANCEL_BUTTON"), quitAction,null);
    }

    /// <summary>
    /// Moves straight to EStart, so EInit only delays the start by one loop.
    /// </summary>
    private static void checkNetState()
    {
        curState = BundleDownLoadState.EStart;
    }

    private static void startDownLoad(string url, string savepath, string filename)
    {
        // A retry or a new Init starts over, so checkDownLoad follows only the download started here.
        m_useWWW = false;
        m_useSocket = false;
        // The native call returns 1 when its download starts; every other value falls back to the
        // socket download.
        int state = AndroidBridge.activityObj.Call<Int32>("StartDownLoad", url, savepath, filename);

        if ( state == 1)
        {
            curState = BundleDownLoadState.ERuning;
            lastCheckTimeStamp = 0; //重置检查时间
            GameLauncher.Instance.setLoadText(getString("VERSION_MSG_START_DOWNLOAD"));
        }
        else if (state == -1)
        {
            startDownloadUseSocket();
        }
        else
        {
            startDownloadUseSocket();
        }
    }

    private static void startDownloadUseSocket()
    {
        socketDownload = new SocketDownload();
        // On failure init has already closed its file, and the state goes to EFaild so the next
        // loop shows the retry prompt.
        if (socketDownload.init(url, savepath + filename))
        {
            m_useSocket = true;
            setProcess(getString("VERSION_MSG_DOWNLOADING"));
            curState = BundleDownLoadState.ERuning;
        }
        else
        {
            curState = BundleDownLoadState.EFaild;
        }
    }


    private static void startDownloadUseWWW()
    {
        m_useWWW = true;
        WWWLoader.Instance.load(url, (WWW www) =>
        {
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                FileUtils.saveFile(savepath + filename, www.bytes);
                procSuccess();
            }
            else
            {
                curState = BundleDownLoadState.EFaild;
            }
        }, null, 10);  //10秒超时
        setProcess(getString("VERSION_MSG_DOWNLOADING"));
        curState = BundleDownLoadState.ERuning;
    }

    //检查下载进度
    private static void checkDownLoad()
    {
        // There are three paths, chosen by flag: WWW progress, a socket read step, or native
        // status polled at most once a second.
        if (m_useWWW)
        {
            WWW www = WWWLoader.Instance.getWWW(url); //有可能为NULL，正在检查更新
            if (www != null)
            {
                float progress = www.progress;
                setProcess(getString("VERSION_MSG_DOWNLOADING"), (int)(progress * downloadSize), (int)downloadSize);
            }
        }
        else if(m_useSocket)
        {
            // Each call reads at most one buffer. A negative result means the read failed or
            // stalled, and the file has been closed.
            float result = socketDownload.loop();
            if (result < 0)
            {
                curState = BundleDownLoadState.EFaild;
                setProcess(getString("VERSION_MSG_DOWNLOAD_FAILD"));
                return;
            }
            setProcess(getString("VERSION_MSG_DOWNLOADING"), (int)(result * downloadSize), (int)downloadSize);
            // This is checked after each read; a true result has already renamed the temp file to
            // its final name.
            if (socketDownload.isFinish())
            {
                curState = BundleDownLoadState.EComplete;
                setProcess(getString("VERSION_MSG_DOWNLOAD_SUCCESS"));
                // 0.8 is the top of the range that setProcess maps progress into.
                GameLauncher.Instance.setLoadPercent(0.8f);
            }
        }
        else
        {
            float newtime = Time.realtimeSinceStartup;
            // Because lastCheckTimeStamp is reset to 0 on start, the first poll runs at once.
            if ((newtime - lastCheckTimeStamp) > 1)
            {
                lastCheckTimeStamp = newtime;

                string result = AndroidBridge.activityObj.Call<String>("GetDownLoadStatus");
                // The status is opcode@current@total; sizes are shown only when all three fields
                // are present.
                string[] args = result.Split('@');
                string opcode = args[0];
                switch (opcode)
                {
                    case "0": //下载失败
                        curState = BundleDownLoadState.EFaild;
                        setProcess(getString("VERSION_MSG_DOWNLOAD_FAILD"));
                        break;
                    case "1": //下载暂停
                        if (args.Length == 3)
                        {
                            int curSize = int.Parse(args[1]);
                            int totalSize = int.Parse(args[2]);
                            setProcess(getString("VERSION_MSG_DOWNLOAD_PAUSE"), curSize, totalSize);
                        }
                        else
                        {
                            setProcess(getString("VERSION_MSG_DOWNLOAD_PAUSE"));
                        }
                        break;
                    case "2": //等待下载
                        setProcess(getString("VERSION_MSG_DOWNLOAD_WAITING"));
                        break;
                    case "3": //正在下载
                        if (args.Length == 3)
                        {
                            int curSize = int.Parse(args[1]);
                            int totalSize = int.Parse(args[2]);
                            setProcess(getString("VERSION_MSG_DOWNLOADING"), curSize, totalSize);
                        }
                        break;
                    case "4": //下载完成
                        curState = BundleDownLoadState.EComplete;
                        setProcess(getString("VERSION_MSG_DOWNLOAD_SUCCESS"));
                        GameLauncher.Instance.setLoadPercent(0.8f);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    //仅状态提示
    private static void setProcess(string tips)
    {
        GameLauncher.Instance.setLoadText(tips);
    }

    //显示下载进度和速度
    private static void setProcess(string tips, int curSize, int totalSize)
    {
        float curM = curSize / 1024f;
        float totalM = totalSize / 1024f;
        string sizetips = string.Format("{0:f2}M/{1:f2}M", curM, totalM);
        // For Arabic the size part goes first, to fit right-to-left reading.
        if (GameLanguageInternal.Instance.getSystemLanguage() == SystemLanguage.Arabic)
        {
            GameLauncher.Instance.setLoadText(sizetips + ":" + tips);
        }
        else
        {
            GameLauncher.Instance.setLoadText(tips + ":" + sizetips);
        }
        // Maps the share onto the bar between lastProcess and 0.8. For example, lastProcess 0.3
        // and 512 of 1024 give 0.3 + 0.5 × 0.5 = 0.55.
        GameLauncher.Instance.setLoadPercent(lastProcess + (float)curSize / totalSize * (0.8f - lastProcess));
    }

    private static void procSuccess()
    {
        // Tells the native side to clear its download, even when the socket path did the work.
        AndroidBridge.activityObj.Call("ClearDownLoad");
        curState = BundleDownLoadState.ESuccess;
    }

    private static void procFaild()
    {
        AndroidBridge.activityObj.Call("ClearDownLoad");
        // OK returns to EStart, so the next loop starts the whole download again, and the socket
        // path then resumes from its temp file.
        Action ok = () =>
        {
            curState = BundleDownLoadState.EStart;
        };
        Action cancel = () =>
        {
            Application.Quit();
        };
        GameLauncher.Instance.showAlert(getString("VERSION_MSG_FAILD_TIPS"), getString("VERSION_MSG_OK_BUTTON"), getString("VERSION_MSG_QUIT_BUTTON"), ok, cancel);
    }

    private static void procDMErr()
    {
        Action ok = () =>
        {
            Application.Quit();
        };
        Action cancel = () =>
        {
            Application.Quit();
        };
        // Both buttons quit, so a download manager error always ends the game.
        GameLauncher.Instance.showAlertOneBtn(getString("VERSION_MSG_DOWNLOAD_MANAGER_ERROR"), getString("VERSION_MSG_OK_BUTTON"), getString("VERSION_MSG_QUIT_BUTTON"), ok, cancel);
    }


    public static string getString(string key)
    {
        // Texts come from the MESSAGE section of the config file, looked up by key.
        return ConfigFileParser.Instance.getValue("MESSAGE", key);
    }




    /// <summary>
    /// Downloads over HTTP into savePath + ".dltemp" and can resume a partial file. init opens the
    /// request, and loop is called once per step to copy one buffer to the file. isFinish closes
    /// everything and renames the file when it is done.
    /// </summary>
    private class SocketDownload
    {
        private string RealSavePath = "";
        private string filePath = "";
        private FileStream fs;
        private long downloadLength = 0;
        private byte[] buffer;
        private Stream networkStream;
        private long remainLength = 0;
        private bool finish = false;
        HttpWebRequest myRequest;
        private readonly int buffsize = 1024 * 1024; //1M 如果外网下载失败的话，减少一下压力吧
        /// <summary>
        /// Time of the last received data. It is reset on each read and checked against 120 seconds
        /// in loop.
        /// </summary>
        private float waitingTime = Time.realtimeSinceStartup;
        public SocketDownload()
        {
        }

        public bool init(string url, string savePath)
        {
            try
            {
                RealSavePath = savePath;
                // Append mode keeps bytes from an earlier try, and the file's length becomes the
                // resume offset sent as a Range header.
                fs = File.Open(savePath + ".dltemp", FileMode.Append);
                downloadLength = fs.Length;
                myRequest = (HttpWebRequest)WebRequest.Create(url);
                if (downloadLength > 0)
                {
                    myRequest.AddRange((int)downloadLength);
                }
                HttpWebResponse response = (HttpWebResponse)myRequest.GetResponse();
                // With a range request the content length counts only the bytes still to come, for
                // example 700 after 300 are already saved. It is -1 when the server gives no
                // length.
                remainLength = response.ContentLength;
                networkStream = myRequest.GetResponse().GetResponseStream();
                buffer = new byte[buffsize];
                return true;
            }
            catch (Exception)
            {
                if (fs != null)
                {
                    fs.Close();
                }
                return false;
            }
        }

        public float loop()
        {
            try
            {
                if (  networkStream.CanRead)
                {
                    int readSize = networkStream.Read(buffer, 0, buffsize);
                    if(readSize>0)
                    {
                        fs.Write(buffer, 0, readSize);
                        // With 300 saved and 700 remaining, reading 200 leaves 500 and 500, so
                        // loop returns 500 / 1000 = 0.5.
                        remainLength -= readSize;
                        downloadLength += readSize;
                        waitingTime = Time.realtimeSinceStartup;
                    }
                    else
                    {
                        // Read gives 0 only at the end of the stream.
                        finish = true;
                    }
                }
                // A stall counts from the last read that returned data, not from the start.
                if (Time.realtimeSinceStartup - waitingTime > 120.0f)
                {
                    // The catch below closes the file and the stream, so a retry can open the file again.
                    throw new TimeoutException();
                }
                // A length of -1 is unknown (a chunked answer): no share can be given.
                return remainLength < 0 ? 0f : downloadLength * 1f / (remainLength + downloadLength);
            }
            catch (Exception)
            {
                // Cleanup errors are swallowed so the caller always gets -1.
                try
                {
                    fs.Flush();
                    fs.Close();
                }
                catch (Exception)
                {
                }
                try
                {
                    networkStream.Close();
                }
                catch (Exception)
                {
                }
                return -1f;
            }
        }

        public bool isFinish()
        {
            // A known length ends at 0 left; an unknown one at the end of the stream.
            if (remainLength == 0 || (finish && remainLength < 0))
            {
                fs.Flush();
                fs.Close();
                networkStream.Close();
                // A file from an earlier download gives way, as File.Move does not overwrite.
                File.Delete(RealSavePath);
                File.Move(RealSavePath + ".dltemp", RealSavePath);
                return true;
            }
            return false;
        }
    }

}
