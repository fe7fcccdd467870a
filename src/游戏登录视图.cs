/*
 * Runs the login flow for the game entry screen. OnStart binds every command, sets the default
 * page flags and starts loading the asset version text. Users log in by SMS code or by username
 * and password over HTTP. On success, OnUserLoginSuccess saves the id and token, refreshes state
 * and fetches user info. The user info call stores the server address, the verification flag and
 * the profile, then calls 点击开始游戏按钮 so the connection starts without a second tap. A
 * self-restarting countdown limits how often a code can be requested, and logout wipes all
 * PlayerPrefs.
 */
using Doozy.Runtime.Signals;
using MongoDB.Bson;
using Newtonsoft.Json.Linq;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// 游戏登录视图模型
/// </summary>
public partial class  游戏登录视图 : BaseViewModel<游戏登录视图>
{
    /// <summary>
    /// Read from PlayerPrefs on each access. Both login callbacks set it to 1, and GetUserInfo
    /// overwrites it with the server's value.
    /// </summary>
    public static bool IsChinaVerify => PlayerPrefs.GetInt("china_ok", 0) == 1;

    public static string Unionid = null;

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    void OnSignal(Signal signal)
    {
        Debug.LogFormat("OnSignal here");
    }

    protected override void OnStart()
    {
        开始游戏按钮 = new DelegateCommand(点击开始游戏按钮);
        退出登录按钮 = new DelegateCommand(点击退出登录按钮);

        冒泡消息测试按钮 = new DelegateCommand(点击冒泡消息测试按钮);
        提示框测试按钮 = new DelegateCommand(点击提示框测试按钮);
        确认框测试按钮 = new DelegateCommand(点击确认框测试按钮);
        检查更新按钮 = new DelegateCommand(点击检查更新按钮);
        切换服务器 = new DelegateCommand(点击切换服务器按钮);
        账号登录按钮 = new DelegateCommand(点击账号登录按钮);
        立即登录按钮 = new DelegateCommand(点击立即登录按钮);
        返回首页按钮 = new DelegateCommand(点击返回首页按钮);
        发送验证码按钮 = new DelegateCommand(点击发送验证码按钮);
        确认验证码按钮 = new DelegateCommand(点击确认验证码按钮);
        切换至手机号登录 = new DelegateCommand(点击切换至手机号登录);
        切换至账号登录 = new DelegateCommand(点击切换至账号登录);

        // These are the initial page state: phone login mode selected, with both login pages
        // hidden.
        通过手机号登录 = true;
        显示账号登录页面 = false;
        显示单纯手机登录页面 = false;
        验证码按钮文字 = "获取验证码";
        Version = "版本号:" + JavaManager.VersionCode.ToString();
        StartCoroutine(SyncVersion());
    }

    private void 点击切换至账号登录()
    {
        通过手机号登录 = false;
    }

    private void 点击切换至手机号登录()
    {
        通过手机号登录 = true;
    }

    /// <summary>
    /// Seconds left before another code may be requested. Zero means a request is allowed, and it
    /// is a byte, so 60 fits.
    /// </summary>
    private byte _remainSecond;
    /// <summary>
    /// Each run decrements the counter and then either resets the text or shows it, waits one
    /// second and starts a fresh run. Starting from 60, the first run shows "59秒后重发" at once, and
    /// the sixtieth run reaches 0 and restores the text about 59 seconds later.
    /// </summary>
    private IEnumerator CountDown()
    {
        _remainSecond--;
        if (_remainSecond <= 0)
        {
            验证码按钮文字 = "获取验证码";
            yield break;
        }
        验证码按钮文字 = $"{_remainSecond}秒后重发";
        yield return new WaitForSeconds(1);
        StartCoroutine(CountDown());
    }

    /// <summary>
    /// Posts the phone number and code with register set to "1", so the verify call can also create
    /// an account. Success is handled the same way as password login.
    /// </summary>
    private void 点击确认验证码按钮()
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("mobile", 手机号码);
        values.Add("code", 验证码);
        values.Add("register", "1");
        values.Add("type", "login");
        values.Add("register_reason", "APP注册_" + Application.platform.ToString());

        StartCoroutine(NetworkFactory.SendHttpPost("sms/verify", "注册失败", values, (str) =>
         {
             同意隐私政策 = true;
             // Marks verification as passed at once, so EnterGameAsync is not blocked before
             // GetUserInfo stores the server's value.
             PlayerPrefs.SetInt("china_ok", 1);
             Debug.LogFormat("登录成功");
             显示账号登录页面 = false;
             显示单纯手机登录页面 = false;
             OnUserLoginSuccess(str);
         }));
    }

    private void 点击发送验证码按钮()
    {
        // Rejects taps while the countdown runs and shows the seconds left.
        if (_remainSecond > 0)
        {
            小提示视图.ShowMessage($"请耐心等待{_remainSecond}秒");
            return;
        }

        Debug.LogFormat("获取验证码");
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("mobile", 手机号码);
        values.Add("type", "login");
        // The countdown starts before the request and is not reset if the request fails.
        _remainSecond = 60;
        StartCoroutine(CountDown());
        StartCoroutine(NetworkFactory.SendHttpPost("sms/send?from=taptap", "获取验证码失败", values, (str) =>
         {
             小提示视图.ShowMessage("验证码发送成功，请查收。");
         }));
    }

    private void 点击返回首页按钮()
    {
        显示账号登录页面 = false;
        显示单纯手机登录页面 = false;
    }

    private void 点击立即登录按钮()
    {
        Debug.LogFormat("开始登录了 {0}", PlayerPrefs.GetInt("UserId"));
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("username", 账号);
        values.Add("password", 密码);
        StartCoroutine(NetworkFactory.SendHttpPost("loginV2", "登录失败,请检查用户名和密码", values, (str) =>
         {
             同意隐私政策 = true;
             PlayerPrefs.SetInt("china_ok", 1);
             Debug.LogFormat("登录成功");
             显示账号登录页面 = false;
             显示单纯手机登录页面 = false;
             OnUserLoginSuccess(str);
         }));
    }

    private void 点击账号登录按钮()
    {
        // A user who is already logged in is told to press start instead of being shown the login
        // page.
        if (GameManager.UserId > 0)
        {
            小提示视图.ShowMessage("请点击开始游戏");
            return;
        }
        显示账号登录页面 = true;
    }

    private IEnumerator SyncVersion()
    {
        var asyncHandler = Addressables.LoadAssetAsync<TextAsset>("version");
        yield return asyncHandler;
        // An invalid handle ends the method early with a toast, and Release is not reached.
        if (!asyncHandler.IsValid())
        {
            JavaManager.Instance.ShowToast("获取版本号失败", 1);
            yield break;
        }
        if (asyncHandler.Status == AsyncOperationStatus.Succeeded)
        {
            var text = asyncHandler.Result.text;
            try
            {
                // Non-numeric text leaves AssetNumber unchanged because the exception is
                // swallowed, but the raw text is still appended to Version below.
                GameManager.AssetNumber = Convert.ToInt32(text);
            }
            catch (System.Exception e)
            {
            }
            Version = "版本号:" + JavaManager.VersionCode.ToString() + $"（{text}）";
        }
        else
        {
            JavaManager.Instance.ShowToast("获取版本号失败", 1);
        }
        // Releases the loaded asset once its text has been copied, so the handle is not kept.
        Addressables.Release(asyncHandler);
    }

    public void OnUserLoginSuccess(string jsonData)
    {
        Debug.Log("user login success");
        JObject json = JObject.Parse(jsonData);
        // The id is read from data.id and the token from data.attributes.access_token. Both are
        // saved before the refresh below reads them back.
        int userId = Convert.ToInt32(Convert.ToString(json["data"]?["id"]));
        string accessToken = Convert.ToString(json["data"]?["attributes"]?["access_token"]);
        PlayerPrefs.SetInt("UserId", userId);
        PlayerPrefs.SetString("Token", accessToken);

        Debug.Log($"userId={userId}");
        // 刷新登录信息 reads the UserId just written to PlayerPrefs, so IsLogin and Nickname update at
        // once.
        刷新登录信息();
        StartCoroutine(GetUserInfo(accessToken));

        // Reports the login channel. The success callback is empty, so the result is ignored.
        StartCoroutine(NetworkFactory.SendHttpGet(JavaManager.ApiHost + "/api/user/update/channel?user_id=" + GameManager.UserId.ToString() + "&source=" + JavaManager.ChannelType, "快速创建角色失败,请稍后再试", (str) =>
         {
         }));
    }

    private IEnumerator GetUserInfo(string access_token)
    {
        string url = JavaManager.ApiHost + "/api/" + GameManager.Instance.ProdServerApi;
        Debug.Log("------GetUserInfo------" + url);
        using UnityWebRequest webRequestUser = UnityWebRequest.Get(url);
        // The token from login is sent as a Bearer header. The yield waits for the response before
        // PostRequest handles it.
        webRequestUser.SetRequestHeader("Authorization", "Bearer " + access_token);
        webRequestUser.SetRequestHeader("Accept", "application/json");
        yield return webRequestUser.SendWebRequest();
        NetworkFactory.PostRequest(webRequestUser, "读取用户信息失败", (str) =>
        {
            Debug.Log("user info=" + str);
            JObject json = JObject.Parse(str);
            // Only the server address fields are inside the try. The reads from china_ok onward
            // run outside it.
            try
            {
                string server_url = Convert.ToString(json["data"]?["attributes"]?["server_url"]);
                string server_id = Convert.ToString(json["data"]?["attributes"]?["server_id"]);
                Debug.Log("final server_id = " + server_url + ":" + server_id);
                PlayerPrefs.SetString("server_url", server_url);
                PlayerPrefs.SetString("server_id", server_id);
            }
            catch (System.Exception e)
            {
                小提示视图.ShowMessage("解析错误，请联系管理员");
            }

            PlayerPrefs.SetInt("china_ok", Convert.ToInt32(Convert.ToString(json["data"]?["attributes"]?["china_ok"])));
            PlayerPrefs.SetString("Nickname", Convert.ToString(json["data"]?["attributes"]?["username"]));
            PlayerPrefs.SetString("Headimgurl", Convert.ToString(json["data"]?["attributes"]?["avatarUrl"]));
            // The game_manager and game_tester values are converted to booleans and stored as 1 or
            // 0.
            PlayerPrefs.SetInt("GameManager", Convert.ToBoolean(Convert.ToString(json["data"]?["attributes"]?["game_manager"])) ? 1 : 0);
            PlayerPrefs.SetInt("GameTester", Convert.ToBoolean(Convert.ToString(json["data"]?["attributes"]?["game_tester"])) ? 1 : 0);
            // Chains straight into the start flow. The login callbacks set consent beforehand, so
            // the consent check normally passes.
            点击开始游戏按钮();
        }, null);
    }


    public void Logout()
    {
        Debug.Log("invoke logout");
    }

    private void 点击检查更新按钮()
    {
    }

    private void 点击退出登录按钮()
    {
        // Deletes every saved key, including the token, server settings and consent. The in-memory
        // consent field keeps its value until OnShowStart reads it again.
        PlayerPrefs.DeleteAll();
        刷新登录信息();
    }

    private void 点击确认框测试按钮()
    {
        // Opens a test confirm dialog whose confirm action shows a bubble message.
        BaseViewModel<确认框视图>.Instance.OpenConfirm("标题", "内容", () =>
        {
            冒泡消息视图.ShowMessage("你点击了确定按钮");
        });

    }

    private void 点击提示框测试按钮()
    {
        提示框视图.Instance.Show("title", "content");
    }

    private void 点击冒泡消息测试按钮()
    {
        冒泡消息视图.ShowMessage("经验值+100000");
    }

    private void 点击提示框按钮()
    {

    }
}
