/*
 * Drives the loading screen while VersionManager performs the version update. Each frame Update
 * copies VersionManager's state into the private state property, whose setter raises
 * m_stateChanged only on a real change. Update then reads and clears that flag, so labels,
 * dialogs, sound starts and percent bumps run once on the first frame of a state. Polling calls
 * such as onUpdating, downloadBundleUpdate and unZipBundleFile run every frame. Progress is drawn
 * in the part of the launcher's bar above oldPercentValue, and on FINISN the component invokes
 * onUpdateComplete, then destroys VersionManager and itself.
 */
using System;
using IxleVo;
using UnityEngine;
using System.Linq;
using System.Security.Cryptography;
using LitJson;

namespace Version
{
    public class VersionUpdateWnd : IxleVoMonoBehaviour
    {
        //封装实际做版本更新的方法
        private const string soundFile = "";
        /// <summary>
        /// Mirrors VersionManager's state; written only through the state property so that changes
        /// are detected.
        /// </summary>
        private VersionUpState m_state;
        /// <summary>
        /// Set by the state setter and cleared at the start of each Update, so it is true for one
        /// frame after each change.
        /// </summary>
        private bool m_stateChanged;
        private ConfigFileParser m_cfgFileParser;
        /// <summary>
        /// Baseline of the launcher's bar; replaced in _Start by the current launcher percent and
        /// raised by 0.01 alongside each addLoadPercent(0.01f) so it keeps matching the bar.
        /// </summary>
        private float oldPercentValue = 0.04f;
        /// <summary>
        /// Retry delay read from config when the version file download fails, compared against
        /// differences of TimeUtils.GetTime values.
        /// </summary>
        private int m_retrySecond;
        private int m_retryStartTime;
        /// <summary>
        /// Realtime at which GAME_SERVER_UPDATING was entered, used for its 60-second retry.
        /// </summary>
        private float lastWaitUpdateTime;
        public Action onUpdateComplete;
        /// <summary>
        /// Realtime of the last progress refresh in UPDATING, limiting refreshes to one per more
        /// than 2 seconds; starting at 0, the first refresh comes as soon as more than 2 seconds
        /// have passed since startup.
        /// </summary>
        private float lastUpdateTime;
        private AudioSource audioSource;
        private AudioListener audio;
        public override void _Awake()
        {
            m_cfgFileParser = ConfigFileParser.Instance;
        }
        public override void _Start()
        {
            VersionManager.Instance.runVersionUp();
            oldPercentValue = GameLauncher.Instance.getLoadPercent();

            try
            {
                // The listener and source are looked up by fixed object names; if any lookup
                // fails, the exception is swallowed and the fields stay null, which StartPlaySound
                // and StopSoundAndDestory both tolerate.
                audio = GameObject.Find("DefalutLoad").transform.Find("Audio").gameObject.GetComponent<AudioListener>();
                audioSource = audio.transform.Find("SceneSoundSource").gameObject.GetComponent<AudioSource>();
            }
            catch (Exception e)
            {

            }

        }

        public override void _OnDestroy()
        {
            base._OnDestroy();
            // Stops the sound and removes the listener if the component is destroyed before FINISN
            // has done so.
            StopSoundAndDestory();
        }

        //播放声效
        public void StartPlaySound()
        {
            if (audio != null)
            {
                audio.enabled = true;
            }
            if (audioSource != null && !audioSource.isPlaying)
            {
                audioSource.Play();
            }
        }

        public void StopSoundAndDestory()
        {
            if (audioSource != null && audioSource.isPlaying)
            {
                audioSource.Stop();
            }
            if (audio != null)
            {
                // DestroyImmediate removes only the AudioListener component; clearing both fields
                // afterwards makes later StartPlaySound calls, and repeat calls here, do nothing.
                DestroyImmediate(audio);
            }
            audio = null;
            audioSource = null;
        }

        public void Update()
        {
            if (VersionManager.Instance != null)
            {//每帧获取状态
                state = VersionManager.Instance.state;
            }
            // Read and clear in one step: everything below sees updateNow true only on the first
            // frame after the state changed.
            bool updateNow = m_stateChanged;
            m_stateChanged = false;

            switch (m_state)
            {
                case VersionUpState.WAIT:
                    {
                        // Called every frame, holding the bar at the baseline while waiting.
                        setProcessBarValue(0);
                    }
                    break;
                // 版本检查更新
                case VersionUpState.UPDATING:
                    {
                        if (updateNow)
                        {
                            StartPlaySound();
                        }
                        // Polled every frame; the bar and label below refresh at most about every
                        // 2 seconds.
                        VersionManager.Instance.onUpdating();
                        float time = Time.realtimeSinceStartup;
                        if (time - lastUpdateTime > 2)
                        {
                            lastUpdateTime = time;

                            float curSize = VersionManager.Instance.getSize();
                            float totalSize = VersionManager.Instance.totalSize;
                            // Downloaded fraction, clamped to 1; for example 30 of 60 units gives
                            // 0.5, which with a baseline of 0.2 puts the bar at 0.6.
                            float value = Math.Min(curSize / totalSize, 1f);
                            setProcessBarValue(value);

                            if (VersionManager.Instance.isUnziping())
                            {
                                setLabelText("VERSION_MSG_UNZIP_BUNDLE_TIPS");
                            }
                            else
                            {
                                // Sizes are divided by 1024 twice for the label, so 31457280 shows
                                // as "30.00" with two decimals.
                                curSize = curSize / 1024 / 1024;
                                totalSize = totalSize / 1024 / 1024;

                                setLabelText("VERSION_MSG_VERSION_LOADING", new string[] { curSize.ToString("0.00"), totalSize.ToString("0.00") });
                            }
                        }
                    }
                    break;
                case VersionUpState.FINISN:
                    {
                        if (updateNow)
                        {
                            // Sound stops and the bar fills before onUpdateComplete runs;
                            // VersionManager and this component are destroyed after the callback
                            // returns, Destroy(this) taking effect at the end of the frame.
                            StopSoundAndDestory();
                            setProcessBarValue(1f);
                            setLabelText("VERSIONUP_MSG_VERSIONUP_FINISH");

                            if (onUpdateComplete != null)
                            {
                                onUpdateComplete();
                            }


                            VersionManager.Instance.Destroy();
                            Destroy(this);
                        }
                    }
                    break;


                case VersionUpState.DOWN_VER_FILE:
                    {
                        if (updateNow)
                        {
                            // Each of these one-shot steps adds 0.01 to both the launcher's bar
                            // and the baseline, keeping setProcessBarValue's range in step with
                            // the bar.
                            oldPercentValue += 0.01f;
                            GameLauncher.Instance.addLoadPercent(0.01f);

                            setLabelText("VERSIONUP_MSG_DOWN_VERSION_FILE");
                        }
                    }
                    break;
                case VersionUpState.DOWN_VER_FILE_FINSIH:
                    {
                        if (updateNow)
                        {
                            oldPercentValue += 0.01f;
                            GameLauncher.Instance.addLoadPercent(0.01f);
                            setLabelText("VERSIONUP_MSG_DOWN_VER_FILE_FINISH");
                        }
                    }
                    break;
                case VersionUpState.DOWN_VER_FILE_RETRY:
                    {
                        // Checked every frame, not only on entry: once more than m_retrySecond has
                        // elapsed since the error, the version file download is started again.
                        int diffValue = TimeUtils.GetTime() - m_retryStartTime;
                        if (diffValue > m_retrySecond)
                        {
                            VersionManager.Instance.runDownLoadVersion();
                        }
                    }
                    break;
                case VersionUpState.DOWN_VER_FILE_ERR:
                    {
                        // Runs on every frame this state is seen, and int.Parse throws if the
                        // setting is not an integer. Example: a setting of 5 fills the message
                        // with "5", and the retry starts after more than 5 units of
                        // TimeUtils.GetTime have passed.
                        m_retrySecond = int.Parse(m_cfgFileParser.getValue("SETTING", "CONFIG_OF_RETRY_DOWNLOAD_VERSION_FILE_SECOND"));
                        m_retryStartTime = TimeUtils.GetTime();

                        setLabelText("VERSIONUP_MSG_DOWN_VER_FILE_ERROR", new string[] { m_retrySecond.ToString() });

                        // Moving VersionManager to the retry state means the next frame's copy
                        // switches this component to DOWN_VER_FILE_RETRY, so the error branch is
                        // normally left after one frame.
                        VersionManager.Instance.state = VersionUpState.DOWN_VER_FILE_RETRY;
                    }
                    break;
                case VersionUpState.ENTER_GAME_STONE_UPDATE_GAME:
                    {
                        if (updateNow)
                        {
                            setLabelText("VERSION_MSG_ENTER_GAME_STORE_UPDATE_GAME");
                            showDownloadNewPacketDialog();
                        }
                    }
                    break;
                case VersionUpState.NO_WIFI:
                    {
                        if (updateNow)
                        {
                            showNotWifiDownloadDialog();
                        }
                    }
                    break;
                case VersionUpState.GAME_SERVER_UPDATING:
                    {
                        if (updateNow)
                        {
                            lastWaitUpdateTime = Time.realtimeSinceStartup;
                            setLabelText("VERSION_MSG_GAME_SERVER_UPDATING");
                        }
                        else
                        {
                            // After more than 60 seconds of realtime in this state, the version
                            // manager is torn down and the check is restarted.
                            if (Time.realtimeSinceStartup - lastWaitUpdateTime > 60)
                            {//更新检测超过60秒重试
                                VersionManager.Instance.Destroy();
                                VersionManager.Instance.runVersionUp();
                            }

                        }

                    }
                    break;
                //开始下载xml
                case VersionUpState.DOWN_FILES_XML:
                    {
                        if (updateNow)
                        {
                            oldPercentValue += 0.01f;
                            GameLauncher.Instance.addLoadPercent(0.01f);
                            setLabelText("VERSION_MSG_VERSION_XML_START");
                        }
                    }
                    break;
                //下载xml完成
                case VersionUpState.DOWN_FILES_XML_FINISH:
                    {
                        if (updateNow)
                        {
                            oldPercentValue += 0.01f;
                            GameLauncher.Instance.addLoadPercent(0.01f);
                            // Called once on entry rather than every frame.
                            VersionManager.Instance.compareLocalVersion();
                        }
                    }
                    break;
                //下载出错
                case VersionUpState.DOWN_FILES_XML_RETRY:
                    {
                        if (updateNow)
                        {
                            setLabelText("VERSION_MSG_VERSION_LOADING_RETRY");
                        }
                    }
                    break;
                //保存文件失败
                case VersionUpState.FAILED_ON_SAVE:
                    {
                        if (updateNow)
                        {
                            setLabelText("VERSION_MSG_VERSION_FILE_NO_SAVE");
                        }
                    }
                    break;
                //解压文件失败
                case VersionUpState.FAILED_ON_UNZIP:
                    {
                        if (updateNow)
                        {
                            setLabelText("VERSION_MSG_VERSION_FILE_NO_UNZIP");
                        }
                    }
                    break;
                //释放资源
                case VersionUpState.RELEASE_RES:
                    {
                        if (updateNow)
                        {
                            StartPlaySound();
                            setLabelText("VERSION_MSG_UNZIP_BUNDLE_TIPS");
                        }
                    }
                    break;
                //重启应用+删除旧版本
                case VersionUpState.RESTART_DEL_OLD_FILE:
                    {
                        if (updateNow)
                        {
                            string message = m_cfgFileParser.getValue("MESSAGE", "CONFIG_OF_EXIT_GAME_DELETE_OLD_VERSION_DIALOG_MESSAGE");
                            showRestartAppDialog(message);
                        }
                    }
                    break;
                //重启应用完成
                case VersionUpState.RESTART_VERSIONUP_COMPLETE:
                    {
                        if (updateNow)
                        {
                            string message = m_cfgFileParser.getValue("MESSAGE", "CONFIG_OF_EXIT_GAME_RESTART_GAME_DIALOG_MESSAGE");
                            showRestartAppDialog(message);
                        }
                    }
                    break;

                //热更新状态获取
                case VersionUpState.DOWN_BUNDLE_UPDATING:
                    {
                        if (updateNow)
                        {
                            StartPlaySound();
                        }
                        // Polled every frame while bundles download; the sound starts only on
                        // entry.
                        VersionManager.Instance.downloadBundleUpdate();
                    }
                    break;
                case VersionUpState.DOWN_BUNDLE_FINISH:
                    {
                        if (updateNow)
                        {
                            setLabelText("VERSION_MSG_UNZIP_BUNDLE_TIPS");
                            // On entry the downloaded bundle is processed; every later frame in
                            // this state calls unZipBundleFile.
                            VersionManager.Instance.procBundleFile();
                            StartPlaySound();
                        }
                        else
                        {
                            VersionManager.Instance.unZipBundleFile();
                        }
                    }
                    break;
                case VersionUpState.UNZIP_BUNDLE_FINISH:
                    {
                        if (updateNow)
                        {
                            // Puts the launcher's bar back to the baseline once unzipping has
                            // finished.
                            GameLauncher.Instance.setLoadPercent(oldPercentValue);
                        }
                    }
                    break;
                default:
                    {
                    }
                    break;
            }
        }

        void setLabelText(string key, string[] args = null)
        {
            string value = m_cfgFileParser.getValue("MESSAGE", key);
            if (args != null)
            {
                // The string[] is accepted as string.Format's params object[] through array
                // covariance, so args[0] fills {0} and args[1] fills {1} in the configured
                // message.
                value = string.Format(value, args);
            }
            GameLauncher.Instance.setLoadText(value);
        }

        VersionUpState state
        {
            get
            {
                return m_state;
            }
            set
            {
                // Assigning the same value, as Update does every frame, leaves m_stateChanged
                // alone.
                if (m_state != value)
                {
                    m_state = value;
                    m_stateChanged = true;
                }
            }
        }


        /// <summary>
        /// 仅提示退出，app
        /// </summary>
        public void showRestartAppDialog(string message)
        {
            string title = m_cfgFileParser.getValue("MESSAGE", "VERSION_MSG_UPDATE_VERSION_DIALOG_TITLE");
            string strOk = m_cfgFileParser.getValue("MESSAGE", "VERSION_MSG_RESTART_GAME");
            string strCancel = m_cfgFileParser.getValue("MESSAGE", "VERSION_MSG_QUIT_BUTTON");
            // Both buttons lead to RestartApp.
            Action okFun = () =>
            {
                RestartApp();
            };
            Action cancelFun = () =>
            {
                RestartApp();
            };
            GameLauncher.Instance.showAlertOneBtn(message, strOk, strCancel, okFun, cancelFun);
        }
        //显示不是wifi的提示
        private void showNotWifiDownloadDialog()
        {
            string title = m_cfgFileParser.getValue("MESSAGE", "VERSION_MSG_UPDATE_VERSION_DIALOG_TITLE");
            string message1 = m_cfgFileParser.getValue("MESSAGE", "VERSION_MSG_UPDATE_VERSION_DIALOG_MESSAGE_BEGIN");
            string message2 = m_cfgFileParser.getValue("MESSAGE", "VERSION_MSG_UPDATE_VERSION_DIALOG_MESSAGE_END");
            string strOk = m_cfgFileParser.getValue("MESSAGE", "VERSION_MSG_UPDATE_VERSION_DIALOG_BUTTON_OK");
            string strCancel = m_cfgFileParser.getValue("MESSAGE", "VERSION_MSG_UPDATE_VERSION_DIALOG_BUTTON_CANCEL");
            Action okFun = () =>
            {
                // Confirming calls doSmallVersionUpdate; cancelling quits the application.
                VersionManager.Instance.doSmallVersionUpdate();
            };
            Action cancelFun = () =>
            {
                Application.Quit();
            };
            // The dialog body comes from StringRes.getStr(1).
            string middleMsg = StringRes.getStr(1);
            showAlertDialog(title, middleMsg, strOk, strCancel, okFun, cancelFun);
        }

        private void showDownloadNewPacketDialog()
        {
            string title = m_cfgFileParser.getValue("MESSAGE", "VERSION_MSG_UPDATE_GAME_DIALOG_TITLE");
            string message = m_cfgFileParser.getValue("MESSAGE", "VERSION_MSG_UPDATE_GAME_DIALOG_MESSAGE");
            string strOk = m_cfgFileParser.getValue("MESSAGE", "VERSION_MSG_UPDATE_GAME_DIALOG_BUTTON_OK");
            string strCancel = m_cfgFileParser.getValue("MESSAGE", "VERSION_MSG_UPDATE_GAME_DIALOG_BUTTON_CANCEL");
            Action okFun = () =>
            {
                // The download starts 0.1 seconds after the tap through DelayCall, not inside the
                // button callback.
                DelayCall(.1f, delegate
                {
                    VersionManager.Instance.downloadNewPacket();
                });
            };
            Action cancelFun = () =>
            {
                Application.Quit();
            };
            // Labels and actions are passed in swapped positions but stay paired: the cancel text
            // quits and the ok text starts the download.
            showAlertDialog(title, message, strCancel, strOk, cancelFun, okFun);
        }



        private void showAlertDialog(string title, string message, string strOk, string strCancel, Action okFunc = null, Action cancelFunc = null)
        {
            GameLauncher.Instance.showAlert(message, strOk, strCancel, okFunc, cancelFunc);
        }

        void setProcessBarValue(float value)
        {
            // Maps value from 0..1 onto the remaining part of the bar: with a baseline of 0.2,
            // value 0.5 gives 0.2 + 0.5 * 0.8 = 0.6, and value 1 always gives a full bar.
            GameLauncher.Instance.setLoadPercent(oldPercentValue + value * (1 - oldPercentValue));
        }

        void RestartApp()
        {
            // The activity is asked to restart before Unity quits.
            AndroidBridge.activityObj.Call("RestartApp");
            Application.Quit();
        }
    }
}
