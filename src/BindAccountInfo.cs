/*
 * Client side of an account server: it builds signed GET requests for device, Google, Facebook and
 * Game Center login, bind, unbind and bind checks. It sends them through WWWLoader and turns the
 * JSON replies into callbacks and into the binding fields held on the instance. Every request URL
 * starts from getHost, and every success handler first calls reqSuccess, so the static mLastHost
 * records whether the last request got a reply. Each query carries deviceid, time and a sign made
 * by make_sign from those values. Login replies refresh all three bindings at once, while the set
 * and reset methods change one binding locally without a request.
 */
using System;
using System.Text;
using LitJson;
using UnityEngine;
using System.Linq;

public class BindAccountInfo {
  /// <summary>
  /// Host returned by the last getHost call, shared by all instances. It stays non-empty until a
  /// success handler calls reqSuccess, so after a request that failed or never answered, the next
  /// getHost passes it to HostUtilInternal.fetchUrl.
  /// </summary>
  static string mLastHost = string.Empty;
  /// <summary>
  /// Binding details filled from login replies or the set methods. After processLoginInfo, an empty
  /// id is what marks a binding as absent.
  /// </summary>
  public string fbId = string.Empty;
  public string fbName = string.Empty;
  public string gmail = string.Empty;
  public string gid = string.Empty;
  public string gameCenterId = string.Empty;
  public string gameCenterName = string.Empty;
  // FacebookId - FacebookName
  // GoogleEmail - GoogleID
  public const int Err_Req_Error = 0;
  /// <summary>
  /// Codes handed to onError callbacks. Err_Req_Error (0) is produced here for transport and parse
  /// failures. The negative codes are never produced locally: they arrive in the server's info
  /// field through Convert.ToInt32, and callers compare the received int with them.
  /// </summary>
  public const int Err_DeviceId_Error = -1;
  public const int Err_CreateNewUser_Error = -2;
  public const int Err_Login_Error = -3;
  public const int Err_Sign_Timeout = -4;
  public const int Err_Sign_Error = -5;
  public const int Err_Gmail_NotBind = -6;
  public const int Err_Fb_NotBind = -8;
  public const int Err_Device_NotExist = -9;
  public const int Err_Gmail_Used = -10;
  public const int Err_Fb_Used = -11;
  public const int Err_GameCenter_NotBind = -12;
  public const int Err_GameCenter_Used = -13;

  /// <summary>
  /// Set by processLoginInfo from the reply ids, or by the set and reset methods. isBind combines
  /// them per platform.
  /// </summary>
  public bool isBindFacebook = false;
  public bool isBindGoogle = false;
  public bool isBindGameCenter = false;

  /// <summary>
  /// isOldDevice survives restarts through PlayerPrefs. isOldDeviceOnServer lives only in memory,
  /// so every new instance starts at false and reports to the server again when setOldDevice runs.
  /// </summary>
  public bool isOldDevice = false;
  bool isOldDeviceOnServer = false;
  readonly string OldDeviceKey = "old_device_flag_key";
  /// <summary>
  /// Only the key's presence is tested, so any stored value counts as an old device.
  /// </summary>
  public BindAccountInfo() {
    if (PlayerPrefs.HasKey(OldDeviceKey)) {
      isOldDevice = true;
    }
  }

  /// <summary>
  /// Clears all three bindings but leaves both old-device flags and the static host as they are.
  /// </summary>
  public void reset() {
    isBindFacebook = false;
    isBindGoogle = false;
    isBindGameCenter = false;
    fbId = string.Empty;
    fbName = string.Empty;
    gmail = string.Empty;
    gid = string.Empty;
    gameCenterId = string.Empty;
    gameCenterName = string.Empty;
  }

  /// <summary>
  /// The local flag is written and saved once, so later calls skip the write. The server update is
  /// sent on every call until an updateOldDevice reply sets isOldDeviceOnServer, because that
  /// request has no error handler to record a failure.
  /// </summary>
  public void setOldDevice() {
    if (!isOldDevice) {
      PlayerPrefs.SetString(OldDeviceKey, "1");
      PlayerPrefs.Save();
      isOldDevice = true;
    }
    if (!isOldDeviceOnServer) {
      updateOldDevice();
    }
  }
  public bool isBind {
    get {
      // A platform counts only its own providers. On the IOS channel, Google is ignored;
      // elsewhere, Game Center is ignored. Facebook counts on both.
      if (PlatformManager.Instance.curPlatform.channelType == PlatformChannelType.IOS) {
        return isBindFacebook || isBindGameCenter;
      } else {
        return isBindFacebook || isBindGoogle;
      }
    }
  }

  /// <summary>
  /// Splits a stored "id#name" string at the first '#'. For "12#x#y" the id is "12" and the name
  /// "x#y", so later '#' characters stay in the name. Null, empty or "0" return false with both
  /// outputs empty.
  /// </summary>
  public static bool checkFbAccount(string account, out string out_fbid, out string out_fbname) {
    out_fbid = string.Empty;
    out_fbname = string.Empty;
    if (string.IsNullOrEmpty(account) || account.Equals("0")) {
      return false;
    }
    int index = account.IndexOf("#");
    out_fbid = account.Substring(0, index);
    out_fbname = account.Substring(index + 1, account.Length - index - 1);
    return true;
  }

  /// <summary>
  /// Splits on every '#' and takes the first two pieces as gmail and gid. For "m#77#z", gmail is
  /// "m", gid is "77" and "z" is dropped. Null, empty or "0" return false with empty outputs.
  /// </summary>
  public static bool checkGoogleAccount(string account, out string out_gmail, out string out_gid) {
    out_gmail = string.Empty;
    out_gid = string.Empty;
    if (string.IsNullOrEmpty(account) || account.Equals("0")) {
      return false;
    }
    string[] infos = account.Split('#');
    out_gmail = infos[0];
    out_gid = infos[1];
    return true;
  }
  /// <summary>
  /// Reads the configured server on each call. When an earlier request left mLastHost set, the
  /// configured value and that last host both go to HostUtilInternal.fetchUrl, and its result is
  /// used. The chosen host is stored back, so it stays the input for the next call until reqSuccess
  /// clears it.
  /// </summary>
  public static string getHost() {
    string host;
    host = ConfigFileParser.Instance.getValue("SETTING", "CONFIG_OF_ACCOUNT_SERVER");
    if (!string.IsNullOrEmpty(BindAccountInfo.mLastHost)) {
      host = HostUtilInternal.fetchUrl(host, BindAccountInfo.mLastHost);
    }
    BindAccountInfo.mLastHost = host;
    return host;
  }

  /// <summary>
  /// Called first in every success handler, so the next getHost returns the configured host
  /// unchanged.
  /// </summary>
  public static void reqSuccess() {
    BindAccountInfo.mLastHost = string.Empty;
  }

  /// <summary>
  /// Each URL getter calls getHost and so updates mLastHost. Building one URL per request keeps
  /// that state in step with the requests actually sent.
  /// </summary>
  public static string getDeviceLoginUrl() {
    string host = getHost();
    return host + "/account/devicelogin";
  }
  public static string getGoogleLoginUrl() {
    string host = getHost();
    return host + "/account/googlelogin";
  }
  public static string getFBLoginUrl() {
    string host = getHost();
    return host + "/account/fblogin";
  }
  public static string getGameCenterLoginUrl() {
    string host = getHost();
    return host + "/account/gclogin";
  }
  public static string getGoogleBindUrl() {
    string host = getHost();
    return host + "/account/googlebind";
  }
  public static string getGoogleUnBindUrl() {
    string host = getHost();
    return host + "/account/googleunbind";
  }
  public static string getFBBindUrl() {
    string host = getHost();
    return host + "/account/fbbind";
  }
  public static string getFBUnBindUrl() {
    string host = getHost();
    return host + "/account/fbunbind";
  }
  public static string getGameCenterBindUrl() {
    string host = getHost();
    return host + "/account/gcbind";
  }
  public static string getGameCenterUnBindUrl() {
    string host = getHost();
    return host + "/account/gcunbind";
  }
  public static string getUpdateOldDeviceUrl() {
    string host = getHost();
    return host + "/account/olddevice";
  }
  public static string getNewGameUrl() {
    string host = getHost();
    return host + "/account/new";
  }
  public static string getCheckGoogleUrl() {
    string host = getHost();
    return host + "/account/checkgooglebind";
  }
  public static string getCheckGameCenterUrl() {
    string host = getHost();
    return host + "/account/checkgcbind";
  }
  public static string getCheckFbUrl() {
    string host = getHost();
    return host + "/account/checkfbbind";
  }
  /// <summary>
  /// Signs time then device id. make_sign hashes its arguments in call order, so this order, not
  /// the query order, decides the sign.
  /// </summary>
  public void deviceLogin(Action<string> onSuccess, Action<int> onError) {
    string url = getDeviceLoginUrl();
    string deviceId = UtilsGame.DeviceId();
    string time = TimeUtils.getUnixTimeInt(System.DateTime.Now).ToString();
    string sign = make_sign(time, deviceId);
    StringBuilder builder = new StringBuilder();
    builder.Append(url);
    builder.Append("?deviceid="); builder.Append(deviceId);
    builder.Append("&time="); builder.Append(time);
    builder.Append("&sign="); builder.Append(sign);
    login_core(builder.ToString(), onSuccess, onError);
  }
  /// <summary>
  /// The reply body is ignored and no error handler is passed. Only a reply that reaches the
  /// success handler marks the server as updated, so a failed send leaves setOldDevice free to try
  /// again.
  /// </summary>
  public void updateOldDevice() {
    string url = getUpdateOldDeviceUrl();
    string deviceId = UtilsGame.DeviceId();
    string time = TimeUtils.getUnixTimeInt(System.DateTime.Now).ToString();
    string sign = make_sign(time, deviceId);
    StringBuilder builder = new StringBuilder();
    builder.Append(url);
    builder.Append("?deviceid="); builder.Append(deviceId);
    builder.Append("&time="); builder.Append(time);
    builder.Append("&sign="); builder.Append(sign);
    WWWLoader.Instance.load(builder.ToString(),
      (WWW www) => {
        BindAccountInfo.reqSuccess();
        isOldDeviceOnServer = true; return;
      }, null, 1000);
  }
  /// <summary>
  /// The sign input order is time, gmail, device id, gid, which differs from the order of the query
  /// parameters. Only the make_sign argument order affects the digest.
  /// </summary>
  public void googleLogin(string _gmail, string _gid, Action<string> onSuccess, Action<int> onError) {
    string url = getGoogleLoginUrl();
    string deviceId = UtilsGame.DeviceId();
    string time = TimeUtils.getUnixTimeInt(System.DateTime.Now).ToString();
    string sign = make_sign(time, _gmail, deviceId, _gid);
    StringBuilder builder = new StringBuilder();
    builder.Append(url);
    builder.Append("?deviceid="); builder.Append(deviceId);
    builder.Append("&gmail="); builder.Append(_gmail);
    builder.Append("&gid="); builder.Append(_gid);
    builder.Append("&time="); builder.Append(time);
    builder.Append("&sign="); builder.Append(sign);
    login_core(builder.ToString(), onSuccess, onError);
  }
  /// <summary>
  /// Signs time, fbid, device id. No name is sent at login.
  /// </summary>
  public void fbLogin(string _fbid, Action<string> onSuccess, Action<int> onError) {
    string url = getFBLoginUrl();
    string deviceId = UtilsGame.DeviceId();
    string time = TimeUtils.getUnixTimeInt(System.DateTime.Now).ToString();
    string sign = make_sign(time, _fbid, deviceId);
    StringBuilder builder = new StringBuilder();
    builder.Append(url);
    builder.Append("?deviceid="); builder.Append(deviceId);
    builder.Append("&fbid="); builder.Append(_fbid);
    builder.Append("&time="); builder.Append(time);
    builder.Append("&sign="); builder.Append(sign);
    login_core(builder.ToString(), onSuccess, onError);
  }
  /// <summary>
  /// Game Center uses the generic "id" query parameter and signs time, id, device id.
  /// </summary>
  public void gameCenterLogin(string _id, Action<string> onSuccess, Action<int> onError) {
    string url = getGameCenterLoginUrl();
    string deviceId = UtilsGame.DeviceId();
    string time = TimeUtils.getUnixTimeInt(System.DateTime.Now).ToString();
    string sign = make_sign(time, _id, deviceId);
    StringBuilder builder = new StringBuilder();
    builder.Append(url);
    builder.Append("?deviceid="); builder.Append(deviceId);
    builder.Append("&id="); builder.Append(_id);
    builder.Append("&time="); builder.Append(time);
    builder.Append("&sign="); builder.Append(sign);
    login_core(builder.ToString(), onSuccess, onError);
  }
  /// <summary>
  /// Shared reply handling for all logins. A reply that arrives clears mLastHost even when its body
  /// reports an error, and then processLoginInfo chooses between onSuccess with the uid and onError
  /// with a code. A transport error keeps mLastHost, logs the URL and reports Err_Req_Error. Both
  /// callbacks may be null.
  /// </summary>
  void login_core(string url, Action<string> onSuccess, Action<int> onError) {
    WWWLoader.Instance.load(url, (WWW www) => {
      BindAccountInfo.reqSuccess();
      string uuid;
      int erron;
      if (processLoginInfo(www.text, out uuid, out erron)) {
        if (onSuccess != null) {
          onSuccess(uuid);
        }
      } else {
        if (onError != null) {
          onError(erron);
        }
      }
      return;
    }, (string error) => {
      LoggerHelper.Info("login url:" + url + " error:" + error, true);
      if (onError != null) {
        onError(Err_Req_Error);
      }
      return;
    }, 10);
  }
  /// <summary>
  /// Expects a body with "result" and "info". On "ok", info is itself a JSON string and is parsed a
  /// second time for the uid and binding fields; otherwise info must be an integer code. Any
  /// exception, such as malformed JSON or a non-numeric info, lands in the catch and returns false
  /// with erron still Err_Req_Error.
  /// </summary>
  bool processLoginInfo(string wwwText, out string uuid, out int erron) {
    uuid = string.Empty;
    erron = Err_Req_Error;
    try {
      JsonData jsonInfo = JsonMapper.ToObject(wwwText);
      string result = jsonInfo["result"].ToString();
      string info = jsonInfo["info"].ToString();
      if (result == "ok") {
        JsonData jsd = JsonMapper.ToObject(info);
        string uuid_ = jsonDataToString(jsd["uid"]);
        string gmail_ = jsonDataToString(jsd["gmail"]);
        string gid_ = jsonDataToString(jsd["gid"]);
        string fbid_ = jsonDataToString(jsd["fbid"]);
        string fbname_ = jsonDataToString(jsd["fbname"]);
        string gamecenterid = jsonDataToString(jsd["gamecenterid"]);
        string gamecentername = jsonDataToString(jsd["gamecentername"]);
        // olddevice may be absent, hence the Keys check. It is skipped once this instance knows
        // the server is updated, and only the exact string "1" triggers setOldDevice.
        if (!isOldDeviceOnServer && jsd.Keys.Contains("olddevice")) {
          string olddevice = jsonDataToString(jsd["olddevice"]);
          if (olddevice.Equals("1")) {
            setOldDevice();
          }
        }
        // All three bindings are overwritten from this reply, so an empty id in the reply clears a
        // binding that was set locally.
        this.fbId = fbid_;
        this.fbName = fbname_;
        if (String.IsNullOrEmpty(fbId)) {
          this.isBindFacebook = false;
        } else {
          this.isBindFacebook = true;
        }
        this.gid = gid_;
        this.gmail = gmail_;
        if (String.IsNullOrEmpty(gid)) {
          this.isBindGoogle = false;
        } else {
          this.isBindGoogle = true;
        }
        this.gameCenterId = gamecenterid;
        this.gameCenterName = gamecentername;
        if (String.IsNullOrEmpty(gameCenterId)) {
          this.isBindGameCenter = false;
        } else {
          this.isBindGameCenter = true;
        }
        uuid = uuid_;
        return true;
      } else {
        // Non-ok replies carry a numeric code in info. A non-numeric value throws here and falls
        // to the catch, so the caller gets Err_Req_Error instead.
        erron = System.Convert.ToInt32(info);
        LoggerHelper.Info("login error: " + wwwText, true);
        return false;
      }
    } catch (System.Exception ex) {
      Debug.Log(wwwText);
      LoggerHelper.Except(ex);
      return false;
    }
  }

  /// <summary>
  /// Signed the same way as googleLogin: time, gmail, device id, gid.
  /// </summary>
  public void checkGoogleBind(string _gmail, string _gid, Action<bool> onSuccess, Action onError) {
    string url = getCheckGoogleUrl();
    string deviceId = UtilsGame.DeviceId();
    string time = TimeUtils.getUnixTimeInt(System.DateTime.Now).ToString();
    string sign = make_sign(time, _gmail, deviceId, _gid);
    StringBuilder builder = new StringBuilder();
    builder.Append(url);
    builder.Append("?deviceid="); builder.Append(deviceId);
    builder.Append("&gmail="); builder.Append(_gmail);
    builder.Append("&gid="); builder.Append(_gid);
    builder.Append("&time="); builder.Append(time);
    builder.Append("&sign="); builder.Append(sign);
    checkBind_core(builder.ToString(), onSuccess, onError);
  }
  public void checkFbBind(string _fbid, Action<bool> onSuccess, Action onError) {
    string url = getCheckFbUrl();
    string deviceId = UtilsGame.DeviceId();
    string time = TimeUtils.getUnixTimeInt(System.DateTime.Now).ToString();
    string sign = make_sign(time, _fbid, deviceId);
    StringBuilder builder = new StringBuilder();
    builder.Append(url);
    builder.Append("?deviceid="); builder.Append(deviceId);
    builder.Append("&fbid="); builder.Append(_fbid);
    builder.Append("&time="); builder.Append(time);
    builder.Append("&sign="); builder.Append(sign);
    checkBind_core(builder.ToString(), onSuccess, onError);
  }

  public void checkGameCenterBind(string _id, Action<bool> onSuccess, Action onError) {
    string url = getCheckGameCenterUrl();
    string deviceId = UtilsGame.DeviceId();
    string time = TimeUtils.getUnixTimeInt(System.DateTime.Now).ToString();
    string sign = make_sign(time, _id, deviceId);
    StringBuilder builder = new StringBuilder();
    builder.Append(url);
    builder.Append("?deviceid="); builder.Append(deviceId);
    builder.Append("&id="); builder.Append(_id);
    builder.Append("&time="); builder.Append(time);
    builder.Append("&sign="); builder.Append(sign);
    checkBind_core(builder.ToString(), onSuccess, onError);
  }
  /// <summary>
  /// On an ok reply, info "0" is reported as bound (true) and any other value as not bound. onError
  /// takes no argument, so server errors, parse failures and transport errors all look the same to
  /// the caller. Unlike login_core, a reply body that fails to parse still calls onError.
  /// </summary>
  void checkBind_core(string url, Action<bool> onSuccess, Action onError) {
    WWWLoader.Instance.load(url, (WWW www) => {
      BindAccountInfo.reqSuccess();
      try {
        JsonData jsonInfo = JsonMapper.ToObject(www.text);
        string result = jsonInfo["result"].ToString();
        string info = jsonInfo["info"].ToString();
        if (result == "ok") {
          bool isBind = false;
          if (info.Equals("0")) {
            isBind = true;
          }
          if (onSuccess != null) {
            onSuccess(isBind);
          }
        } else {
          if (onError != null) {
            onError();
          }
        }
      } catch (System.Exception ex) {
        Debug.Log(www.text);
        LoggerHelper.Except(ex);
        if (onError != null) {
          onError();
        }
      }
      return;
    }, (string error) => {
      LoggerHelper.Info("checkBind url:" + url + " error:" + error, true);
      if (onError != null) {
        onError();
      }
      return;
    }, 10);
  }

  public void googleBind(string _gmail, string _gid, Action onSuccess, Action<int> onError) {
    string url = getGoogleBindUrl();
    string deviceId = UtilsGame.DeviceId();
    string time = TimeUtils.getUnixTimeInt(System.DateTime.Now).ToString();
    string sign = make_sign(time, _gmail, deviceId, _gid);
    StringBuilder builder = new StringBuilder();
    builder.Append(url);
    builder.Append("?deviceid="); builder.Append(deviceId);
    builder.Append("&gmail="); builder.Append(_gmail);
    builder.Append("&gid="); builder.Append(_gid);
    builder.Append("&time="); builder.Append(time);
    builder.Append("&sign="); builder.Append(sign);
    bind_core(builder.ToString(), onSuccess, onError);
  }
  /// <summary>
  /// The name is URL-encoded before it goes into the query. Only time, fbid and device id are
  /// signed, so the name is not part of the sign input.
  /// </summary>
  public void fbBind(string _fbid, string _fbname_ori, Action onSuccess, Action<int> onError) {
    string url = getFBBindUrl();
    string _fbname = UtilsGame.UrlEncode(_fbname_ori);
    string deviceId = UtilsGame.DeviceId();
    string time = TimeUtils.getUnixTimeInt(System.DateTime.Now).ToString();
    string sign = make_sign(time, _fbid, deviceId);
    StringBuilder builder = new StringBuilder();
    builder.Append(url);
    builder.Append("?deviceid="); builder.Append(deviceId);
    builder.Append("&fbid="); builder.Append(_fbid);
    builder.Append("&fbname="); builder.Append(_fbname);
    builder.Append("&time="); builder.Append(time);
    builder.Append("&sign="); builder.Append(sign);
    bind_core(builder.ToString(), onSuccess, onError);
  }
  /// <summary>
  /// As in fbBind, the name is URL-encoded and sent but left out of the sign, which covers time, id
  /// and device id.
  /// </summary>
  public void gameCenterBind(string _id, string _name_ori, Action onSuccess, Action<int> onError) {
    string url = getGameCenterBindUrl();
    string _name = UtilsGame.UrlEncode(_name_ori);
    string deviceId = UtilsGame.DeviceId();
    string time = TimeUtils.getUnixTimeInt(System.DateTime.Now).ToString();
    string sign = make_sign(time, _id, deviceId);
    StringBuilder builder = new StringBuilder();
    builder.Append(url);
    builder.Append("?deviceid="); builder.Append(deviceId);
    builder.Append("&id="); builder.Append(_id);
    builder.Append("&name="); builder.Append(_name);
    builder.Append("&time="); builder.Append(time);
    builder.Append("&sign="); builder.Append(sign);
    bind_core(builder.ToString(), onSuccess, onError);
  }
  /// <summary>
  /// Same reply format as login, but success passes no data and this method changes no binding
  /// field. setFb, setGoogle and setGameCenter are the local setters for that.
  /// </summary>
  void bind_core(string url, Action onSuccess, Action<int> onError) {
    WWWLoader.Instance.load(url, (WWW www) => {
      BindAccountInfo.reqSuccess();
      try {
        JsonData jsonInfo = JsonMapper.ToObject(www.text);
        string result = jsonInfo["result"].ToString();
        string info = jsonInfo["info"].ToString();
        if (result == "ok") {
          if (onSuccess != null) {
            onSuccess();
          }
        } else {
          // A server code is forwarded as is. Parse failures and transport errors both become
          // Err_Req_Error, so 0 cannot tell them apart.
          int erro = System.Convert.ToInt32(info);
          Debug.Log("Bind error: " + www.text);
          if (onError != null) {
            onError(erro);
          }
        }
      } catch (System.Exception ex) {
        LoggerHelper.Except(ex);
        if (onError != null) {
          onError(Err_Req_Error);
        }
      }
      return;
    }, (string error) => {
      LoggerHelper.Info("bind url " + url + " error:" + error, true);
      if (onError != null) {
        onError(Err_Req_Error);
      }
      return;
    }, 10);
  }

  /// <summary>
  /// The three unbind calls differ only in endpoint. The query carries device id, time and sign,
  /// with no account id.
  /// </summary>
  public void googleUnBind(Action onSuccess, Action<int> onError) {
    string url = getGoogleUnBindUrl();
    unBind_core(url, onSuccess, onError);
  }
  public void fbUnBind(Action onSuccess, Action<int> onError) {
    string url = getFBUnBindUrl();
    unBind_core(url, onSuccess, onError);
  }
  public void gameCenterUnBind(Action onSuccess, Action<int> onError) {
    string url = getGameCenterUnBindUrl();
    unBind_core(url, onSuccess, onError);
  }
  /// <summary>
  /// Unlike the other cores, this one appends the query itself to the URL passed in. A transport
  /// error reports Err_Req_Error without logging the URL.
  /// </summary>
  void unBind_core(string url, Action onSuccess, Action<int> onError) {
    string deviceId = UtilsGame.DeviceId();
    string time = TimeUtils.getUnixTimeInt(System.DateTime.Now).ToString();
    string sign = make_sign(time, deviceId);
    StringBuilder builder = new StringBuilder();
    builder.Append(url);
    builder.Append("?deviceid="); builder.Append(deviceId);
    builder.Append("&time="); builder.Append(time);
    builder.Append("&sign="); builder.Append(sign);
    WWWLoader.Instance.load(builder.ToString(), (WWW www) => {
      BindAccountInfo.reqSuccess();
      try {
        JsonData jsonInfo = JsonMapper.ToObject(www.text);
        string result = jsonInfo["result"].ToString();
        string info = jsonInfo["info"].ToString();
        if (result == "ok") {
          if (onSuccess != null) {
            onSuccess();
          }
        } else {
          int erro = System.Convert.ToInt32(info);
          Debug.Log("fbBind error: " + www.text);
          if (onError != null) {
            onError(erro);
          }
        }
      } catch (System.Exception ex) {
        LoggerHelper.Except(ex);
        if (onError != null) {
          onError(Err_Req_Error);
        }
      }
      return;
    }, (string error) => {
      if (onError != null) {
        onError(Err_Req_Error);
      }
      return;
    }, 10);
  }

  /// <summary>
  /// On ok, the info string goes to onSuccess unparsed, and no field changes. Otherwise info is
  /// read as an integer code, with Err_Req_Error for parse and transport failures.
  /// </summary>
  public void newGame(Action<string> onSuccess, Action<int> onError) {
    string url = getNewGameUrl();
    string deviceId = UtilsGame.DeviceId();
    string time = TimeUtils.getUnixTimeInt(System.DateTime.Now).ToString();
    string sign = make_sign(time, deviceId);
    StringBuilder builder = new StringBuilder();
    builder.Append(url);
    builder.Append("?deviceid="); builder.Append(deviceId);
    builder.Append("&time="); builder.Append(time);
    builder.Append("&sign="); builder.Append(sign);
    WWWLoader.Instance.load(builder.ToString(), (WWW www) => {
      BindAccountInfo.reqSuccess();
      try {
        JsonData jsonInfo = JsonMapper.ToObject(www.text);
        string result = jsonInfo["result"].ToString();
        string info = jsonInfo["info"].ToString();
        if (result == "ok") {
          if (onSuccess != null) {
            onSuccess(info);
          }
        } else {
          int erro = System.Convert.ToInt32(info);
          Debug.Log("fbBind error: " + www.text);
          if (onError != null) {
            onError(erro);
          }
        }
      } catch (System.Exception ex) {
        LoggerHelper.Except(ex);
        if (onError != null) {
          onError(Err_Req_Error);
        }
      }
      return;
    }, (string error) => {
      if (onError != null) {
        onError(Err_Req_Error);
      }
      return;
    }, 10);
  }
  /// <summary>
  /// Joins the arguments with '@', appends the fixed key, and returns the lowercased result of
  /// UtilsGame.MD5Encrypt. For ("100","d1") the hashed text is "100@d1" followed by the key.
  /// Argument order and count both change the result, and an empty argument still adds its '@'
  /// separator.
  /// </summary>
  public string make_sign(params string[] prams) {
    string key = "SIGN_KEY_PLACEHOLDER";
    string src = string.Join("@", prams) + key;
    return UtilsGame.MD5Encrypt(src).ToLower();
  }

  /// <summary>
  /// The set and reset methods change one binding in memory only and send no request.
  /// </summary>
  public void resetFb() {
    fbId = string.Empty;
    fbName = string.Empty;
    isBindFacebook = false;
  }
  /// <summary>
  /// Marks Facebook as bound even for an empty id, whereas processLoginInfo derives the flag from
  /// whether the id is empty.
  /// </summary>
  public void setFb(string fbid, string fbname) {
    fbId = fbid;
    fbName = fbname;
    isBindFacebook = true;
  }
  public void resetGoogle() {
    gid = string.Empty;
    gmail = string.Empty;
    isBindGoogle = false;
  }
  /// <summary>
  /// As with setFb, isBindGoogle becomes true whatever gid holds.
  /// </summary>
  public void setGoogle(string gid, string gmail) {
    this.gid = gid;
    this.gmail = gmail;
    this.isBindGoogle = true;
  }
  
  public void resetGameCenter() {
    gameCenterId = string.Empty;
    gameCenterName = string.Empty;
    isBindGameCenter = false;
  }
  /// <summary>
  /// As with setFb, isBindGameCenter becomes true whatever id holds.
  /// </summary>
  public void setGameCenter(string id, string name) {
    gameCenterId = id;
    gameCenterName = name;
    isBindGameCenter = true;
  }

  #region helper
  /// <summary>
  /// A null reference becomes an empty string, which processLoginInfo then treats as unbound; any
  /// other value uses JsonData's own ToString.
  /// </summary>
  public string jsonDataToString(JsonData JsInfoData) {
    if (JsInfoData == null) {
      return string.Empty;
    }
    return JsInfoData.ToString();
  }
  #endregion
}
