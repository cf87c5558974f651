// Start-up order: the states before ESdkInit ignore the back key.
public enum LauncherState
{
	/// <summary>
	/// Members are numbered from 0 in the order written, so adding a state before ESdkInit puts it
	/// among the states that ignore the back key.
	/// </summary>
	WaitInit,
	EIdle,
	EDownLoadObb,
	EDownLoadObbIng,
	ECfgFileParser,
	EWaitCfgParser,
	EWaitReviewCheck,
	ESdkInit,
	EWaitSdk,
	EObbFatch,
	EObbCheck,
	EObbLoad,
	ECheckVersion,
	EVersionUpdate,
	ELoadAssembly,
	EGameStart,
	EGameRunning,
	EGameVersionUpdateInternal
}

/// <summary>
/// Numbered 0 to 7 in the order written; EIdle is 6 here but 5 in ObbDownLoadState, so the two
/// enums' shared names don't share values.
/// </summary>
public enum BundleDownLoadState
{
	EInit,
	EStart,
	ERuning,
	EComplete,
	EFaild,
	EDMErr,
	EIdle,
	ESuccess
}

public enum ObbDownLoadState
{
	EInit,
	EStart,
	ERuning,
	EComplete,
	EFaild,
	EIdle
}
