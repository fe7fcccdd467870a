/*
 * Covers the session from login to leaving: account and phone-code login, the start-game checks,
 * the Auth and EnterGame replies per return code, server-pushed events, heartbeat and pause,
 * reconnection, and logout. Most tests rewrite a canned reply in Server.Data before pressing
 * start. They then poll with Until for a disconnect or a started game, and read GameManager
 * statics, the tip text and the requests the server saw.
 */
using System.Linq;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Harness;

public class SessionTests
{
    /// <summary>
    /// Current text of the small tip view, used for equality and prefix checks.
    /// </summary>
    static string Tip => (string)Get("小提示视图.Message");

    [Fact]
    public void AccountLoginEntersTheGame()
    {
        Online();
        Do("set 游戏登录视图.账号 test", "set 游戏登录视图.密码 wrong", "click 游戏登录视图.立即登录按钮");
        // A wrong password leaves the game not logged in.
        Until(() => Tip == "用户名或密码错误");
        Assert.False(GameManager.IsLogin);

        Do("set 游戏登录视图.密码 123456", "click 游戏登录视图.立即登录按钮");
        Until(() => "成功进入游戏".Equals(Get("游戏登录视图.网络状态")));
        // A successful login stores the user id, token and nickname, and saves the game port as
        // server_id.
        Assert.Equal((10001, "stand-in-token-10001", "测试玩家"), (GameManager.UserId, GameManager.Token, PlayerPrefs.GetString("Nickname")));
        Assert.Equal(Server.GamePort.ToString(), PlayerPrefs.GetString("server_id"));
        Assert.Equal((12, 20001), (Get("顶部角色信息视图.等级"), GameManager.PlayerId));
        // Auth carries the user id and token, EnterGame starts with 0, and the channel update
        // reports the official source.
        Sent("[game] Auth 1=10001 2=stand-in-token-10001", "[game] EnterGame 1=0", "[api] GET /api/user/update/channel?user_id=10001&source=official");
    }

    [Fact]
    public void PhoneCodeLoginWithItsCountdown()
    {
        Online();
        // With no phone number, the client refuses the send.
        Do("click 游戏登录视图.发送验证码按钮");
        Until(() => Tip == "手机号码不能为空");
        // The button is still cooling down from the first click, so the send is refused with a
        // wait tip and the number never reaches the server.
        Do("set 游戏登录视图.手机号码 13800000000", "click 游戏登录视图.发送验证码按钮");
        Assert.StartsWith("请耐心等待5", Tip);
        Assert.False(Server.Saw("13800000000"));

        // Restarting the harness with the test server's API and game addresses lets the code
        // request go out.
        Harness.Start($"http://127.0.0.1:{Server.ApiPort}", $"127.0.0.1:{Server.GamePort}");
        Do("set 游戏登录视图.手机号码 13800000000", "click 游戏登录视图.发送验证码按钮");
        Until(() => Tip == "验证码发送成功，请查收。");
        // A wrong code is rejected. The code the server recorded for this number then completes
        // the login.
        Do("set 游戏登录视图.验证码 000000", "click 游戏登录视图.确认验证码按钮");
        Until(() => Tip == "验证码错误");
        Do($"set 游戏登录视图.验证码 {Server.SmsCodes["13800000000"]}", "click 游戏登录视图.确认验证码按钮");
        Until(() => "成功进入游戏".Equals(Get("游戏登录视图.网络状态")));
        Assert.Equal(10001, GameManager.UserId);
    }

    [Fact]
    public void CountdownEndsAfterItsSeconds()
    {
        Harness.Start();
        Do("click 游戏登录视图.发送验证码按钮");
        // The countdown starts at 59 and loses one second after 1.2 s of simulated frames.
        Assert.Equal("59秒后重发", Get("游戏登录视图.验证码按钮文字"));
        PlayerLoop.Run(1.2);
        Assert.Equal("58秒后重发", Get("游戏登录视图.验证码按钮文字"));
    }

    [Fact]
    public void StartGameChecksConsentLoginAndVerification()
    {
        Online();
        Do("click 游戏登录视图.开始游戏按钮");
        Assert.Equal("需要阅读并接受隐私政策", Tip);
        // With consent given and no saved user, start opens the account login page.
        Do("set 游戏登录视图.同意隐私政策 true", "click 游戏登录视图.开始游戏按钮");
        Assert.Equal(true, Get("游戏登录视图.显示账号登录页面"));
        // The TapTap channel makes start call the third-party login. The channel is set back
        // straight away so later steps take the official path.
        JavaManager.ChannelType = "TapTap_cn";
        Do("click 游戏登录视图.开始游戏按钮");
        JavaManager.ChannelType = "official";
        Assert.True(Printed("thirdLogin(TapTap)"));
        // A saved user id makes start run the verification call with that id before entering the
        // game.
        PlayerPrefs.SetInt("UserId", 10001);
        Do("click 游戏登录视图.开始游戏按钮");
        Assert.True(Printed("fcm(, 10001)"));
        EnterGame();
    }

    /// <summary>
    /// Rewrites the first canned Auth reply's return code and message and presses start. It then
    /// waits until the client has either disconnected or started the game, so each code is checked
    /// after it settles.
    /// </summary>
    static void AuthAnswers(string returnCode, string message = null)
    {
        Online();
        Server.Data["game"]["Auth"][0]["return"] = returnCode;
        Server.Data["game"]["Auth"][0]["message"] = message;
        PressStart();
        Until(() => NetworkFactory.StatusCode == StatusCode.Disconnect || GameManager.GameStarted);
    }

    [Fact]
    public void AuthRepliesEachCode()
    {
        // An outdated client sets VersionValid false; the next AuthenticationFail reply finds it
        // true again.
        AuthAnswers("ClientVersionTooOld");
        Assert.StartsWith("客户端版本过低", Tip);
        Assert.False(GameManager.VersionValid);

        // ban_user maps to a fixed banned text, while any other message is shown as sent.
        AuthAnswers("AuthenticationFail", "ban_user");
        Assert.Equal("账号被禁用", Tip);
        Assert.True(GameManager.VersionValid);
        AuthAnswers("AuthenticationFail", "账号或令牌无效");
        Assert.Equal("账号或令牌无效", Tip);
        // An unknown return code shows a generic failure tip, and no EnterGame follows.
        AuthAnswers("角色不存在");
        Assert.Equal("认证失败,未知错误3", Tip);
        Assert.False(Server.Saw("EnterGame"));

        AuthAnswers("Ok");
        Assert.Equal((1, "测试一区", 1, false), (GameManager.ServerId, GameManager.ServerName, GameManager.OriginalServerId, GameManager.CanPay));
        Sent("[game] EnterGame 1=0");
    }

    /// <summary>
    /// Parameter 7 is set before the optional replacement, so passing parameters drops it and only
    /// the given keys are sent.
    /// </summary>
    static void EnterGameAnswers(string returnCode, bool inCopy = false, JObject parameters = null)
    {
        Online();
        Server.Data["game"]["EnterGame"][0]["return"] = returnCode;
        Server.Data["game"]["EnterGame"][0]["params"]["7"] = inCopy;
        if (parameters != null) Server.Data["game"]["EnterGame"][0]["params"] = parameters;
        Server.Data["game"]["EnterGame"][0]["message"] = "服务器繁忙";
        PressStart();
        Sent("[game] EnterGame");
    }

    [Fact]
    public void EnterGameRepliesEachCode()
    {
        // A cross-server redirect disconnects with reason 进入跨服 and stores params 1 and 2 as the
        // original server id and name.
        EnterGameAnswers("故障跳转跨服", parameters: new JObject { ["1"] = 7, ["2"] = "本服" });
        Until(() => NetworkFactory.StatusCode == StatusCode.Disconnect);
        Assert.Equal((GameManager.ClientDisconnectReason.进入跨服, 7, "本服"), (GameManager.DisconnectReason, GameManager.OriginalServerId, GameManager.OriginalServerName));

        // A missing character prints the create-character hint. AuthenticationFail prints the
        // server's message, and the game does not start.
        EnterGameAnswers("角色不存在");
        Saw("还未创建角色,引导创建");
        EnterGameAnswers("AuthenticationFail");
        Saw("进入游戏失败 : 服务器繁忙");
        Assert.False(GameManager.GameStarted);

        // An Ok reply with typed params: an ObjectId, a byte, the name, the player id, the
        // character id, flag 7 and level 12.
        EnterGameAnswers("Ok", parameters: JObject.Parse("{\"1\": {\"ObjectId\": \"65a000000000000000000001\"}, \"2\": {\"byte\": 1}, \"3\": \"{测试玩家}\", \"4\": 20001, \"5\": 1, \"7\": true, \"8\": 12}"));
        Until(() => GameManager.GameStarted);
        // The name keeps its braces, and once in game the disconnect reason is 未知原因.
        Assert.Equal((20001, "{测试玩家}", 1, 12), (GameManager.PlayerId, GameManager.PlayerName, GameManager.CharacterId, Get("顶部角色信息视图.等级")));
        Assert.Equal(GameManager.ClientDisconnectReason.未知原因, GameManager.DisconnectReason);
        Assert.True(Printed("[signal] 加载节点/战斗") && Printed("showToast(成功进入游戏, 1)"));
        // Entering the game sends a latency update, the visible-players query and a screen switch.
        Sent("[game] 网络延迟时间变化 1=1", "[game] 可见在线玩家", "[game] 切换游戏画面");
    }

    [Fact]
    public void CreatedCharacterEntersTheGame()
    {
        InGame();
        // A pushed character creation enters the game again with the new player id.
        Push("PlayerCreate");
        Sent("[game] EnterGame 1=20002");
        Assert.True(Printed("创建了新的角色:20002"));
    }

    [Fact]
    public void HeartbeatWaitsWhilePausedAndResumeSwitchesScreen()
    {
        InGame();
        // While paused for 10.5 s, only the first latency and screen-switch requests exist.
        // Resuming sends a second screen switch at once and the next latency update within 11 s.
        Do("pause");
        PlayerLoop.Run(10.5);
        Assert.Equal(1, Requests("网络延迟时间变化"));
        Assert.Equal(1, Requests("切换游戏画面"));
        Do("resume");
        Until(() => Requests("切换游戏画面") == 2);
        Until(() => Requests("网络延迟时间变化") == 2, 11);
    }

    [Fact]
    public void ServerEventsReachTheirScreens()
    {
        InGame();
        Push("OpenMessagePop");
        // A popup message lands both in the battle cache and as bubble message 0.
        Until(() => 战斗视图.MessageCache.Any(m => m.EndsWith("玩家甲击败了首领")));
        Assert.Equal("玩家甲击败了首领", ((冒泡消息视图.MessageViewModel)Get("冒泡消息视图.ItemViewModel.0")).Content);
        // A signal event is relayed as a node load.
        Push("SendSignal", JArray.Parse("[{\"event\": \"SendSignal\", \"params\": {\"1\": \"加载节点\", \"2\": \"商城\"}}]"));
        Saw("[signal] 加载节点/商城");
        Push("打开浏览器");
        Saw("[url] https://www.dalravan.example/news");
        // The QQ push tries to join the group and, with no QQ app present, shows a not-installed
        // tip.
        Push("打开QQ群");
        Saw("joinQQGroup(stand-in-qq-key)");
        Until(() => Tip.StartsWith("未安装手机QQ"));
        // Setting a reason and then pushing 重置断开原因 must return it to 未知原因.
        GameManager.DisconnectReason = GameManager.ClientDisconnectReason.主动退出;
        Push("重置断开原因");
        Until(() => GameManager.DisconnectReason == GameManager.ClientDisconnectReason.未知原因);
        Push("OpenTipsEvent");
        Until(() => Tip == "今日活动已开启");

        Push("OpenAlertPanelEvent");
        Until(() => true.Equals(Get("提示框视图.isVisible")));
        // The alert dialog shows the title, the text and the QQ option, and it closes on accept.
        Assert.Equal(("维护通知", "服务器将于十分钟后维护", true), (Get("提示框视图.Title"), Get("提示框视图.Message"), Get("提示框视图.ShowQQ")));
        Do("click 提示框视图.AcceptCommand");
        Assert.Equal(false, Get("提示框视图.isVisible"));

        Push("OpenConfirmPanelEvent");
        Until(() => true.Equals(Get("确认框视图.isVisible")));
        Assert.Equal(("聊天设置", "是否屏蔽世界聊天?"), (Get("确认框视图.Title"), Get("确认框视图.Message")));
        // Accepting the confirm dialog sends BlockChat True; refusing it sends False.
        Do("click 确认框视图.AcceptCommand");
        Sent("[game] BlockChat 1=True");
        Push("OpenConfirmPanelEvent");
        Until(() => true.Equals(Get("确认框视图.isVisible")));
        Do("click 确认框视图.RefuseCommand");
        Sent("[game] BlockChat 1=False");
    }

    [Fact]
    public void ReconnectsUntilBackInGameAndStopsOnExit()
    {
        InGame();
        // A dropped connection shows the reconnect view, which hides once the game is entered
        // again. The second Auth shows that one full re-login took place.
        NetworkFactory.Instance.Disconnect();
        Until(() => true.Equals(Get("网络重连视图.isVisible")));
        Until(() => false.Equals(Get("网络重连视图.isVisible")) && "成功进入游戏".Equals(Get("游戏登录视图.网络状态")));
        Assert.Equal(2, Requests("[game] Auth"));

        // After 发送信号 disconnects, no reconnect view appears within 2.5 s and no further Auth is
        // sent.
        Do("click 发送信号");
        Until(() => NetworkFactory.StatusCode == StatusCode.Disconnect);
        PlayerLoop.Run(2.5);
        Assert.Equal(false, Get("网络重连视图.isVisible"));
        Assert.Equal(2, Requests("[game] Auth"));
    }

    [Fact]
    public void LogoutAndGoHome()
    {
        InGame();
        // GoHome loads the PortraitLevel1 scene only when the disconnect reason is 主动退出; otherwise
        // it just disconnects.
        GameManager.Instance.Logout();
        Sent("[game] Logout");
        GameManager.Instance.GoHome();
        Until(() => NetworkFactory.StatusCode == StatusCode.Disconnect);
        Assert.False(Printed("[scene] PortraitLevel1"));

        InGame();
        GameManager.DisconnectReason = GameManager.ClientDisconnectReason.主动退出;
        GameManager.Instance.GoHome();
        Assert.True(Printed("[scene] PortraitLevel1"));
    }

    [Fact]
    public void ReadConfigShowsItOrItsError()
    {
        Online();
        // Reading the config shows its title and message in the alert, and an unknown id 99 shows
        // an error carrying that id.
        Do("click 读取配置");
        Until(() => "公告".Equals(Get("提示框视图.Title")));
        Assert.Equal("欢迎来到测试服", Get("提示框视图.Message"));
        Do("set 读取配置.Id 99", "click 读取配置");
        Until(() => "配置错误(99)".Equals(Get("提示框视图.Message")));
    }
}
