/*
 * Drives the app's start-up as a per-frame state machine on an object that persists across scene
 * loads. Update moves m_curState through a short wait, config loading, a review-flag check, a CDN
 * address lookup, SDK setup, optional expansion file fetching and a version update, and then adds
 * the GameStart type found in Assembly-CSharp as a component. Network and SDK steps park the state
 * in a waiting value and move on from their callbacks, so each step starts only once. The class
 * also owns the loading screen under DefalutLoad: the progress bar, the status text, the version
 * label and one shared alert whose actions are held in m_okFunc and m_cancelFunc.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using LoggerService;

public class GameLauncher : MonoBehaviour
{
	/// <summary>
	/// Set in Start, so it is null until this component's Start has run.
	/// </summary>
	public static GameLauncher Instance;

	/// <summary>
	/// Filled by LoadAssemblyCommon and read by GameStart to look up the GameStart type.
	/// </summary>
	private Assembly assembly;

	private UILabel m_loadLabel;
	private UILabel m_cnTips;
	private UIProgressBar m_loadSp;
	private UILabel m_loadSpLabel;
	private GameObject m_defaultLoad;

	private GameObject m_alert;
	private UIButton m_okButton;
	/// <summary>
	/// The ok button's layout position as read at init; showAlert restores it after showAlertOneBtn
	/// has centred the button.
	/// </summary>
	private Vector3 m_okBtnPos;
	private UILabel m_okBtnLb;
	private UIButton m_cancelButton;
	private UILabel m_cancelBtnLb;
	private UILabel m_alertInfo;
	private UILabel m_versionLb;

	// Starts 2 seconds back, so the first ObbCheckComplete is never taken for a repeat.
	private float lastCheckTime = -2f;
	/// <summary>
	/// Seconds spent in WaitInit; once it passes 0.2, the splash cover objects are removed.
	/// </summary>
	private float waitTime;

	private Action m_okFunc;
	private Action m_cancelFunc;
	/// <summary>
	/// True while the exit dialog is open, so Escape does not open it a second time.
	/// </summary>
	private bool m_isExitShow;

	public static bool isIOSReview;
	public static bool isBundleDownload;
	public static bool isCheckWebGLFiles;

	/// <summary>
	/// Counts background clicks; the 21st click opens the debug window and resets the count to
	/// zero.
	/// </summary>
	private int clickNum_Debug;

	/// <summary>
	/// Design resolution; its ratio of 1.775 sets the loading panel's scale in InitCompotents.
	/// </summary>
	public float SCREEN_MANUAL_WIDTH = 1136f;
	public float SCREEN_MANUAL_HEIGHT = 640f;

	/// <summary>
	/// Update's switch runs a step for some values only. Waiting values such as EWaitSdk or
	/// EVersionUpdate have no case, so only a callback moves the state on from them.
	/// </summary>
	private LauncherState m_curState = LauncherState.WaitInit;

	/// <summary>
	/// Holds the configured default until GetCDNUrl replaces it; FileDownloadJob builds its
	/// download URLs from this value.
	/// </summary>
	public static string cdnUrl = string.Empty;

	public GameLauncher()
	{
	}

	public Assembly Assembly
	{
		get { return assembly; }
		set { assembly = value; }
	}

	/// <summary>
	/// InitCompotents must run before addLoadPercent, because addLoadPercent reads the progress bar
	/// that InitCompotents finds.
	/// </summary>
	private void Start()
	{
		initFromNative();
		Instance = this;
		UnityEngine.Object.DontDestroyOnLoad(this);
		Application.runInBackground = false;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		initLogger();
		GameLanguageInternal.Instance.init();
		InitCompotents(true);
		addLoadPercent(0.01f);
		initGamePerformance();
		addLoadPercent(0.01f);
		initBridge();
		initDataAnalysis();
	}

	private void initDataAnalysis()
	{
	}

	private void initLogger()
	{
		LoggerHelper.Init();
		LoggerHelper.Mask(LogLevel.DEBUG);
		LoggerHelper.Mask(LogLevel.WARNING);
	}

	private void initBugly()
	{
		string appId = ConfigFileParser.Instance.getValue("SETTING", "CONFIG_OF_BUGLY_ID");
		// With no app id under SETTING, crash reporting is not started and is not hooked into
		// LoggerHelper.
		if (string.IsNullOrEmpty(appId))
		{
			return;
		}
		BuglyAgent.InitWithAppId(appId);
		BuglyAgent.EnableExceptionHandler();
		BuglyAgent.RegisterLogCallback(LoggerHelper.ProcessExceptionReport);
		LoggerHelper.registReport(BuglyAgent.ReportException);
	}

	private void initGamePerformance()
	{
		// The default level is 10. Android gets 1 below 300 dpi, or else 2 under 900 MB of memory;
		// an iPhone with 512 MB or less gets 1. For example, Android at 320 dpi with 768 MB gets
		// 2.
		int level = 10;
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Screen.dpi < 300f)
			{
				level = 1;
			}
			else if (SystemInfo.systemMemorySize < 900)
			{
				level = 2;
			}
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer && SystemInfo.systemMemorySize <= 512)
		{
			level = 1;
		}
		GamePerformance.Instance.setLevel(level, true);
	}

	private void initBridge()
	{
		createBridge().AddComponent<AndroidBridge>();
	}

	private GameObject createBridge()
	{
		GameObject bridge = new GameObject();
		UnityEngine.Object.DontDestroyOnLoad(bridge);
		return bridge;
	}

	public void InitCompotents(bool needBlack = true)
	{
		// Scale equals the screen's aspect ratio divided by 1.775. At 2400x1080, 2400 / 1.775 =
		// 1352.1, and 1352.1 / 1080 gives about 1.25; at 1024x768 the result is about 0.75.
		float height = Screen.width / (SCREEN_MANUAL_WIDTH / SCREEN_MANUAL_HEIGHT);
		float scale = height / Screen.height;

		m_defaultLoad = GameObject.Find("DefalutLoad");
		// Clicks anywhere on the loading root count toward opening the debug window.
		UIEventListener.Get(m_defaultLoad).onClick = onClickBgForDebug;
		UITexture logo = m_defaultLoad.transform.FindChild("logotexture").GetComponent<UITexture>();
		logo.gameObject.SetActive(false);
		GameLanguageInternal.Instance.init();

		m_defaultLoad.transform.FindChild("par").transform.localScale = new Vector3(scale, scale, scale);
		m_loadLabel = m_defaultLoad.transform.FindChild("par/parBg/LoadingTextLable").GetComponent<UILabel>();
		Transform cnTips = m_defaultLoad.transform.FindChild("par/parBg/CNTips");
		// CNTips is optional in the layout; without it m_cnTips stays null, and SdkInit checks for
		// that.
		if (cnTips != null)
		{
			m_cnTips = cnTips.GetComponent<UILabel>();
		}
		m_loadSp = m_defaultLoad.transform.FindChild("par/parBg/parSp").GetComponent<UIProgressBar>();
		m_loadSpLabel = m_defaultLoad.transform.FindChild("par/parBg/parTf").GetComponent<UILabel>();
		setLoadPercent(0f);
		m_loadLabel.text = string.Empty;

		m_alert = m_defaultLoad.transform.FindChild("Alert").gameObject;
		m_okButton = m_alert.transform.FindChild("okBtn").GetComponent<UIButton>();
		m_okBtnPos = m_okButton.transform.localPosition;
		m_okBtnLb = m_alert.transform.FindChild("okBtn/Label").GetComponent<UILabel>();
		m_cancelButton = m_alert.transform.FindChild("cancelBtn").GetComponent<UIButton>();
		m_cancelBtnLb = m_alert.transform.FindChild("cancelBtn/Label").GetComponent<UILabel>();
		m_alertInfo = m_alert.transform.FindChild("Label").GetComponent<UILabel>();
		m_alert.SetActive(false);

		m_versionLb = m_defaultLoad.transform.FindChild("version").GetComponent<UILabel>();
		m_versionLb.gameObject.SetActive(false);

		// Update destroys this BlackSp cover, along with Texture, once WaitInit has lasted 0.2
		// seconds.
		if (needBlack)
		{
			m_defaultLoad.transform.FindChild("BlackSp").gameObject.SetActive(true);
		}

		// With the callbacks cleared, the next showAlert has no earlier cancel action to run.
		m_okFunc = null;
		m_cancelFunc = null;
		m_isExitShow = false;
	}

	public void setVersion(string ver)
	{
		m_versionLb.text = "v:" + ver;
		if (DebugUtil.isDebug())
		{
			m_versionLb.text += " Debug";
		}
		m_versionLb.gameObject.SetActive(true);
	}

	public void setLoadPercent(float percent)
	{
		m_loadSp.value = percent;
		// The label truncates, so 0.456 shows as 45%. Unlike addLoadPercent, this method does not
		// clamp the value.
		m_loadSpLabel.text = ((int)(percent * 100f)).ToString() + "%";
	}

	public float getLoadPercent()
	{
		return m_loadSp.value;
	}

	public void addLoadPercent(float addPercent = 0.01f)
	{
		// Clamped at 1, so repeated 0.01 steps stop at 100%.
		float percent = m_loadSp.value + addPercent;
		percent = Mathf.Min(1f, percent);
		m_loadSp.value = percent;
		m_loadSpLabel.text = ((int)(percent * 100f)).ToString() + "%";
	}

	public void setLoadText(string text)
	{
		m_loadLabel.text = text;
	}

	public void showAlert(string info, string okBtnTxt, string cancelBtnTxt, Action okFunc = null, Action cancelFunc = null)
	{
		// A pending cancel callback runs before its dialog is replaced, so the earlier caller
		// treats that dialog as cancelled.
		if (m_cancelFunc != null)
		{
			m_cancelFunc();
		}
		m_alertInfo.text = info;
		m_okBtnLb.text = okBtnTxt;
		m_cancelBtnLb.text = cancelBtnTxt;
		// Both buttons back in place, after a one-button dialog.
		m_cancelButton.gameObject.SetActive(true);
		m_okButton.transform.localPosition = m_okBtnPos;
		m_okFunc = okFunc;
		m_cancelFunc = cancelFunc;
		// Handlers are assigned, not added, so each show replaces the previous handlers.
		UIEventListener.Get(m_okButton.gameObject).onClick = onClickOk;
		UIEventListener.Get(m_cancelButton.gameObject).onClick = onClickCancel;
		m_alert.SetActive(true);
	}

	public void showAlertOneBtn(string info, string okBtnTxt, string cancelBtnTxt, Action okFunc = null, Action cancelFunc = null)
	{
		// cancelFunc is kept even though the cancel button is hidden; it runs if another alert
		// replaces this one.
		if (m_cancelFunc != null)
		{
			m_cancelFunc();
		}
		m_alertInfo.text = info;
		m_okBtnLb.text = okBtnTxt;
		// The cancel button stays hidden, and the ok button centred, until the next showAlert.
		m_cancelButton.gameObject.SetActive(false);
		m_okButton.transform.localPosition = new Vector3(0f, m_okButton.transform.localPosition.y, 0f);
		m_okFunc = okFunc;
		m_cancelFunc = cancelFunc;
		UIEventListener.Get(m_okButton.gameObject).onClick = onClickOk;
		UIEventListener.Get(m_cancelButton.gameObject).onClick = onClickCancel;
		m_alert.SetActive(true);
	}

	private void onClickOk(GameObject go)
	{
		// The alert is hidden before the callback runs. Both callbacks are cleared after either
		// button, so each action fires at most once.
		m_alert.SetActive(false);
		if (m_okFunc != null)
		{
			m_okFunc();
		}
		m_okFunc = null;
		m_cancelFunc = null;
	}

	private void onClickCancel(GameObject go)
	{
		m_alert.SetActive(false);
		if (m_cancelFunc != null)
		{
			m_cancelFunc();
		}
		m_okFunc = null;
		m_cancelFunc = null;
	}

	private void onClickBgForDebug(GameObject go)
	{
		clickNum_Debug++;
		if (clickNum_Debug > 20)
		{
			clickNum_Debug = 0;
			// Only when openDebugWnd reports canShow does an alert offer to switch debug mode;
			// confirming switches the mode and quits the app.
			DebugUtil.openDebugWnd((bool canShow) =>
			{
				if (canShow)
				{
					if (DebugUtil.isDebug())
					{
						showAlert("close debug version?", "ok", "cancel", () =>
						{
							DebugUtil.closeDebugVersion();
							Application.Quit();
						}, null);
					}
					else
					{
						showAlert("open debug version?", "ok", "cancel", () =>
						{
							DebugUtil.openDebugVersion();
							Application.Quit();
						}, null);
					}
				}
			});
		}
	}

	/// <summary>
	/// Destroy removes the root at the end of the frame, but the fields are nulled at once. After
	/// this call, setLoadPercent, setLoadText, showAlert and isAlertShow must not be called.
	/// </summary>
	public void destroyLoadWnd()
	{
		m_loadLabel = null;
		m_loadSp = null;
		m_loadSpLabel = null;
		m_alert = null;
		m_okButton = null;
		m_okBtnLb = null;
		m_cancelButton = null;
		m_cancelBtnLb = null;
		m_alertInfo = null;
		m_versionLb = null;
		UnityEngine.Object.Destroy(m_defaultLoad);
		m_defaultLoad = null;
		clickNum_Debug = 0;
	}

	private void showExitGameTips()
	{
		// On this channel, exit is handed to the native activity's exitGame method and no dialog
		// is shown.
		if (PlatformManager.Instance.curPlatform.channelType == PlatformChannelType.Android_Alvenix)
		{
			AndroidBridge.activityObj.Call("exitGame");
			return;
		}

		string message = ConfigFileParser.Instance.getValue("MESSAGE", "CONFIG_OF_EXIT_GAME_DIALOG_MESSAGE");
		string okText = ConfigFileParser.Instance.getValue("MESSAGE", "CONFIG_OF_EXIT_GAME_DIALOG_BUTTON_OK");
		string cancelText = ConfigFileParser.Instance.getValue("MESSAGE", "CONFIG_OF_EXIT_GAME_DIALOG_BUTTON_CANCEL");
		// Ok quits only if the game has not reached EGameRunning by the time it is pressed;
		// otherwise the dialog just closes.
		showAlert(message, okText, cancelText, () =>
		{
			m_isExitShow = false;
			if (m_curState != LauncherState.EGameRunning)
			{
				Application.Quit();
			}
		}, () =>
		{
			m_isExitShow = false;
		});
		m_isExitShow = true;
	}

	public bool isAlertShow()
	{
		return m_alert.activeSelf;
	}

	private void showExitGameInObbDownload()
	{
		ObbDownloader.showExitGame();
	}

	private void Update()
	{
		// The checks run in order. iOS and WebGL ignore Escape, an open exit dialog or a running
		// game blocks it, and during the expansion file download ObbDownloader shows its own exit
		// prompt.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return;
			}
			if (Application.platform == RuntimePlatform.WebGLPlayer)
			{
				return;
			}
			if (m_isExitShow)
			{
				return;
			}
			if (m_curState == LauncherState.EGameRunning)
			{
				return;
			}
			if (m_curState == LauncherState.EDownLoadObbIng)
			{
				showExitGameInObbDownload();
				return;
			}
			// Escape before ESdkInit is ignored, so no exit dialog appears during early start-up.
			if (m_curState < LauncherState.ESdkInit)
			{
				return;
			}
			showExitGameTips();
		}

		switch (m_curState)
		{
			case LauncherState.WaitInit:
				waitTime += Time.deltaTime;
				// Frame times add up, so at 60 fps the state reaches EIdle on about the 13th
				// frame.
				if (waitTime > 0.2f)
				{
					m_curState = LauncherState.EIdle;
					// DestroyImmediate removes the covers within this frame. Both children must
					// exist; otherwise FindChild returns null and .gameObject throws.
					UnityEngine.Object.DestroyImmediate(m_defaultLoad.transform.FindChild("BlackSp").gameObject);
					UnityEngine.Object.DestroyImmediate(m_defaultLoad.transform.FindChild("Texture").gameObject);
				}
				break;
			case LauncherState.EIdle:
				IdleState();
				break;
			case LauncherState.EDownLoadObb:
				PreDownLoadObb();
				break;
			case LauncherState.EDownLoadObbIng:
				DownLoadObbIng();
				break;
			case LauncherState.ECfgFileParser:
				// The state moves to EWaitCfgParser before loading begins, so later frames do not
				// start a second load.
				m_curState = LauncherState.EWaitCfgParser;
				CfgFileParser();
				break;
			case LauncherState.ESdkInit:
				SdkInit();
				break;
			case LauncherState.EObbCheck:
				ObbFetching();
				break;
			case LauncherState.EObbFatch:
				ObbFetchInit();
				break;
			case LauncherState.ECheckVersion:
				CheckVersion();
				break;
			case LauncherState.ELoadAssembly:
				LoadAssembly();
				break;
			case LauncherState.EGameStart:
				GameStart();
				break;
			default:
				break;
		}
	}

	private void IdleState()
	{
		addLoadPercent(0.01f);
		m_curState = LauncherState.ECfgFileParser;
	}

	private void PreDownLoadObb()
	{
		if (!ObbDownloader.CheckObbExist())
		{
			m_curState = LauncherState.EDownLoadObbIng;
			return;
		}
		m_curState = LauncherState.ECfgFileParser;
	}

	private void DownLoadObbIng()
	{
		ObbDownloader.DownLoadLoop();
	}

	private void CfgFileParser()
	{
		// WWWLoader is added to this object before WWWLoader.Instance is used below.
		UtilsGame.addComponent<WWWLoader>(gameObject);

		Action<WWW> onFinish = (WWW www) =>
		{
			// The extension config is parsed into the same ConfigFileParser after the main one;
			// the review check starts after that.
			ConfigFileParser.Instance.parseWithFileContent(www.text);
			WWWLoader.Instance.dispose(www.url, false);
			addLoadPercent(0.01f);
			CfgFileParserComplete();
		};

		Action<WWW> onConfigLoaded = (WWW www) =>
		{
			ConfigFileParser.Instance.parseWithFileContent(www.text);
			WWWLoader.Instance.dispose(www.url, false);
			addLoadPercent(0.01f);
			// Language settings are checked after each file, so the extension file can still turn
			// the override on.
			checkMutilLanguage();
			string extPath = FileUtils.getConfigExtPath();
			// If the extension path fails, the default extension path is tried once, and that
			// second try has no error handler.
			WWWLoader.Instance.load(extPath, onFinish, (string error) =>
			{
				WWWLoader.Instance.load(FileUtils.getDefaultConfigExtPath(), onFinish, null, 10f);
			}, 10f);
		};

		string configPath = FileUtils.getConfigPath();
		// A debug build reads debug_config.ini from the app files instead of the normal config.
		if (DebugUtil.isDebug())
		{
			configPath = FileUtils.getAppFilePath("debug_config.ini");
		}
		WWWLoader.Instance.load(configPath, onConfigLoaded, null, 10f);
	}

	private void CfgFileParserComplete()
	{
		// Hosts are parsed before the review check and the CDN lookup, which pass their URLs
		// through HostUtilInternal.fetchUrl when they retry.
		HostUtilInternal.parserHost();
		checkMutilLanguage();
		checkiOSReview(string.Empty);
	}

	private void checkMutilLanguage()
	{
		string languageOff = ConfigFileParser.Instance.getValue("SETTING", "CONFIG_OF_MUTIL_LANGUAGE_OFF");
		// The override needs the flag to be exactly "1" and a default language to be set. The
		// language value goes through Convert.ToInt32, which throws on non-numeric text.
		if (!string.IsNullOrEmpty(languageOff) && languageOff.Equals("1"))
		{
			string defaultLanguage = ConfigFileParser.Instance.getValue("SETTING", "CONFIG_OF_DEFAULT_LANGUAGE");
			if (!string.IsNullOrEmpty(defaultLanguage))
			{
				GameLanguageInternal.Instance.forceSetLan(Convert.ToInt32(defaultLanguage));
			}
		}
	}

	private void SdkInit()
	{
		// Set before initSdk, because SdkInitComplete may move the state on to EObbFatch
		// during that call.
		m_curState = LauncherState.EWaitSdk;
		PlatformManager.Instance.initPlatform();
		PlatformManager.Instance.initSdk(SdkInitComplete);
		FacebookHelper.instance.initFB(null);
		initBugly();

		PlatformChannelType channelType = PlatformManager.Instance.curPlatform.channelType;
		// CN tips appear only for these three channels, and only when the CNTips label was found.
		if (channelType == PlatformChannelType.Android_Alvenix
			|| channelType == PlatformChannelType.IOS_Alvenix
			|| channelType == PlatformChannelType.Android_Alvenix_YYB)
		{
			if (m_cnTips != null)
			{
				m_cnTips.text = ConfigFileParser.Instance.getValue("MESSAGE", "CONFIG_OF_CN_TIPS_MSG");
				m_cnTips.gameObject.SetActive(true);
			}
		}
	}

	public void SdkInitComplete()
	{
		addLoadPercent(0.01f);
		m_loadLabel.text = ConfigFileParser.Instance.getValue("MESSAGE", "VERSIONUP_MSG_DOWN_VERSION_FILE");
		m_curState = LauncherState.EObbFatch;
	}

	public void ObbFetchInit()
	{
		// Start-up goes straight to ObbCheckComplete when no fetch is needed, when no expansion
		// path exists, or when the main file is already present. Otherwise FetchOBB starts, and
		// EObbCheck polls on each frame.
		if (PlatformManager.Instance.curPlatform.NeedFetchObb)
		{
			string expPath = GooglePlayDownloader.GetExpansionFilePath();
			if (expPath == null)
			{
				ObbCheckComplete();
				return;
			}
			string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			if (mainPath != null)
			{
				ObbCheckComplete();
				return;
			}
			GooglePlayDownloader.FetchOBB();
			m_curState = LauncherState.EObbCheck;
		}
		else
		{
			ObbCheckComplete();
		}
	}

	public void ObbFetching()
	{
		// Leaving EObbCheck for EObbLoad stops this polling, so the coroutine starts only once.
		string expPath = GooglePlayDownloader.GetExpansionFilePath();
		string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		if (mainPath != null)
		{
			m_curState = LauncherState.EObbLoad;
			// The coroutine is started by name, so renaming loadObb breaks this call without any
			// compile error.
			StartCoroutine("loadObb");
		}
	}

	private IEnumerator loadObb()
	{
		string expPath = GooglePlayDownloader.GetExpansionFilePath();
		string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		string uri = "file://" + mainPath;
		WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
		yield return www;
		// On error, the message replaces the status text and ObbCheckComplete is not called, so
		// start-up does not reach ECheckVersion.
		if (www.error != null)
		{
			m_loadLabel.text = www.error;
		}
		else
		{
			ObbCheckComplete();
		}
	}

	public void ObbCheckComplete()
	{
		// For example, if a call is accepted at 15.0, a call at 16.5 does nothing and one at 17.1
		// goes through.
		if (Time.realtimeSinceStartup - lastCheckTime > 2f)
		{
			m_loadLabel.text = ConfigFileParser.Instance.getValue("MESSAGE", "VERSIONUP_MSG_DOWN_VERSION_FILE");
			m_curState = LauncherState.ECheckVersion;
			lastCheckTime = Time.realtimeSinceStartup;
		}
	}

	private void CheckVersion()
	{
		// The update window reports back through onUpdateComplete; until then the state waits in
		// EVersionUpdate.
		Version.VersionUpdateWnd updateWnd = gameObject.AddComponent<Version.VersionUpdateWnd>();
		updateWnd.onUpdateComplete = CheckVersionComplete;
		m_curState = LauncherState.EVersionUpdate;
	}

	public void CheckVersionComplete()
	{
		m_curState = LauncherState.ELoadAssembly;
		m_loadLabel.text = ConfigFileParser.Instance.getValue("MESSAGE", "VERSIONUP_MSG_VERSIONUP_FINISH");
		addLoadPercent(0.01f);
	}

	private void LoadAssembly()
	{
		addLoadPercent(0.01f);
		LoadAssemblyCommon();
	}

	private void LoadAssemblyCommon()
	{
		m_curState = LauncherState.EGameStart;
		AppDomain domain = AppDomain.CurrentDomain;
		Assembly[] assemblies = domain.GetAssemblies();
		foreach (Assembly item in assemblies)
		{
			// The first loaded assembly named Assembly-CSharp is used. If none matches, assembly
			// keeps its earlier value, which is null unless the setter was used.
			if (item.GetName().Name.Equals("Assembly-CSharp"))
			{
				assembly = item;
				break;
			}
		}
	}

	public void DestoryUI()
	{
		if (m_defaultLoad != null)
		{
			UnityEngine.Object.DestroyImmediate(m_defaultLoad);
		}
		m_defaultLoad = null;
	}

	private void GameStart()
	{
		addLoadPercent(0.01f);
		// GameStart runs on the frame after LoadAssemblyCommon and adds the game's entry component
		// to this same persistent object.
		gameObject.AddComponent(assembly.GetType("GameStart"));
		m_curState = LauncherState.EGameRunning;
	}

	/// <summary>
	/// Only a running game can enter the internal update state, and finishVersionUpInternal returns
	/// only from that state; calls made out of order leave the state unchanged.
	/// </summary>
	public void startVersionUpInternal()
	{
		if (m_curState == LauncherState.EGameRunning)
		{
			m_curState = LauncherState.EGameVersionUpdateInternal;
		}
	}

	public void finishVersionUpInternal()
	{
		if (m_curState == LauncherState.EGameVersionUpdateInternal)
		{
			m_curState = LauncherState.EGameRunning;
		}
	}

	public bool isVersionUpInternal()
	{
		return m_curState == LauncherState.EGameVersionUpdateInternal;
	}

	public void OnApplicationPause(bool pause)
	{
		FacebookHelper.instance.OnApplicationPause(pause);
	}

	private void initFromNative()
	{
		AppsFlyerUtils.log_first_launch();
	}

	private void checkiOSReview(string lastReviewUrl = "")
	{
		// This waiting state covers both the review check and the CDN lookup, and the lookup ends
		// it at ESdkInit.
		m_curState = LauncherState.EWaitReviewCheck;
		string url = ConfigFileParser.Instance.getValue("SETTING", "CONFIG_OF_REVIEW_FLAG_URL");
		if (string.IsNullOrEmpty(url))
		{
			bundleDownloadCheck();
			return;
		}
		if (!string.IsNullOrEmpty(lastReviewUrl))
		{
			url = HostUtilInternal.fetchUrl(url, lastReviewUrl);
		}
		WWWLoader.Instance.load(url, (WWW www) =>
		{
			// Review mode is set only when the reply is exactly "1"; any other reply leaves
			// isIOSReview unchanged, and start-up goes on.
			if (www.isDone && www.text.Equals("1"))
			{
				isIOSReview = true;
			}
			bundleDownloadCheck();
		}, (string error) =>
		{
			// On error, the check starts over with the failed URL passed as lastReviewUrl, so
			// fetchUrl can derive the next URL from it.
			checkiOSReview(url);
		}, 10f);
	}

	private void bundleDownloadCheck()
	{
		GetCDNUrl(string.Empty, 0);
	}

	private void GetCDNUrl(string lastUrl = "", int loop = 0)
	{
		// cdnUrl is reset to the configured default on every call, so a lookup that fails or skips
		// leaves that default in place.
		cdnUrl = ConfigFileParser.Instance.getValue("SETTING", "CONFIG_OF_DEFAULT_CDN_URL");
		string getCdnUrl = ConfigFileParser.Instance.getValue("SETTING", "CONFIG_OF_GET_CDN_URL");
		if (string.IsNullOrEmpty(getCdnUrl))
		{
			m_curState = LauncherState.ESdkInit;
			return;
		}
		// In review mode "review" is appended and loop is reset, so the loop > 5 limit never stops
		// the lookup. Outside review mode, the lookup runs only when the system language is
		// Simplified Chinese.
		if (isIOSReview)
		{
			loop = 0;
			getCdnUrl += "review";
		}
		else if (GameLanguageInternal.Instance.getSystemLanguage() != SystemLanguage.ChineseSimplified)
		{
			m_curState = LauncherState.ESdkInit;
			return;
		}
		// Each error retry adds 1. Calls with loop 0 through 5 load, so six attempts are made
		// before the lookup gives up at loop 6.
		if (loop > 5)
		{
			m_curState = LauncherState.ESdkInit;
			return;
		}
		if (!string.IsNullOrEmpty(lastUrl))
		{
			getCdnUrl = HostUtilInternal.fetchUrl(getCdnUrl, lastUrl);
		}
		if (string.IsNullOrEmpty(getCdnUrl))
		{
			m_curState = LauncherState.ESdkInit;
		}
		else
		{
			WWWLoader.Instance.load(getCdnUrl, (WWW www) =>
			{
				// A reply starting with "http" becomes the base, with the configured CDN path
				// appended. Any other reply keeps the default, and start-up goes on either way.
				if (www.isDone && www.text.StartsWith("http"))
				{
					cdnUrl = www.text + ConfigFileParser.Instance.getValue("SETTING", "CONFIG_OF_DEFAULT_CDN_PATH");
				}
				m_curState = LauncherState.ESdkInit;
			}, (string error) =>
			{
				// The failed URL is passed as lastUrl so that fetchUrl can derive the next one.
				GetCDNUrl(getCdnUrl, loop + 1);
			}, 10f);
		}
	}

	public static string getCDNUrl()
	{
		return cdnUrl;
	}

	public static void setCDNUrl(string url)
	{
		cdnUrl = url;
	}
}
