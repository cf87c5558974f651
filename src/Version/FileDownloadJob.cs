/*
 * Downloads one file of a version update from the CDN and unzips it step by step. run builds the
 * URL from the CDN base, vmd5 and filePath, deletes any saved copy and loads through WWWLoader. On
 * success the bytes are kept and the loaded callback receives the job; on error run repeats after
 * the configured wait. Download progress reports up to 0.8 and unzip progress up to 0.2, so
 * getProcess plus getunZipProcess gives a value from 0 to 1. After initZip, the caller calls
 * unZipLoop repeatedly until it returns FINISHED or WRITE_ERROR.
 */
using System;
using UnityEngine;
using LoggerService;
using ICSharpCode.SharpZipLib;

namespace Version
{
	public class FileDownloadJob
	{
		private const int WaitingTime = 300;

		public enum LoadingState
		{
			WAITLOAD,
			LOADING,
			WAITWRITE,
			WRITING,
			UNZIP,
			FINISHED,
			WRITE_ERROR,
		}
		
		//状态
		private LoadingState m_state;
		//文件路径
		private string m_filePath;
		//文件内容
		private byte[] m_data;
		//文件大小
		private ulong m_size;
		//md5信息
		private string m_vmd5;

		//url
		private string url;
		private float lastProcess;

		private int downLoadSize  = 0;

		//解压文件相关
		private ZipHelper m_zipHelper;
		private	int zipLoop=0;

		public FileDownloadJob()
		{
		}

		public void run(Action<FileDownloadJob> loaded)
		{

			Action<WWW> onLoaded = (WWW loader) =>
							{
				// lastProcess is set to 1 here, so it keeps the full value once getWWW no longer
				// yields the loader.
				m_data = loader.bytes;
				lastProcess = 1.0f;
				downLoadSize = m_data.Length;
				if (loaded != null)
				{
					loaded(this);
				}
				WWWLoader.Instance.dispose(loader.url, false);
			};
			Action<string> onError = (string error) =>
				{
				// A failed download is tried again after the settings' retry wait, as the file list is.
				int wait = int.Parse(ConfigFileParser.Instance.getValue(AppConfig.CONFIG_OF_SECTION_SETTING, AppConfig.CONFIG_OF_RETRY_DOWNLOAD_VERSION_FILE_SECOND));
				WWWLoader.Instance.DelayCall(wait, () => run(loaded));
			};		
			url = GameLauncher.getCDNUrl() + "/" + m_vmd5 + "/" + m_filePath;

			string savePath = FileUtils.getSaveFilePath() + m_filePath;
			FileUtils.delFile(savePath);

			// If the deletion failed, the failure is reported and the download still goes ahead.
			if (System.IO.File.Exists(savePath))
			{
				BuglyAgent.ReportException("file cannot remove", m_filePath + "can't be remove!!!!!", string.Empty);
			}

			WWWLoader.Instance.load(url, onLoaded, onError, WaitingTime);
			m_state = LoadingState.LOADING;
		}

		public float getProcess()
		{
			WWW www = WWWLoader.Instance.getWWW(url);
			
			if (www != null)
			{
				lastProcess = www.progress;
			}
			//下载的时候只更新80%，进度条
			return lastProcess * 0.8f;
		}
		
		public int getDownloadSize()
		{
			// For example, a size of 2,000,000 at progress 0.25 gives 500,000.
			return (int)((float)m_size * lastProcess);
		}
		
		public void clear()
		{
			m_data = null;
		}

		public string vmd5
		{
			set { m_vmd5 = value; }
			get { return m_vmd5; }
		}
		
		public string filePath
		{
			set { m_filePath = value; }
			get { return m_filePath; }
		}
		
		public LoadingState state
		{
			set{ m_state = value; }
			get { return m_state; }
		}
		
		public ulong size
		{
			set { m_size = value; }
			get { return m_size; }
		}

		public int downloadsize
		{
			get{ return downLoadSize; }
		}
		public byte[] data
		{
			get { return m_data; }
		}

		//初始化zip解压
		public bool initZip(string source, string target)
		{
			m_zipHelper = new ZipHelper();
			return m_zipHelper.init(target, source);
		}

		/// <summary>
		/// Each call runs one DecompressLoop step, and any exception marks the job WRITE_ERROR.
		/// </summary>
		public LoadingState unZipLoop()
		{
			try
			{
				bool bUnzipAll = m_zipHelper.DecompressLoop();
				if(bUnzipAll)
				{
					m_state = LoadingState.FINISHED;
					return LoadingState.FINISHED;
				}

				return LoadingState.UNZIP;
			}
			catch(Exception)
			{
				m_state = LoadingState.WRITE_ERROR;
				return LoadingState.WRITE_ERROR;
			}
					
		}

		public void destoryUnZip()
		{
			if(m_zipHelper != null)
			{
				m_zipHelper.uninit();
			}
		}

		public float getunZipProcess()
		{
			if(m_zipHelper == null)
			{
				return 0;
			}

			return m_zipHelper.getProcess() * 0.2f;
		}
	}
}
