/*
 * Exercises the login screen and nearby UI through the static Harness helpers. Each test calls
 * Start, drives the UI with text commands passed to Do, reads state through dotted paths given to
 * Get, and checks logged output with Printed. Several tests write PlayerPrefs between steps, then
 * re-show the view or restart with keepPrefs, so the order of writing and re-entering matters.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using UnityEngine;
using Xunit;
using static Harness;

public class StartTests
{
    [Fact]
    public void StartShowsTheLoginScreen()
    {
        Start();
        Assert.Equal(true, Get("游戏登录视图.isVisible"));
        Assert.Equal("版本号:1（1001）", Get("游戏登录视图.Version"));
        Assert.Equal("未登录", Get("游戏登录视图.Nickname"));
        Assert.Equal(false, Get("游戏登录视图.同意隐私政策"));
        Assert.Equal(1001, GameManager.AssetNumber);

        PlayerPrefs.SetInt("同意隐私政策", 1);
        PlayerPrefs.SetInt("UserId", 7);
        PlayerPrefs.SetString("Nickname", "玩家");
        // Restarting with keepPrefs is expected to pick up the three keys just written, which
        // flips the consent flag, the nickname and the logged-in state.
        Start(keepPrefs: true);
        Assert.Equal(true, Get("游戏登录视图.同意隐私政策"));
        Assert.Equal(("玩家", true), (Get("游戏登录视图.Nickname"), Get("游戏登录视图.IsLogin")));
    }

    [Fact]
    public void PageToggles()
    {
        Start();
        Do("click 游戏登录视图.账号登录按钮");
        Assert.Equal(true, Get("游戏登录视图.显示账号登录页面"));
        Do("click 游戏登录视图.返回首页按钮", "click 游戏登录视图.切换至账号登录");
        Assert.Equal((false, false), (Get("游戏登录视图.显示账号登录页面"), Get("游戏登录视图.通过手机号登录")));
        Do("click 游戏登录视图.切换至手机号登录");
        Assert.Equal(true, Get("游戏登录视图.通过手机号登录"));

        // Once a UserId is stored, the same button is expected not to open the account page and to
        // show a tip instead.
        PlayerPrefs.SetInt("UserId", 7);
        Do("click 游戏登录视图.账号登录按钮");
        Assert.Equal((false, "请点击开始游戏"), (Get("游戏登录视图.显示账号登录页面"), Get("小提示视图.Message")));
    }

    [Fact]
    public void LogoutDeletesEveryKey()
    {
        Start();
        PlayerPrefs.SetInt("UserId", 7);
        PlayerPrefs.SetString("Token", "t");
        PlayerPrefs.SetString("server_url", "127.0.0.1");
        // Hiding and re-showing the view is the step that makes the stored UserId count as logged
        // in before logout is clicked.
        Do("hide 游戏登录视图", "show 游戏登录视图");
        Assert.Equal(true, Get("游戏登录视图.IsLogin"));
        Do("click 游戏登录视图.退出登录按钮");
        Assert.Equal(("未登录", false, false), (Get("游戏登录视图.Nickname"), Get("游戏登录视图.IsLogin"), GameManager.IsLogin));
        // Logout must also clear keys unrelated to the account, such as server_url; Unity's
        // GetString returns an empty string for a missing key.
        Assert.Equal("", PlayerPrefs.GetString("server_url"));
    }

    [Fact]
    public void OnlyTestersSwitchServer()
    {
        Start(game: "127.0.0.1:5999");
        PlayerPrefs.SetInt("UserId", 30);
        // UserId 30 gets no toast, while 153255 does. The first click shows the address passed to
        // Start and the next click shows app1.
        Do("click 游戏登录视图.切换服务器");
        Assert.False(Printed("showToast"));
        PlayerPrefs.SetInt("UserId", 153255);
        Do("click 游戏登录视图.切换服务器");
        Assert.True(Printed("showToast(127.0.0.1:5999, 1)"));
        Do("click 游戏登录视图.切换服务器");
        Assert.True(Printed("showToast(app1:, 1)"));
    }

    [Fact]
    public void TestButtonsOpenBubbleAlertAndConfirm()
    {
        Start();
        Do("click 游戏登录视图.冒泡消息测试按钮");
        Assert.Equal("经验值+100000", ((冒泡消息视图.MessageViewModel)Get("冒泡消息视图.ItemViewModel.0")).Content);
        Do("click 游戏登录视图.提示框测试按钮");
        Assert.Equal(("title", "content", true), (Get("提示框视图.Title"), Get("提示框视图.Message"), Get("提示框视图.isVisible")));
        // Accepting the alert closes it before the confirm box opens, so only the confirm view is
        // visible afterwards.
        Do("click 提示框视图.AcceptCommand", "click 游戏登录视图.确认框测试按钮");
        Assert.Equal((false, "标题", true), (Get("提示框视图.isVisible"), Get("确认框视图.Title"), Get("确认框视图.isVisible")));
        Do("click 确认框视图.AcceptCommand");
        Assert.Equal(false, Get("确认框视图.isVisible"));
        // Accepting the confirm box adds a second bubble, so it is read at index 1.
        Assert.Equal("你点击了确定按钮", ((冒泡消息视图.MessageViewModel)Get("冒泡消息视图.ItemViewModel.1")).Content);
    }

    [Fact]
    public void MessagePopReachesBubbleAndBattleCache()
    {
        Start();
        // The event is built directly, with parameter key 1 carrying the text. It must reach both
        // the bubble list and the battle cache, where a red system prefix is added.
        NetworkFactory.Instance.OnEvent(new EventData { Code = (byte)EventCode.OpenMessagePop, Parameters = { [1] = "停服维护" } });
        Assert.Equal("停服维护", ((冒泡消息视图.MessageViewModel)Get("冒泡消息视图.ItemViewModel.0")).Content);
        Assert.Equal(true, Get("冒泡消息视图.isVisible"));
        Assert.Equal("<color=red>【系统消息】</color>停服维护", 战斗视图.MessageCache[0]);
    }

    [Fact]
    public void SendSignalButtonKeepsItsLevelGate()
    {
        Start();
        GameManager.GameStarted = true;
        // Level 9 is below the minimum of 10, so the click is blocked. At level 10 the signal is
        // sent and GameStarted is cleared.
        Do("set 发送信号.最低等级 10", "set 顶部角色信息视图.等级 9", "click 发送信号");
        Assert.Equal("10级后开启", Get("小提示视图.Message"));
        Assert.False(Printed("[signal] 功能/退出游戏"));
        Do("set 顶部角色信息视图.等级 10", "click 发送信号");
        Assert.True(Printed("[signal] 功能/退出游戏"));
        Assert.False(GameManager.GameStarted);
    }

    [Fact]
    public void DeviceAndRedDotButtons()
    {
        Start();
        Do("click OpenTapTapApp");
        Assert.True(Printed("updateOtherApp(stand-in-app, https://www.taptap.example/app/stand-in-app)"));
        Assert.Equal(true, Get("红点控制器.RedItem.activeSelf"));
        Do("click 红点控制器");
        Assert.Equal(false, Get("红点控制器.RedItem.activeSelf"));
        // The red dot stays hidden after a restart that keeps prefs, so dismissing it is expected
        // to persist.
        Start(keepPrefs: true);
        Assert.Equal(false, Get("红点控制器.RedItem.activeSelf"));
    }
}
