/*
 * Runs the start-up resource update as a state machine whose current state the window reads each
 * frame. runVersionUp compares the local version with the app's own, then fetches the server's
 * version text, and onVersionLoaded picks a branch: finish, wait for the server, offer a new
 * package, install the full bundle, or fetch the file list. Network calls report back through
 * WWWLoader callbacks. The long steps advance one slice per call: downloadBundleUpdate,
 * unZipBundleFile and onUpdating return early until their work is done, so they are called again
 * on later frames. compareLocalVersion needs the file list that doSmallVersionUpdate stored, and
 * onUpdating needs the jobs that compareLocalVersion made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Version;

namespace IxleVo
{
    /// <summary>
    /// Steps of the start-up update; VersionUpdateWnd reads the current one every frame.
    /// </summary>
    public enum VersionUpState
    {
        WAIT,
        DOWN_VER_FILE,
        DOWN_VER_FILE_ERR,
        DOWN_VER_FILE_RETRY,
        DOWN_VER_FILE_FINSIH,
        ENTER_GAME_STONE_UPDATE_GAME,
        GAME_SERVER_UPDATING,
        NO_WIFI,
        DOWN_BUNDLE_UPDATING,
        DOWN_BUNDLE_FINISH,
        UNZIP_BUNDLE_FINISH,
        DOWN_FILES_XML,
        DOWN_FILES_XML_RETRY,
        DOWN_FILES_XML_FINISH,
        UPDATING,
        RELEASE_RES,
        FAILED_ON_SAVE,
        FAILED_ON_UNZIP,
        RESTART_DEL_OLD_FILE,
        RESTART_VERSIONUP_COMPLETE,
        FINISN,
    }

    /// <summary>
    /// Runs the resource update against the CDN: compares the version text, installs the full
    /// resource bundle once, then downloads the files whose "v" differs from the local list into
    /// the save folder. VersionUpdateWnd drives it and shows its state.
    /// </summary>
    public class VersionManager
    {
        // Downloads running at the same time.
        private const int MaxLoading = 4;

        /// <summary>
        /// Created on first use of Instance. Destroy clears it so a later Instance starts with
        /// fresh state.
        /// </summary>
        private static VersionManager m_instance;

        private VersionUpState m_state = VersionUpState.WAIT;
        private VerionInfo m_localVer;
        private VerionInfo m_serverVer;
        /// <summary>
        /// The raw server version text is kept so it can be saved as the local version once the
        /// update is done.
        /// </summary>
        private string m_serverVerText;
        /// <summary>
        /// The raw server list bytes are kept for saving as is, or for merging with the local list
        /// at the end.
        /// </summary>
        private byte[] m_serverListBytes;
        /// <summary>
        /// Keyed by file path, the same key compareLocalVersion looks up in the local list.
        /// </summary>
        private Dictionary<string, VersionFile> m_serverFiles;
        private List<FileDownloadJob> m_jobs = new List<FileDownloadJob>();
        // Jobs whose download finished; onUpdating writes them.
        private List<FileDownloadJob> m_loaded = new List<FileDownloadJob>();
        /// <summary>
        /// The sum of the sizes of the files to download. compareLocalVersion resets and fills it.
        /// </summary>
        private ulong m_totalSize;
        /// <summary>
        /// Set by procBundleFile and stepped by unZipBundleFile until the unzip ends.
        /// </summary>
        private ZipHelper m_bundleZip;

        public static VersionManager Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new VersionManager();
                }
                return m_instance;
            }
        }

        public VersionUpState state
        {
            get { return m_state; }
            set { m_state = value; }
        }

        public ulong totalSize
        {
            get { return m_totalSize; }
        }

        /// <summary>
        /// Drops the instance, so the next Instance starts over.
        /// </summary>
        public void Destroy()
        {
            // The check stops an instance that was already replaced from clearing the newer one.
            if (m_instance == this)
            {
                m_instance = null;
            }
        }

        public void runVersionUp()
        {
            // With updates off, nothing is read and the state goes straight to FINISN.
            if (!AppConfig.IS_NEED_UPDATE)
            {
                m_state = VersionUpState.FINISN;
                return;
            }

            string verName = getSetting(AppConfig.CONFIG_OF_VERSION_TXT_FILES_PATH);
            // getLocalPath reads the save folder's version file once an update has written one,
            // else the app's copy.
            m_localVer = parseVersion(File.ReadAllText(getLocalPath(verName)));
            // For example, big "3" and small "12" show as "3.12".
            GameLauncher.Instance.setVersion(m_localVer.bigVersion + "." + m_localVer.smallVersion);

            // Data left by an older big version than the app's own is removed; a restart follows.
            VerionInfo appVer = parseVersion(File.ReadAllText(FileUtils.getAppFilePath(verName)));
            // For example, data at big version 2 inside an app at big version 3 has the listed
            // paths removed. Folders go through FileUtils.deleteDirectory and other names through
            // File.Delete.
            if (int.Parse(m_localVer.bigVersion) < int.Parse(appVer.bigVersion))
            {
                foreach (string name in AppConfig.CONFIG_OF_UPDATE_OLD_VERSION_DEL_FILEPATH_ARR)
                {
                    string path = FileUtils.getSaveFilePath() + name;
                    if (Directory.Exists(path))
                    {
                        FileUtils.deleteDirectory(path);
                    }
                    else
                    {
                        File.Delete(path);
                    }
                }
                m_state = VersionUpState.RESTART_DEL_OLD_FILE;
                return;
            }

            runDownLoadVersion();
        }

        public void runDownLoadVersion()
        {
            m_state = VersionUpState.DOWN_VER_FILE;
            string url = getSetting(AppConfig.CONFIG_OF_COMPARE_VERSION_URL);
            WWWLoader.Instance.load(url, (WWW www) =>
            {
                // The text is read before dispose releases the loader's entry for this url.
                string text = www.text;
                WWWLoader.Instance.dispose(url);
                onVersionLoaded(text);
            }, (string error) =>
            {
                // Only the state changes here, and no retry is scheduled.
                m_state = VersionUpState.DOWN_VER_FILE_ERR;
            });
        }

        private void onVersionLoaded(string text)
        {
            m_serverVer = parseVersion(text);
            // Text that does not parse counts as the same error as a failed download.
            if (m_serverVer == null)
            {
                m_state = VersionUpState.DOWN_VER_FILE_ERR;
                return;
            }
            m_serverVerText = text;
            // Every branch below replaces this state in the same call.
            m_state = VersionUpState.DOWN_VER_FILE_FINSIH;

            int serverSmall = int.Parse(m_serverVer.smallVersion);
            int localSmall = int.Parse(m_localVer.smallVersion);
            // The big version is checked first. With local 3.10: server 4.0 asks for a new
            // package, 3.9 waits for the server, 3.10 finishes, and 3.12 updates.
            if (int.Parse(m_serverVer.bigVersion) > int.Parse(m_localVer.bigVersion))
            {
                m_state = VersionUpState.ENTER_GAME_STONE_UPDATE_GAME;
            }
            else if (serverSmall < localSmall)
            {
                // The server is not yet at this version.
                m_state = VersionUpState.GAME_SERVER_UPDATING;
            }
            else if (serverSmall == localSmall)
            {
                m_state = VersionUpState.FINISN;
            }
            else if (needBundle())
            {
                startBundle();
            }
            else
            {
                startSmallUpdate();
            }
        }

        /// <summary>
        /// Opens the server's package link, else the market page.
        /// </summary>
        public void downloadNewPacket()
        {
            // m_serverVer must already be parsed, so this only works after onVersionLoaded has
            // accepted the server's text.
            string url = m_serverVer.newPacketUrl;
            if (string.IsNullOrEmpty(url))
            {
                url = getSetting(AppConfig.CONFIG_OF_MARKET_URL);
            }
            Application.OpenURL(url);
        }

        #region bundle
        // The full resource pack is installed once: the record file names the bundle URL after
        // it is unzipped.
        private bool needBundle()
        {
            string url = getSetting(AppConfig.CONFIG_OF_DOWNLOAD_BUNDLE_URL);
            string recordPath = FileUtils.getSaveFilePath() + AppConfig.CONFIG_UPDATE_TMP_RECORD;
            // For example, with the bundle on, URL "X" set and the skip setting not "1", a record
            // file holding "X" means the bundle is installed and no bundle is needed. A changed
            // URL no longer matches, so the bundle is fetched again.
            return AppConfig.IS_DOWNLOAD_BUNDLE
                && !string.IsNullOrEmpty(url)
                && getSetting(AppConfig.CONFIG_OF_SKIP_DOWNLOAD_BUNDLE) != "1"
                && !(File.Exists(recordPath) && File.ReadAllText(recordPath) == url);
        }

        private void startBundle()
        {
            string url = getSetting(AppConfig.CONFIG_OF_DOWNLOAD_BUNDLE_URL);
            // The save folder is created before the downloader writes the zip into it.
            Directory.CreateDirectory(FileUtils.getSaveFilePath());
            BundleDownloader.Init(url, FileUtils.getSaveFilePath(), FileUtils.getFileName(url), 0);
            AppsFlyerUtils.log_download_bundle();
            m_state = VersionUpState.DOWN_BUNDLE_UPDATING;
        }

        private string getBundleZipPath()
        {
            // This is the same file name startBundle gives the downloader, so the downloaded zip
            // is found here.
            return FileUtils.getSaveFilePath() + FileUtils.getFileName(getSetting(AppConfig.CONFIG_OF_DOWNLOAD_BUNDLE_URL));
        }

        public void downloadBundleUpdate()
        {
            // Each call advances the download one step. The state stays DOWN_BUNDLE_UPDATING until
            // isComplete is true.
            BundleDownloader.DownLoadLoop();
            if (BundleDownloader.isComplete())
            {
                AppsFlyerUtils.log_download_complete();
                m_state = VersionUpState.DOWN_BUNDLE_FINISH;
            }
        }

        public void procBundleFile()
        {
            m_bundleZip = new ZipHelper();
            // If opening the zip fails, the state becomes FAILED_ON_UNZIP. On success the state is
            // left unchanged.
            if (!m_bundleZip.init(FileUtils.getSaveFilePath(), getBundleZipPath()))
            {
                m_state = VersionUpState.FAILED_ON_UNZIP;
                return;
            }
            AppsFlyerUtils.log_unzip_bundle_start();
        }

        public void unZipBundleFile()
        {
            bool done;
            try
            {
                // One decompress step runs per call. A result of false means more entries remain.
                done = m_bundleZip.DecompressLoop();
            }
            catch (Exception e)
            {
                LoggerHelper.Except(e);
                // The zip is released before the failure state is set, so the file is not left
                // held.
                m_bundleZip.uninit();
                m_state = VersionUpState.FAILED_ON_UNZIP;
                return;
            }
            if (!done)
            {
                return;
            }

            m_bundleZip.uninit();
            // The record is written only after the whole unzip. An install cut short leaves no
            // record, so needBundle is true again on the next run.
            FileUtils.saveFile(FileUtils.getSaveFilePath() + AppConfig.CONFIG_UPDATE_TMP_RECORD, getSetting(AppConfig.CONFIG_OF_DOWNLOAD_BUNDLE_URL));
            File.Delete(getBundleZipPath());
            AppsFlyerUtils.log_unzip_bundle_end();
            m_state = VersionUpState.UNZIP_BUNDLE_FINISH;
            // Next frame, so the window sees UNZIP_BUNDLE_FINISH.
            WWWLoader.Instance.DelayCall(0, startSmallUpdate);
        }
        #endregion

        #region small version
        // Off Wi-Fi the window asks first; its OK calls doSmallVersionUpdate.
        private void startSmallUpdate()
        {
            // Anything but a local-area connection counts as off Wi-Fi, and that includes no
            // network at all.
            if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                m_state = VersionUpState.NO_WIFI;
            }
            else
            {
                doSmallVersionUpdate();
            }
        }

        public void doSmallVersionUpdate()
        {
            m_state = VersionUpState.DOWN_FILES_XML;
            // For example, server small version 12 gives getCDNUrl() + "/12/" + the list file
            // setting.
            string url = GameLauncher.getCDNUrl() + "/" + m_serverVer.smallVersion + "/" + getSetting(AppConfig.CONFIG_OF_LIST_FILES_XML_PATH);
            WWWLoader.Instance.load(url, (WWW www) =>
            {
                m_serverListBytes = www.bytes;
                WWWLoader.Instance.dispose(url);
                // compareLocalVersion relies on m_serverFiles and m_serverListBytes being set
                // here.
                m_serverFiles = new FileXmlParser().parseFile(m_serverListBytes);
                m_state = VersionUpState.DOWN_FILES_XML_FINISH;
            }, (string error) =>
            {
                m_state = VersionUpState.DOWN_FILES_XML_RETRY;
                // After the configured number of seconds the whole request runs again and sets
                // DOWN_FILES_XML. There is no limit on the number of retries.
                int wait = int.Parse(getSetting(AppConfig.CONFIG_OF_RETRY_DOWNLOAD_VERSION_FILE_SECOND));
                WWWLoader.Instance.DelayCall(wait, doSmallVersionUpdate);
            });
        }

        /// <summary>
        /// Makes a job for each server entry that the local list lacks or holds with another "v".
        /// </summary>
        public void compareLocalVersion()
        {
            string listName = getSetting(AppConfig.CONFIG_OF_LIST_FILES_XML_PATH);
            // The local list comes from the save folder once an update has written it, else from
            // the app's copy.
            Dictionary<string, VersionFile> localFiles = new FileXmlParser().parseFile(getLocalPath(listName));

            m_jobs.Clear();
            m_totalSize = 0;
            foreach (KeyValuePair<string, VersionFile> pair in m_serverFiles)
            {
                VersionFile localFile;
                // Only the version strings are compared. For example, "a.png" at "5" locally and
                // "6" on the server gets a job, and so does a path the local list lacks.
                if (localFiles.TryGetValue(pair.Key, out localFile) && localFile.version == pair.Value.version)
                {
                    continue;
                }
                FileDownloadJob job = new FileDownloadJob();
                job.filePath = pair.Key;
                job.vmd5 = pair.Value.version;
                job.size = pair.Value.size;
                m_jobs.Add(job);
                m_totalSize += pair.Value.size;
            }

            if (m_jobs.Count == 0)
            {
                // Nothing differs, so the server list and version text are saved as they are and
                // no download runs.
                FileUtils.saveFile(FileUtils.getSaveFilePath() + listName, m_serverListBytes);
                FileUtils.saveFile(FileUtils.getSaveFilePath() + getSetting(AppConfig.CONFIG_OF_VERSION_TXT_FILES_PATH), m_serverVerText);
                m_state = VersionUpState.FINISN;
            }
            else
            {
                m_state = VersionUpState.UPDATING;
            }
        }

        /// <summary>
        /// Called every frame of UPDATING (and of RELEASE_RES by itself): writes loaded files,
        /// starts waiting downloads and unzips a step of each zip.
        /// </summary>
        public void onUpdating()
        {
            // Jobs are written in order. A failure returns before Clear, so the loaded list keeps
            // its jobs and the failure state stays set.
            foreach (FileDownloadJob job in m_loaded)
            {
                if (!writeJob(job))
                {
                    return;
                }
            }
            m_loaded.Clear();

            // Downloads still running are counted so no more than MaxLoading run at once. For
            // example, with 3 loading only one more starts on this call.
            int loading = m_jobs.FindAll(job => job.state == FileDownloadJob.LoadingState.LOADING).Count;
            foreach (FileDownloadJob job in m_jobs)
            {
                if (job.state == FileDownloadJob.LoadingState.WAITLOAD && loading < MaxLoading)
                {
                    // FileDownloadJob.run deletes the old copy, which throws where the folder is missing;
                    // a place that still can't take the file (no access, a folder in its way) can't be saved.
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(FileUtils.getSaveFilePath() + job.filePath));
                        // m_loaded.Add is the completion callback, so a finished download is
                        // written at the start of a later call.
                        job.run(m_loaded.Add);
                    }
                    catch (Exception e)
                    {
                        LoggerHelper.Except(e);
                        m_state = VersionUpState.FAILED_ON_SAVE;
                        return;
                    }
                    // The count is raised here so the cap also holds for jobs started in this same
                    // loop.
                    loading++;
                }
                else if (job.state == FileDownloadJob.LoadingState.UNZIP && job.unZipLoop() != FileDownloadJob.LoadingState.UNZIP)
                {
                    job.destoryUnZip();
                    File.Delete(getZipTempPath(job));
                    if (job.state == FileDownloadJob.LoadingState.WRITE_ERROR)
                    {
                        m_state = VersionUpState.FAILED_ON_UNZIP;
                        return;
                    }
                }
            }

            // The update ends only when every job is FINISHED. While any job is still waiting or
            // loading, the state stays UPDATING.
            if (m_jobs.TrueForAll(job => job.state == FileDownloadJob.LoadingState.FINISHED))
            {
                finishUpdate();
            }
            else if (m_jobs.TrueForAll(job => job.state == FileDownloadJob.LoadingState.FINISHED || job.state == FileDownloadJob.LoadingState.UNZIP))
            {
                // All loaded, zips still unzipping: the window only shows RELEASE_RES, so the
                // manager goes on each frame by itself.
                m_state = VersionUpState.RELEASE_RES;
                WWWLoader.Instance.DelayCall(0, onUpdating);
            }
        }

        // A loaded file goes into the save folder; a ".zip" entry is unpacked into its own folder.
        private bool writeJob(FileDownloadJob job)
        {
            string path = FileUtils.getSaveFilePath() + job.filePath;
            if (!job.filePath.EndsWith(".zip"))
            {
                if (!FileUtils.saveFile(path, job.data))
                {
                    m_state = VersionUpState.FAILED_ON_SAVE;
                    return false;
                }
                job.state = FileDownloadJob.LoadingState.FINISHED;
            }
            else if (!FileUtils.saveFile(getZipTempPath(job), job.data))
            {
                m_state = VersionUpState.FAILED_ON_SAVE;
                return false;
            }
            else if (!job.initZip(getZipTempPath(job), Path.GetDirectoryName(path)))
            {
                m_state = VersionUpState.FAILED_ON_UNZIP;
                return false;
            }
            else
            {
                job.state = FileDownloadJob.LoadingState.UNZIP;
            }
            // clear runs only after a successful save or unzip start.
            job.clear();
            return true;
        }

        private string getZipTempPath(FileDownloadJob job)
        {
            return FileUtils.getSaveFilePath() + job.filePath + ".tmp";
        }

        // Merges the server's list over the local one and saves the server's version text.
        private void finishUpdate()
        {
            string listName = getSetting(AppConfig.CONFIG_OF_LIST_FILES_XML_PATH);
            // The server list is written to a temporary ".server" file so mergeXml can read it
            // from disk.
            string serverListPath = FileUtils.getSaveFilePath() + listName + ".server";
            FileUtils.saveFile(serverListPath, m_serverListBytes);
            FileXmlParser.mergeXml(getLocalPath(listName), serverListPath, FileUtils.getSaveFilePath() + listName, true);
            File.Delete(serverListPath);
            // The version text is saved after the list. If the run stops before this, the next run
            // still reads the old small version and updates again.
            FileUtils.saveFile(FileUtils.getSaveFilePath() + getSetting(AppConfig.CONFIG_OF_VERSION_TXT_FILES_PATH), m_serverVerText);

            // Code under Plugins/ is only loaded by a restart.
            if (m_jobs.Exists(job => job.filePath.StartsWith("Plugins/")))
            {
                m_state = VersionUpState.RESTART_VERSIONUP_COMPLETE;
            }
            else
            {
                m_state = VersionUpState.FINISN;
            }
        }

        /// <summary>
        /// Bytes loaded so far.
        /// </summary>
        public float getSize()
        {
            float size = 0;
            // Every started job counts, finished ones too, so the sum can be set against
            // totalSize.
            foreach (FileDownloadJob job in m_jobs)
            {
                if (job.state != FileDownloadJob.LoadingState.WAITLOAD)
                {
                    job.getProcess();
                    size += job.getDownloadSize();
                }
            }
            return size;
        }

        public bool isUnziping()
        {
            // True while any job is still unpacking its zip.
            return m_jobs.Exists(job => job.state == FileDownloadJob.LoadingState.UNZIP);
        }
        #endregion

        // The save folder's copy once an update has written it, else the one the app ships.
        private static string getLocalPath(string name)
        {
            string savePath = FileUtils.getSaveFilePath() + name;
            return File.Exists(savePath) ? savePath : FileUtils.getAppFilePath(name);
        }

        private static string getSetting(string key)
        {
            // Every setting is read from the config's setting section under AppConfig's key names.
            return ConfigFileParser.Instance.getValue(AppConfig.CONFIG_OF_SECTION_SETTING, key);
        }

        // Null where the text is not "big=…;small=…" with numbers.
        private static VerionInfo parseVersion(string text)
        {
            VerionInfo info = new VerionInfo();
            int number;
            // The parsed number only checks the text and is then dropped. Callers int.Parse the
            // strings again.
            if (info.parseVersionContent(text) && int.TryParse(info.bigVersion, out number) && int.TryParse(info.smallVersion, out number))
            {
                return info;
            }
            return null;
        }
    }
}
