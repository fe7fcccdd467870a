/*
 * Manages login state and the step from a start-game tap to a server connection. 刷新登录信息 reloads
 * the user id and nickname from PlayerPrefs. 点击开始游戏按钮 checks privacy consent and then runs
 * EnterGameAsync, which passes through a login check, an anti-addiction check and a server address
 * check before connecting. GetServerUrl picks either the test URL or a saved host plus server id,
 * steered by the static testMode flag that 点击切换服务器按钮 toggles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class 游戏登录视图
{
    public void 刷新登录信息()
    {
        IsLogin = false;
        // GetInt returns 0 for a missing key, so a fresh install takes the not-logged-in branch
        // below.
        UserId = PlayerPrefs.GetInt("UserId");
        Nickname = PlayerPrefs.GetString("Nickname");
        if (UserId <= 0)
        {
            IsLogin = false;
            Nickname = "未登录";
            return;
        }
        IsLogin = true;
    }

    public void 点击开始游戏按钮()
    {
        网络状态 = "";
        if (!同意隐私政策)
        {
            小提示视图.ShowMessage("需要阅读并接受隐私政策");
            return;
        }
        StartCoroutine(EnterGameAsync());
    }

    private IEnumerator EnterGameAsync()
    {
        // The coroutine never waits. Each yield break just ends it early at the first gate that
        // fails.
        if (GameManager.UserId == 0)
        {
            Debug.LogFormat("还未登录:" + JavaManager.ChannelType.ToLower());
            // Channels whose name contains "taptap" hand off to the third-party login. Every other
            // channel opens the account login page.
            if (JavaManager.ChannelType.ToLower().Contains("taptap"))
            {
                Debug.LogFormat("还未登录111");
                JavaManager.Instance.ThirdLogin("TapTap");
            }
            else
            {
                Debug.LogFormat("还未登录222");
                显示账号登录页面 = true;
            }
            yield break;
        }
        Debug.LogFormat("用户已经登录:" + GameManager.UserId.ToString());
        if (!IsChinaVerify)
        {
            // When verification is missing, the FCM call is made with the user id and no
            // connection is attempted.
            JavaManager.Instance.FCM("", GameManager.UserId.ToString());
            yield break;
        }
        Debug.LogFormat("防沉迷验证通过");
        Debug.LogFormat("点击了开始游戏按钮");
        if (string.IsNullOrEmpty(GetServerUrl()))
        {
            小提示视图.ShowMessage("请退出登录后重试");
            yield break;
        }
        网络状态 = "正在连接服务器";
        NetworkFactory.Instance.Connect(GetServerUrl());
    }

    private void 点击切换服务器按钮()
    {
        List<int> testerIds = new List<int>();
        testerIds.Add(31);
        testerIds.Add(153255);
        // Only these two user ids may switch servers. For everyone else the tap does nothing.
        if (!testerIds.Contains(GameManager.UserId))
        {
            return;
        }
        testMode = !testMode;
        // The toast shows the chosen URL with the domain suffix stripped.
        JavaManager.Instance.ShowToast(GetServerUrl().Replace(".dalravan.example", ""), 1);
    }

    private string GetServerUrl()
    {
        if (GameManager.Instance.开发模式)
        {
            return GameManager.Instance.TestServerUrl;
        }
        string serverUrl = "";
        if (testMode)
        {
            serverUrl = GameManager.Instance.TestServerUrl;
        }
        else
        {
            string host = "app1.dalravan.example";
            string savedHost = PlayerPrefs.GetString("server_url");
            if (!string.IsNullOrEmpty(savedHost))
            {
                host = savedHost;
            }
            // The host is never empty here. For example, with no saved host and server_id "7", the
            // result is "app1.dalravan.example:7". The empty check in EnterGameAsync can therefore
            // only be hit through the test URL.
            serverUrl = host + ":" + PlayerPrefs.GetString("server_id");
        }
        return serverUrl;
    }

    public override void OnShowStart()
    {
        刷新登录信息();
        网络状态 = "";
        // started must become true before consent is assigned below; otherwise the setter's guard
        // would drop the value.
        started = true;
        GameManager.GameStarted = false;
        同意隐私政策 = PlayerPrefs.GetInt("同意隐私政策", 0) == 1;
        string channelType = JavaManager.ChannelType.ToLower();
        Debug.Log("A2**************channelType***************===" + channelType);
    }
}
