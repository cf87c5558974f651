/*
 * Holds shared constants that other code reads by name: ini file names, section names and record
 * keys matching the ini text that ConfigFileParser stores, keys of message entries, log field
 * prefixes, asset path parts and a list of old-version paths to delete. Most record keys are
 * strings equal to their own identifier, but some differ (CONFIG_OF_NOTICE_ADDR holds
 * "CONFIG_OF_ANNOUNCEMENT_REQUEST_URL", CONFIG_OF_IS_DEBUG holds "IS_DEBUG"), and the ini must
 * spell the value, case included. CONGIF_EXTEND_OF_FILE_PATH is a format string: string.Format
 * with "abc" gives "config_extend_abc.ini". Path fragments carry their own slashes, so
 * "img/platform/" + name + "/start_page_logo.png" needs no extra separator. A few const bool
 * switches fix behaviour per build, while Language is a mutable static that
 * ConfigFileParser.getValue checks on every lookup in the MESSAGE section.
 */
using UnityEngine;


/// <summary>
/// Static, so it has no instances; const members are implicitly static, read as AppConfig.NAME and
/// compiled into each reading site, whereas the static readonly fields and Language are read from
/// the class at run time. The delete list at the end repeats "update.tmp", the value of
/// CONFIG_UPDATE_TMP_RECORD, as a separate literal, so renaming one needs the other changed too,
/// and readonly there guards only the array reference, so any element write would be seen by every
/// reader.
/// </summary>
public static class AppConfig
{
    // 配置文件前置路径
    public const string CONFIG_PLATFORM_LOGO_FRONT_PATH = "img/platform/";
    // 配置文件后置路径
    public const string CONFIG_PLATFORM_LOGO_AFTER_PATH = "/start_page_logo.png";
    // 公告中的所属平台标志
    public const string CONFIG_ANNOUNCEMENT_PLATFORM_NAME = "platform=";
    //	更新记录文件名
    public const string CONFIG_UPDATE_TMP_RECORD = "update.tmp";

    //for test
    public const bool IS_NEED_UPDATE 	  = true;
    /// <summary>
    /// Like IS_NEED_UPDATE, these are compile-time constants, so any branch on them is fixed for a
    /// build and cannot be flipped from an ini record; changing one means rebuilding.
    /// </summary>
    public const bool IS_DOWNLOAD_BUNDLE  = true;
    public const bool IS_ASSERT_BUNDLE    = true;

    public const bool IS_DATA_EYE_OPEN    = false;
	/// <summary>
	/// Nothing in this class ties this switch to Language below; the two are set independently, and
	/// ConfigFileParser consults only Language.
	/// </summary>
	public const bool IS_ENGLIST_VERSION  = false;
    /// <summary>
    /// Mutable static field starting at EN. ConfigFileParser.getValue reads it on each lookup in
    /// the MESSAGE section: when it is AR the returned text goes through ArabicFixer.Fix while the
    /// stored value stays unchanged, so switching the language affects later reads without
    /// reparsing.
    /// </summary>
    public static ELanguage Language = ELanguage.EN;
    #region	配置文件

    // 默认配置文件路径
    public const string CONGIF_OF_FILE_PATH = "config.ini";
    // 调试配置文件路径
    public const string DEBUG_CONGIF_OF_FILE_PATH = "debug_config.ini";
    // 特殊平台配置文件
    public const string CONGIF_EXTEND_OF_FILE_PATH = "config_extend_{0}.ini";

    // 配置文件Section
    public const string CONFIG_OF_SECTION_SETTING = "SETTING";
    /// <summary>
    /// Matched exactly against the text between the brackets of a header line, so the ini must
    /// contain [MESSAGE]; ConfigFileParser.getValue compares the requested section with this
    /// constant to decide on Arabic shaping.
    /// </summary>
    public const string CONFIG_OF_SECTION_MESSAGE = "MESSAGE";
    /// <summary>
    /// The parser does not trim section names, so a header written as [ HOST ] is stored under "
    /// HOST " and never matches this value.
    /// </summary>
    public const string CONFIG_OF_SECTION_HOST = "HOST";

    // 选择的平台
    public const string CONFIG_OF_PLATFORM_NAME = "CONFIG_OF_PLATFORM_NAME";
    //给所有平台提供的Debug开关
    public const string CONFIG_OF_IS_DEBUG = "IS_DEBUG";
    // 给所有平台提供的渠道号
    public const string CONFIG_OF_CHANNEL_NAME = "CONFIG_OF_CHANNEL_NAME";
    // 版本比较URL
    public const string CONFIG_OF_COMPARE_VERSION_URL = "CONFIG_OF_COMPARE_VERSION_URL";
    // 版本更新包xml地址
    public const string CONFIG_OF_VERSION_UPDATE_XML_ADDR = "CONFIG_OF_VERSION_UPDATE_XML_ADDR";
    // 版本更新文件下载地址
    public const string CONFIG_OF_VERSION_UPDATE_FILE_PATH = "CONFIG_OF_VERSION_UPDATE_FILE_PATH";
    //国服版本更新文件下载地地址
    public const string CONFIG_OF_VERSION_UPDATE_FILE_CN_PATH = "CONFIG_OF_VERSION_UPDATE_FILE_CN_PATH";
    // 统计收集地址
    public const string CONFIG_OF_STATISTIC_LOG_URL = "CONFIG_OF_STATISTIC_LOG_URL";

    // 游戏异常收集地址
    public const string CONFIG_OF_GAME_ERROR_COLLECT_URL = "CONFIG_OF_GAME_ERROR_COLLECT_URL";

    // android 手机SD卡保存路径
    public const string CONFIG_OF_PLATFORM_ANDROID_SD_PATH = "CONFIG_OF_PLATFORM_ANDROID_SD_PATH";
    // android 手机不带SD卡保存数据的路径
    public const string CONFIG_OF_PLATFORM_ANDROID_SAVE_PATH = "CONFIG_OF_PLATFORM_ANDROID_SAVE_PATH";
    // 首次登陆APP的标志文件名
    public const string CONFIG_OF_FIRST_OPEN_APP_FILE_PATH = "CONFIG_OF_FIRST_OPEN_APP_FILE_PATH";
    // 游戏Version.txt文件目录
    public const string CONFIG_OF_VERSION_TXT_FILES_PATH = "CONFIG_OF_VERSION_TXT_FILES_PATH";
    // 游戏列表文件的名字
    public const string CONFIG_OF_LIST_FILES_XML_PATH = "CONFIG_OF_LIST_FILES_XML_PATH";
    //下载二进制文件站地址
    public const string CONFIG_OF_SERVER_LIST_DOWNLOAD_ADDR = "CONFIG_OF_SERVER_LIST_DOWNLOAD_ADDR";
    // 上报账号选服信息URL
    public const string CONFIG_OF_SEND_ACCOUNT_SELECT_SERVER_URL = "CONFIG_OF_SEND_ACCOUNT_SELECT_SERVER_URL";
    // 查询该玩家该账号下是否拥有角色和最后登录服务器的地址
    public const string CONFIG_OF_GET_SERVER_LIST_WITH_ROLE_URL = "CONFIG_OF_GET_SERVER_LIST_WITH_ROLE_URL";
    // 查询该账号下最后登录区服的地址
    public const string CONFIG_OF_GET_LAST_SERVER_URL = "CONFIG_OF_GET_LAST_SERVER_URL";
    // 有的情况需要跳过下载资源
    public const string CONFIG_OF_SKIP_DOWNLOAD_BUNDLE = "CONFIG_OF_SKIP_DOWNLOAD_BUNDLE";
    // MM支持mycard
    public const string CONFIG_OF_SUPPORT_MYCARD = "CONFIG_OF_SUPPORT_MYCARD";
    // MM mycard debug
    public const string CONFIG_OF_MYCARD_DEBUG = "CONFIG_OF_MYCARD_DEBUG";
    // MM mycard host
    public const string CONFIG_OF_MYCARD_HOST = "CONFIG_OF_MYCARD_HOST";
    // MM支持alipay
    public const string CONFIG_OF_SUPPORT_ALIPAY = "CONFIG_OF_SUPPORT_ALIPAY";
    // 公告请求地址
    public const string CONFIG_OF_NOTICE_ADDR = "CONFIG_OF_ANNOUNCEMENT_REQUEST_URL";
    // 账号平台服务器地址
    public const string CONFIG_OF_ACCOUNT_SERVER = "CONFIG_OF_ACCOUNT_SERVER";
    /// <summary>
    /// The value is the record key itself; in an ini file the matching line reads
    /// CONFIG_OF_GM_MAIL_SERVER = value; with the trailing semicolon the parser requires.
    /// </summary>
    public const string CONFIG_OF_GM_MAIL_SERVER = "CONFIG_OF_GM_MAIL_SERVER";
    // 计费（充值）服地址
    public const string CONFIG_OF_CHARGE_SERVER = "CONFIG_OF_CHARGE_SERVER";
    // 无平台
    public const string CONFIG_OF_NO_PLATFORM = "CONFIG_OF_NO_PLATFORM";
    // 版本比对下载文件失败的情况下,重试下载文件的秒数
    public const string CONFIG_OF_RETRY_DOWNLOAD_VERSION_FILE_SECOND = "CONFIG_OF_RETRY_DOWNLOAD_VERSION_FILE_SECOND";
    // 配置文件的Section与Key
    public const string CONFIG_OF_DOWNLOAD_BUNDLE_URL = "CONFIG_OF_DOWNLOAD_BUNDLE_URL";
    /// <summary>
    /// A record key separate from CONFIG_OF_DOWNLOAD_BUNDLE_URL; each is looked up on its own, so
    /// the ini needs an entry for whichever one is read.
    /// </summary>
    public const string CONFIG_OF_DOWNLOAD_BUNDLE_CN_URL = "CONFIG_OF_DOWNLOAD_BUNDLE_CN_URL";
    // 资源打包文件解压后的保存路径
    public const string CONFIG_OF_RES_AND_SCRIPTS_ZIP_FILE_PATH = "CONFIG_OF_RES_AND_SCRIPTS_ZIP_FILE_PATH";
    // 资源边下边玩的ZIP文件下载的临时保存路径
    public const string CONFIG_OF_RES_AND_SCRIPTS_ZIP_FILE_TEMP_SAVE_PATH = "CONFIG_OF_RES_AND_SCRIPTS_ZIP_FILE_TEMP_SAVE_PATH";
    // 解压缩中间数据文件
    public const string CONFIG_UNCOMPRESS_INTERMEDIATE_DATA_FILE = "CONFIG_UNCOMPRESS_INTERMEDIATE_DATA_FILE";
    // 防止安卓游戏录入媒体文件路径
    public const string CONFIG_OF_NO_MEDIA_FILE_PATH = "CONFIG_OF_NO_MEDIA_FILE_PATH";
    // 语音聊天地址
    public const string CONFIG_OF_CHAT_VOICE_URL = "CONFIG_OF_CHAT_VOICE_URL";
    // 校验邀请码URL
    public const string CONFIG_OF_CHECK_INV_CODE_URL = "CONFIG_OF_CHECK_INV_CODE_URL";
    //fackbook 分享链接URL
    public const string CONFIG_OF_FACEBOOK_LINK_URL = "CONFIG_OF_FACEBOOK_LINK_URL";
    //fackbook 分享链接ID
    public const string CONFIG_OF_FACEBOOK_LINK_ID = "CONFIG_OF_FACEBOOK_LINK_ID";
    //市场URL
    public const string CONFIG_OF_MARKET_URL = "CONFIG_OF_MARKET_URL";
    //使用全量资源文件还是增量资源文件
    public const string CONFIG_OF_FULL_RESOURCE = "CONFIG_OF_FULL_RESOURCE";
    /// <summary>
    /// Record key only; a missing record yields an empty string from ConfigFileParser.getValue
    /// rather than null, so readers must treat empty as unset.
    /// </summary>
    public const string CONFIG_OF_BUGLY_ID = "CONFIG_OF_BUGLY_ID";

    /// <summary>
    /// These three keys are used as spelled, including CONFIG_OF_HS_PLATFROM, so an ini line must
    /// repeat that spelling exactly or the lookup returns an empty string.
    /// </summary>
    public const string CONFIG_OF_HS_DOMAIN = "CONFIG_OF_HS_DOMAIN";
    public const string CONFIG_OF_HS_KEY = "CONFIG_OF_HS_KEY";
    public const string CONFIG_OF_HS_PLATFROM = "CONFIG_OF_HS_PLATFROM";
    
    
    #endregion

    // 配置的提示消息内容

    // 不更新资源，直接进入游戏
    public const string VERSION_MSG_ENTER_GAME_STORE_UPDATE_GAME = "VERSION_MSG_ENTER_GAME_STORE_UPDATE_GAME";
    // 正在打开II区...
    public const string VERSION_MSG_GAME_SERVER_UPDATING = "VERSION_MSG_GAME_SERVER_UPDATING";
    // 正在下载版本文件
    public const string VERSIONUP_MSG_DOWN_VERSION_FILE = "VERSIONUP_MSG_DOWN_VERSION_FILE";
    // 下载版本文件完成
    public const string VERSIONUP_MSG_DOWN_VER_FILE_FINISH = "VERSIONUP_MSG_DOWN_VER_FILE_FINISH";
    // 下载版本文件失败
    public const string VERSIONUP_MSG_DOWN_VER_FILE_ERROR = "VERSIONUP_MSG_DOWN_VER_FILE_ERROR";
    // 版本更新完成
    public const string VERSIONUP_MSG_VERSIONUP_FINISH = "VERSIONUP_MSG_VERSIONUP_FINISH";
    // 版本文件下载失败
    public const string VERSION_MSG_VERSION_FILE_NO_SAVE = "VERSION_MSG_VERSION_FILE_NO_SAVE";
    // 版本文件不存在，请重下客户端
    public const string VERSION_MSG_VERSION_FILE_NO_UNZIP = "VERSION_MSG_VERSION_FILE_NO_UNZIP";
    // 游戏更新中...
    public const string VERSION_MSG_GAME_SERVER_SMALL_VERSION_UPDATING = "VERSION_MSG_GAME_SERVER_SMALL_VERSION_UPDATING";
    // 资源加载中
    public const string VERSION_MSG_VERSION_LOADING = "VERSION_MSG_VERSION_LOADING";
    // 获取版本信息
    public const string VERSION_MSG_VERSION_XML_START = "VERSION_MSG_VERSION_XML_START";
    // 资源加载重试
    public const string VERSION_MSG_VERSION_LOADING_RETRY = "VERSION_MSG_VERSION_LOADING_RETRY";
    // 游戏解压资源
    public const string VERSION_MSG_UNZIP_BUNDLE_TIPS = "VERSION_MSG_UNZIP_BUNDLE_TIPS";

    // 提示框（游戏更新）
    // 游戏更新标题
    public const string VERSION_MSG_UPDATE_GAME_DIALOG_TITLE = "VERSION_MSG_UPDATE_GAME_DIALOG_TITLE";
    // 游戏更新消息
    public const string VERSION_MSG_UPDATE_GAME_DIALOG_MESSAGE = "VERSION_MSG_UPDATE_GAME_DIALOG_MESSAGE";
    // 游戏更新确认按钮
    public const string VERSION_MSG_UPDATE_GAME_DIALOG_BUTTON_OK = "VERSION_MSG_UPDATE_GAME_DIALOG_BUTTON_OK";
    // 游戏更新取消按钮
    public const string VERSION_MSG_UPDATE_GAME_DIALOG_BUTTON_CANCEL = "VERSION_MSG_UPDATE_GAME_DIALOG_BUTTON_CANCEL";

    // 提示框（资源更新）
    // 资源更新标题
    public const string VERSION_MSG_UPDATE_VERSION_DIALOG_TITLE = "VERSION_MSG_UPDATE_VERSION_DIALOG_TITLE";
    // 资源更新消息Begin
    public const string VERSION_MSG_UPDATE_VERSION_DIALOG_MESSAGE_BEGIN = "VERSION_MSG_UPDATE_VERSION_DIALOG_MESSAGE_BEGIN";
    // 资源更新消息End
    public const string VERSION_MSG_UPDATE_VERSION_DIALOG_MESSAGE_END = "VERSION_MSG_UPDATE_VERSION_DIALOG_MESSAGE_END";
    // 资源更新确认按钮
    public const string VERSION_MSG_UPDATE_VERSION_DIALOG_BUTTON_OK = "VERSION_MSG_UPDATE_VERSION_DIALOG_BUTTON_OK";
    // 资源更新取消按钮
    public const string VERSION_MSG_UPDATE_VERSION_DIALOG_BUTTON_CANCEL = "VERSION_MSG_UPDATE_VERSION_DIALOG_BUTTON_CANCEL";

    // 提示框（退出游戏）
    // 退出游戏标题
    public const string CONFIG_OF_EXIT_GAME_DIALOG_TITLE = "CONFIG_OF_EXIT_GAME_DIALOG_TITLE";
    // 退出游戏消息
    public const string CONFIG_OF_EXIT_GAME_DIALOG_MESSAGE = "CONFIG_OF_EXIT_GAME_DIALOG_MESSAGE";
    // 退出游戏确认按钮
    public const string CONFIG_OF_EXIT_GAME_DIALOG_BUTTON_OK = "CONFIG_OF_EXIT_GAME_DIALOG_BUTTON_OK";
    // 退出游戏取消按钮
    public const string CONFIG_OF_EXIT_GAME_DIALOG_BUTTON_CANCEL = "CONFIG_OF_EXIT_GAME_DIALOG_BUTTON_CANCEL";
    // 重新启动游戏
    public const string CONFIG_OF_EXIT_GAME_RESTART_GAME_DIALOG_MESSAGE = "CONFIG_OF_EXIT_GAME_RESTART_GAME_DIALOG_MESSAGE";
    // 删除旧版本
    public const string CONFIG_OF_EXIT_GAME_DELETE_OLD_VERSION_DIALOG_MESSAGE = "CONFIG_OF_EXIT_GAME_DELETE_OLD_VERSION_DIALOG_MESSAGE";


    // 网络请求提示文本
    public const string VERSION_MSG_NET_TIPS = "VERSION_MSG_NET_TIPS";
    // 按钮文本-确定
    public const string VERSION_MSG_OK_BUTTON = "VERSION_MSG_OK_BUTTON";
    // 按钮文本-取消
    public const string VERSION_MSG_CANCEL_BUTTON = "VERSION_MSG_CANCEL_BUTTON";
    // 按钮文本-退出
    public const string VERSION_MSG_QUIT_BUTTON = "VERSION_MSG_QUIT_BUTTON";
    // 成功信息文本
    public const string VERSION_MSG_SUCCESS_TIPS = "VERSION_MSG_SUCCESS_TIPS";
    // 失败信息文本
    public const string VERSION_MSG_FAILD_TIPS = "VERSION_MSG_FAILD_TIPS";
    // 解压失败信息
    public const string VERSION_MSG_UNZIP_FAILD_TIPS = "VERSION_MSG_UNZIP_FAILD_TIPS";
    // 退出提示
    public const string VERSION_MSG_EXIT_TIPS = "VERSION_MSG_EXIT_TIPS";

    // 等待下载
    public const string VERSION_MSG_WAITING_DOWNLOAD = "VERSION_MSG_WAITING_DOWNLOAD";
    // 初始化下载
    public const string VERSION_MSG_START_DOWNLOAD = "VERSION_MSG_START_DOWNLOAD";
    // 下载失败
    public const string VERSION_MSG_DOWNLOAD_FAILD = "VERSION_MSG_DOWNLOAD_FAILD";
    // 暂停下载
    public const string VERSION_MSG_DOWNLOAD_PAUSE = "VERSION_MSG_DOWNLOAD_PAUSE";
    // 已存在队列中
    public const string VERSION_MSG_DOWNLOAD_WAITING = "VERSION_MSG_DOWNLOAD_WAITING";
    // 正在下载中
    public const string VERSION_MSG_DOWNLOADING = "VERSION_MSG_DOWNLOADING";
    // 下载成功
    public const string VERSION_MSG_DOWNLOAD_SUCCESS = "VERSION_MSG_DOWNLOAD_SUCCESS";
    // 提示重新重新启动
    public const string VERSION_MSG_RESTART_GAME = "VERSION_MSG_RESTART_GAME";
    // 下载管理器停止
    public const string VERSION_MSG_DOWNLOAD_MANAGER_ERROR = "VERSION_MSG_DOWNLOAD_MANAGER_ERROR";

    // 加载游戏的消息
    public const string CONFIG_OF_LOADING_GAME_MSG = "CONFIG_OF_LOADING_GAME_MSG";
    // 加载游戏数据的消息
    public const string CONFIG_OF_INIT_DATA_MSG = "CONFIG_OF_INIT_DATA_MSG";

    // 上报日志中的日志类型（登录上报）
    public const string LOG_TYPE = "type=";
    // 上报日志中的角色信息
    public const string LOG_NICK_NAME = "nickname=";
    // 上报日志中的前置客户端版本号
    public const string LOG_CLICENT_VERSION = "version=";
    // 上报日志中的前置服务器ID
    public const string LOG_SERVER_ID = "serverid=";
    // 上报日志中的前置渠道号
    public const string LOG_CHANNEL = "channel=";

    // AssertBundle的统一前缀
    public static readonly string ASSET_FILE_HEAD = "file:///";
    /// <summary>
    /// Ends with a slash so that appending a relative path needs no separator: RESOURCE_FOLDER +
    /// "ui/main" gives "YLResources/ui/main".
    /// </summary>
    public static readonly string RESOURCE_FOLDER = "YLResources/";				// 资源统一文件夹
    /// <summary>
    /// Includes the leading dot, so "hero" + ASSET_FILE_EXTENSION gives "hero.u".
    /// </summary>
    public static readonly string ASSET_FILE_EXTENSION = ".u";						// assets后缀

    // 描述游戏里要删除的旧版本的文件、文件夹
    public static readonly string[] CONFIG_OF_UPDATE_OLD_VERSION_DEL_FILEPATH_ARR = { "Plugins", "Resources", "version.txt", "files.xml", "meta.xml", "update.tmp" };
}
