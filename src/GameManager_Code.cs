/*
 * Runs the client session as a single persistent object: it authenticates with the game server,
 * enters the game with a character, and keeps the resulting identity and server flags in static
 * fields that the rest of the client reads. The login path runs from OnNetworkStatusChanged on
 * connect to OnConnected, which sends Auth with the saved UserId and Token. OnAuthResponse then
 * stores the pay, trade and server data and calls EnterGame, and OnEnterGame stores the character
 * and sends the load-node signal. A newly created character re-enters through
 * OnCreatePlayerResponse. Server events registered in Start and removed in OnDestroy go to
 * handlers that open URLs, post system messages or forward signals. GameUtils supplies the
 * TryReadDic helpers used to read most response parameters, plus money, time and quality-colour
 * formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ExitGames.Client.Photon;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager.Components;
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; a later copy destroys its own GameObject, so static users such as
    /// ToQualityColor and OnConnected always read this first one.
    /// </summary>
    public static GameManager Instance;
    //标识游戏核心内容是否加载
    public static bool GameStarted = false;
    //角色职业
    public static int CharacterId;
    //是否在副本中
    public static bool IsInCopy;
    //区分服务器版本
    public static PublishType ServerType;
    //玩家是否馆内人员 可以充值
    public static bool CanPay;
    //玩家是否馆内人员 可以交易 自定义PK模式
    public static bool CanTrade;
    //是否跨服
    public static bool GlobalServer;

    public static ObjectId ActorId;
    public static int PlayerId;
    //当前服务器Id
    public static int ServerId;
    //角色所在本服ID
    public static int OriginalServerId;
    public static string OriginalServerName;


    /// <summary>
    /// Read by GoHome to decide whether to load the login scene. It is set to 进入跨服 on a
    /// cross-server redirect, and cleared back to 未知原因 on a successful enter or by the 重置断开原因
    /// event.
    /// </summary>
    public static ClientDisconnectReason DisconnectReason = ClientDisconnectReason.未知原因; //断开原因,可使用一次之后立即归零

    //开多少服了，当前最新服务器编号
    public static int AssetNumber = 0;

    public static string PlayerName;
    public static string ServerName;

    //客户端版本是否有效
    public static bool VersionValid;
    //是否正在返回首页
    public static bool IsGoingHome;

    //开发模式
    public bool 开发模式;
    public string TestServerUrl;
    public string ProdServerApi;

    //广告出售ID
    public string AdSlotId;

    public static string LevelSceneName = "Level";
    public static string HomeSceneName = "HomeScene";
    public static string 颜色_0转 = "#00FF06";
    public static string 颜色_1转 = "#D18500";
    public static string 颜色_2转 = "#00FFFC";

    public static List<string> AddressKeyList = new List<string>();
    public static string DefaultModelName = "士兵系列/三国大刀兵1.prefab"; //角色没有可以显示的模型时加到这个身上
    public static string ConfigKey = "111111";
    public static float MmoZOrder = 50f;

    public enum ClientDisconnectReason : byte
    {
        未知原因 = 0,
        被其他人顶号 = 1,
        主动退出 = 2,
        进入跨服 = 3,
        返回本服 = 4,
    }

    public Color 白色颜色;
    public Color 绿色颜色;
    public Color 蓝色颜色;
    public Color 红色颜色;
    public  Color 金色颜色;

    //管理员 0 非管理员,1 普通管理员, 3 超级管理员
    public static bool AdminModel
    {
        get
        {
            // Any nonzero stored value counts as admin, so 1 and 3 both give true; a missing key
            // reads as 0 and gives false.
            if (PlayerPrefs.GetInt("AdminModel") == 0)
            {
                return false;
            }

            return true;
        }
    }

    //是否已登录
    public static bool IsLogin
    {
        // Both values come from PlayerPrefs, which returns 0 and an empty string for missing keys,
        // so a device with nothing saved is not logged in.
        get { return UserId > 0 && !String.IsNullOrEmpty(Token); }
    }

    public static int UserId
    {
        get { return PlayerPrefs.GetInt("UserId"); }
    }

    public static string Token
    {
        get { return PlayerPrefs.GetString("Token"); }
    }

    //是否 GM
    public static bool IsGameManager
    {
        get
        {
            // Only an exact 1 counts; OnEnterGame writes 1 or 0 here from the server's GM flag.
            if (PlayerPrefs.GetInt("GameManager") == 1)
            {
                return true;
            }

            return false;
        }
    }

    //是否测试员
    public static bool IsGameTester
    {
        get
        {
            // Only an exact 1 counts; a missing key reads as 0 and gives false.
            if (PlayerPrefs.GetInt("GameTester") == 1)
            {
                return true;
            }

            return false;
        }
    }

    public static bool IsInLevel
    {
        get { return SceneManager.GetActiveScene().name == LevelSceneName; }
    }

    public DeviceOrientation Orientation = DeviceOrientation.Portrait;

    /// <summary>
    /// Written by OnApplicationPause and read by the heartbeat loop, so no heartbeat is sent while
    /// the app is in the background.
    /// </summary>
    private static bool isPause;

    void Awake()
    {
        Application.targetFrameRate = 60;
        // The sleep timeout below is set in both branches, including on a copy that is about to be
        // destroyed.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        // Keeps the screen on while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    //网络回调开始

    private void Start()
    {
        // Each listener added here has a matching removal in OnDestroy; keep the two lists paired
        // when adding or removing a handler.
        NetworkFactory.AddResponseListener(OperationCode.Auth, OnAuthResponse);
        NetworkFactory.AddResponseListener(OperationCode.EnterGame, OnEnterGame);
        NetworkFactory.AddResponseListener(OperationCode.PlayerCreate, OnCreatePlayerResponse);
        NetworkFactory.AddEventListener(EventCode.OpenUiNode, OnOpenUiNode);
        NetworkFactory.AddSubEventListener(SubEventCode.Ui_打开视图, Ui_打开视图);
        NetworkFactory.AddSubEventListener(SubEventCode.界面_关闭全部, On界面_关闭全部);
        NetworkFactory.AddSubEventListener(SubEventCode.重置断开原因, On重置断开原因);
        NetworkFactory.AddSubEventListener(SubEventCode.打开浏览器, On打开浏览器);
        NetworkFactory.AddSubEventListener(SubEventCode.打开淘宝, On打开淘宝);
        NetworkFactory.AddSubEventListener(SubEventCode.打开QQ群, On打开QQ群);
        NetworkFactory.AddEventListener(EventCode.OpenNpcMenu, OnOpenNpcMenu);
        NetworkFactory.AddSubEventListener(SubEventCode.任务对话_展示, 任务对话_展示);
        NetworkFactory.AddEventListener(EventCode.OpenAlertPanelEvent, OnOpenAlertPanelEvent);
        NetworkFactory.AddSubEventListener(SubEventCode.提示_获得活动, 提示_获得活动);
        NetworkFactory.AddEventListener(EventCode.OpenConfirmPanelEvent, OnOpenConfirmPanelEvent);
        NetworkFactory.AddSubEventListener(SubEventCode.答题任务, On任务答题);
        NetworkFactory.AddSubEventListener(SubEventCode.道具_输入使用数量, On道具_输入使用数量);
        NetworkFactory.AddEventListener(EventCode.OpenMessagePop, OnOpenMessagePop);
        NetworkFactory.AddEventListener(EventCode.SendSignal, OnSendSignal);
        StartCoroutine(心跳检测());
    }


    IEnumerator 心跳检测()
    {
        while (true)
        {
            // Waits before sending, so the first heartbeat goes out ten seconds after Start. The
            // payload is Time.timeScale truncated to a byte, e.g. 1.5 becomes 1.
            yield return new WaitForSeconds(10);
            if (!isPause)
            {
                NetworkFactory.SendOperationEvent(OperationEventCode.网络延迟时间变化, new object[] {(byte) Time.timeScale});
            }
        }
    }

    private void OnOpenMessagePop(EventData response)
    {
        // Reads the message with a direct index and cast rather than TryReadDic, then prefixes a
        // red system tag before adding it to the battle view's message cache.
        string message = (string) response.Parameters[(byte) DataKeyCode.Value];
        Debug.Log($"message pop is {message}");
        战斗视图.MessageCache.Add($"<color=red>【系统消息】</color>{message}");
    }

    private static AndroidJavaObject jo;

    // 在程序退出后执行的逻辑
    void OnDestroy()
    {
        NetworkFactory.RemoveResponseListener(OperationCode.Auth, OnAuthResponse);
        NetworkFactory.RemoveResponseListener(OperationCode.EnterGame, OnEnterGame);
        NetworkFactory.RemoveResponseListener(OperationCode.PlayerCreate, OnCreatePlayerResponse);
        NetworkFactory.RemoveEventListener(EventCode.OpenUiNode, OnOpenUiNode);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Ui_打开视图, Ui_打开视图);
        NetworkFactory.RemoveSubEventListener(SubEventCode.界面_关闭全部, On界面_关闭全部);
        NetworkFactory.RemoveSubEventListener(SubEventCode.重置断开原因, On重置断开原因);
        NetworkFactory.RemoveSubEventListener(SubEventCode.打开浏览器, On打开浏览器);
        NetworkFactory.RemoveSubEventListener(SubEventCode.打开淘宝, On打开淘宝);
        NetworkFactory.RemoveSubEventListener(SubEventCode.打开QQ群, On打开QQ群);

        NetworkFactory.RemoveEventListener(EventCode.OpenNpcMenu, OnOpenNpcMenu);
        NetworkFactory.RemoveSubEventListener(SubEventCode.任务对话_展示, 任务对话_展示);
        NetworkFactory.RemoveEventListener(EventCode.OpenAlertPanelEvent, OnOpenAlertPanelEvent);
        NetworkFactory.RemoveSubEventListener(SubEventCode.提示_获得活动, 提示_获得活动);
        NetworkFactory.RemoveEventListener(EventCode.OpenConfirmPanelEvent, OnOpenConfirmPanelEvent);
        NetworkFactory.RemoveSubEventListener(SubEventCode.答题任务, On任务答题);
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_输入使用数量, On道具_输入使用数量);
        NetworkFactory.RemoveEventListener(EventCode.OpenMessagePop, OnOpenMessagePop);
        NetworkFactory.RemoveEventListener(EventCode.SendSignal, OnSendSignal);
    }

    private void OnSendSignal(EventData response)
    {
        // TryReadDic leaves a missing key as null, so Signal.Send can receive a null key or value.
        response.Parameters.TryReadDic(1, out string signalKey);
        response.Parameters.TryReadDic(2, out string signalValue);
        Signal.Send(signalKey, signalValue, "");
    }

    public static void UpdateCatalog()
    {
    }

    private void On道具_输入使用数量(EventData response)
    {
    }

    private void On任务答题(EventData response)
    {
    }

    private void OnOpenConfirmPanelEvent(EventData response)
    {
    }

    private void 提示_获得活动(EventData response)
    {
    }

    private void OnOpenAlertPanelEvent(EventData response)
    {
    }

    private void 任务对话_展示(EventData response)
    {
    }

    private void OnOpenNpcMenu(EventData response)
    {
    }

    private void On打开QQ群(EventData response)
    {
        response.Parameters.TryReadDic(1, out string key);
        JoinQQGroup(key);
    }

    private void OnApplicationPause(bool pause)
    {
        // Stored first so the heartbeat stops while paused. On resume the server is told the view
        // changed, with an empty payload.
        isPause = pause;
        if (!pause)
        {
            Debug.LogFormat($"游戏正在前台运行");
            NetworkFactory.SendOperationEvent(OperationEventCode.切换游戏画面, new object[] { });
        }
    }

    private void On打开淘宝(EventData response)
    {
        response.Parameters.TryReadDic(1, out string taoBaoKey);
    }

    /// <summary>
    /// 加入QQ群
    /// </summary>
    /// <param name="key"></param>
    public void JoinQQGroup(string key)
    {
        // The channel name is lowered before the match, so the check ignores case.
        if (JavaManager.ChannelType.ToLower().Contains("kuaibao"))
        {
            key = "YOUR_QQ_GROUP_KEY";
        }

        // The Android object is created for each call and disposed at the end of the using block;
        // the fallback message is shown when joinQQGroup returns false.
        using (jo = new AndroidJavaObject("com.dalravan.game.qqgroup.QQGroupActivity"))
        {
            //调用Android端JavaFuncion方法
            if (!jo.Call<bool>("joinQQGroup", key))
            {
                小提示视图.ShowMessage("未安装手机QQ或者版本不支持\n可以手动加入QQ群:<color=red>123456789</color>");
            }
        }
    }

    private void On打开浏览器(EventData response)
    {
        response.Parameters.TryReadDic(1, out string url);
        // The URL comes straight from the server event; a missing key leaves it null.
        Application.OpenURL(url);
    }

    private void On重置断开原因(EventData response)
    {
        DisconnectReason = ClientDisconnectReason.未知原因;
    }

    private void On界面_关闭全部(EventData response)
    {
    }

// 在场景加载或卸载时发生相应事件
    private void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so a disabled manager stops receiving
        // scene-loaded callbacks.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
    }
    

    //网络回调结束
    //------------------------------
    //场景加载、切换功能开始
    public void StartEnterGame()
    {
    }

    //场景加载、切换功能结束


    //--------------------------------
    //网络相关方法开始

    //能够连接后进入该回调方法，此处发送认证请求
    public void OnNetworkStatusChanged(StatusCode statusCode)
    {
        // Only the Connect status starts authentication; other status codes are ignored here.
        if (statusCode == StatusCode.Connect)
        {
            OnConnected();
            BaseViewModel<游戏登录视图>.Instance.网络状态 = "成功建立连接";
        }
    }

    //建立和服务器连接时回调
    public void OnConnected()
    {
        // Fixed values sent with the stored credentials. The Auth arguments are positional, so
        // their order must match what the server reads.
        int MaxInstance = 1;
        int BattleFps = 60;
        int FrameRate = 100;
        //发送认证请求
        NetworkFactory.SendOperation(OperationCode.Auth,
            UserId, Token, MaxInstance, BattleFps, FrameRate,
            (byte) 0, (byte) 8, (byte) GetOsType(), GetDeviceUniqueId(), (byte) Instance.Orientation,
            SystemInfo.deviceModel, AssetNumber, JavaManager.ChannelType);
    }

    public static string GetDeviceUniqueId()
    {
        var id = SystemInfo.deviceUniqueIdentifier;
        Debug.LogFormat("GetDeviceUniqueId=" + id);
        return id;
    }

    public static string GetMacAddress()
    {
        // Prefers the interface whose Description is en0, but otherwise stops at the first
        // interface with a non-empty physical address, so order matters: with [A having address X,
        // en0], the result is X. Returns an empty string when no interface has an address.
        string Id_Num = "";
        foreach (var netWorkInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
        {
            Debug.Log(netWorkInterface.Description);

            if (netWorkInterface.Description == "en0")
            {
                Id_Num = netWorkInterface.GetPhysicalAddress().ToString();
                break;
            }

            Id_Num = netWorkInterface.GetPhysicalAddress().ToString();
            if (Id_Num != "")
            {
                break;
            }
        }

        return Id_Num;
    }

    public static OsType GetOsType()
    {
        // Returns the Android value unconditionally, whatever platform is running.
        return OsType.安卓;
    }

    //认证回调
    public void OnAuthResponse(OperationResponse response)
    {
        // The version check comes first and is the only branch that sets VersionValid false, so an
        // authentication failure below still leaves it true.
        if (response.ReturnCode == (short) ReturnCode.ClientVersionTooOld)
        {
            VersionValid = false;

            Debug.LogFormat($"客户端版本过低");
            BaseViewModel<游戏登录视图>.Instance.网络状态 = "认证失败";
            小提示视图.ShowMessage("客户端版本过低\n更新方法:\n点击最下面的<color=red>退出游戏</color>按钮\n然后重新打开游戏即可");

            NetworkFactory.Instance.Disconnect();
            return;
        }

        VersionValid = true;
        if (response.ReturnCode == (short) ReturnCode.AuthenticationFail)
        {
            Debug.LogFormat($"身份验证失败");
            小提示视图.ShowMessage($"身份验证失败");

            // The generic failure text is followed by either the ban text or the server's debug
            // message.
            if (response.DebugMessage == "ban_user") {
                小提示视图.ShowMessage($"账号被禁用");
            }
            else {
                小提示视图.ShowMessage(response.DebugMessage);
            }
            
            BaseViewModel<游戏登录视图>.Instance.网络状态 = "认证失败";
            NetworkFactory.Instance.Disconnect();
            return;
        }

        if (response.ReturnCode != (short) ReturnCode.Ok)
        {
            Debug.LogFormat($"认证失败,未知错误{response.ReturnCode}");
            小提示视图.ShowMessage($"认证失败,未知错误{response.ReturnCode}");
            BaseViewModel<游戏登录视图>.Instance.网络状态 = "认证失败";
            NetworkFactory.Instance.Disconnect();
            return;
        }

        BaseViewModel<游戏登录视图>.Instance.网络状态 = "身份验证成功";
        Debug.LogFormat($"身份验证成功");


        // Parameters are read by key position; a missing key leaves its default, e.g. a missing
        // key 2 leaves CanPay false.
        response.Parameters.TryReadDic(1, out IList characters);
        response.Parameters.TryReadDic(2, out bool canPay);
        response.Parameters.TryReadDic(3, out bool canTrade);
        response.Parameters.TryReadDic(4, out string IV);
        response.Parameters.TryReadDic(5, out bool globalServer);
        response.Parameters.TryReadDic(6, out int serverId);
        response.Parameters.TryReadDic(7, out string serverName);

        CanPay = canPay;
        CanTrade = canTrade;
        GlobalServer = globalServer;
        ServerId = serverId;
        ServerName = serverName;

        // On a cross-server login the home-server values from the previous local login are kept,
        // so OriginalServerId still names the player's own server.
        if (!GlobalServer)
        {
            OriginalServerId = serverId;
            OriginalServerName = serverName;
        }

        // Requests entry with playerId 0; the created-character path calls EnterGame with a real
        // id instead.
        EnterGame(0);
    }

    //用户创建新角色回调
    public void OnCreatePlayerResponse(OperationResponse response)
    {
        // On success the new entity is deserialized from key 1 and its PlayerId is passed to
        // EnterGame, which leads back into OnEnterGame.
        if (response.ReturnCode == (short) ReturnCode.Ok)
        {
            response.Parameters.TryReadDic(1, out Dictionary<byte, object> data);
            PlayerEntity newPlayer = new PlayerEntity();
            NetworkDataContract<PlayerEntity>.Deserialize(data, newPlayer);
            Debug.LogFormat($"创建了新的角色:{newPlayer.PlayerId}");
            EnterGame(newPlayer.PlayerId);
        }
        else
        {
            Debug.LogFormat("... 创建失败 {0}", response.DebugMessage);
        }
    }

    public void EnterGame(int playerId = 0)
    {
        NetworkFactory.SendOperation(OperationCode.EnterGame, playerId);
    }

    //进入游戏回调
    public void OnEnterGame(OperationResponse response)
    {
        // For a cross-server redirect, this stores the home server from the response and marks the
        // disconnect reason so later handling knows this is a cross-server move, then disconnects.
        if (response.ReturnCode == (byte) ReturnCode.故障跳转跨服)
        {
            response.Parameters.TryReadDic(1, out int originalServerId);
            response.Parameters.TryReadDic(2, out string originalServerName);

            OriginalServerId = originalServerId;
            OriginalServerName = originalServerName;
            DisconnectReason = ClientDisconnectReason.进入跨服;
            NetworkFactory.Instance.Disconnect();
            return;
        }

        // No character yet: returns without entering, and creation continues through the
        // PlayerCreate response.
        if (response.ReturnCode == (byte) ReturnCode.角色不存在)
        {
            Debug.LogFormat($"还未创建角色,引导创建");
            return;
        }

        if (response.ReturnCode != (byte) ReturnCode.Ok)
        {
            Debug.LogErrorFormat($"进入游戏失败 : {response.DebugMessage}");
            return;
        }

        response.Parameters.TryReadDic(1, out ObjectId actorId);
        response.Parameters.TryReadDic(2, out byte Id);
        response.Parameters.TryReadDic(3, out string Name);
        response.Parameters.TryReadDic(4, out int playerId);
        response.Parameters.TryReadDic(5, out int serverId);
        response.Parameters.TryReadDic(6, out bool isGameManager);
        response.Parameters.TryReadDic(7, out bool isInCopy);
        response.Parameters.TryReadDic(8, out int level);


        // Sends one heartbeat at once instead of waiting for the ten-second loop.
        NetworkFactory.SendOperationEvent(OperationEventCode.网络延迟时间变化, new object[] {(byte) Time.timeScale});

        CharacterId = Id;
        ActorId = actorId;
        PlayerName = Name;
        PlayerId = playerId;
        ServerId = serverId;
        BaseViewModel<顶部角色信息视图>.Instance.等级 = level;
        BaseViewModel<顶部角色信息视图>.Instance.PlayerId = PlayerId;

        //可见在线玩家
        NetworkFactory.SendOperationEvent(OperationEventCode.可见在线玩家, new object[] { });

        // Persisted as 1 or 0 so IsGameManager reflects the server flag.
        PlayerPrefs.SetInt("GameManager", isGameManager == true ? 1 : 0);

        // Clearing the reason here means a successful entry ends any pending cross-server or kick
        // state.
        DisconnectReason = ClientDisconnectReason.未知原因;

        Debug.Log($"成功进入游戏:{playerId},{Name},{serverId}");


        BaseViewModel<游戏登录视图>.Instance.网络状态 = "成功进入游戏";
        GameStarted = true;

        NetworkFactory.SendOperationEvent(OperationEventCode.切换游戏画面, new object[] { });

        //待支付 不存在延迟
        if (!JavaManager.TryGetPendingAward)
        {
            if (isInCopy)
            {
                Signal.Send("加载节点", "战斗", "");
            }
            else
            {
                Signal.Send("加载节点", "首页","abc");
            }
        }

        JavaManager.Instance.ShowToast($"成功进入游戏",1);

        //网络重连后发生的事件
        if (BaseViewModel<网络重连视图>.Instance != null)
        {
            BaseViewModel<网络重连视图>.Instance.OnEnterGame();
        }
    }

    //退出登录
    public void Logout()
    {
        NetworkFactory.SendOperation(OperationCode.Logout);
    }

    public void GoHome()
    {
        // The flag is set before any work so repeated calls return at once; GoHome does not clear
        // it itself.
        if (IsGoingHome)
        {
            return;
        }
        IsGoingHome = true;
        Debug.LogFormat($"will go home");
        // Only scenes named Level2 or containing Level3 are handled. The login scene is loaded
        // only when the reason is a user exit or a kick, and its name depends on the stored
        // orientation.
        if (SceneManager.GetActiveScene().name == "Level2" || SceneManager.GetActiveScene().name.Contains("Level3"))
        {
            NetworkFactory.Instance.Disconnect();
            if (DisconnectReason == ClientDisconnectReason.主动退出 || DisconnectReason == ClientDisconnectReason.被其他人顶号)
            {
                if (Instance.Orientation == DeviceOrientation.Portrait)
                {
                    SceneManager.LoadSceneAsync("PortraitLevel1");
                }
                else
                {
                    SceneManager.LoadSceneAsync("Level1");
                }
            }
        }
    }

    //网络相关方法结束
    //-------------------------


    //打开图表
    private void OnOpenUiNode(EventData eventData)
    {
        eventData.Parameters.TryReadDic(1, out string graph);
        eventData.Parameters.TryReadDic(2, out string node);
        eventData.Parameters.TryReadDic(3, out Dictionary<byte, object> ModelJson);
        Debug.LogFormat($"will open graph {graph},node {node}");
    }


    //显示UI编辑器某个节点
    private void Ui_打开视图(EventData response)
    {
        response.Parameters.TryReadDic(1, out string graph);
        response.Parameters.TryReadDic(2, out string node);
    }
}


/// <summary>
/// Shared static helpers: money colours and formatting, the TryReadDic readers for network
/// parameters, time formatting and quality colours.
/// </summary>
public static class GameUtils
{
    public static Color 百万颜色;
    public static Color 千万颜色;
    public static Color 亿级颜色;

    /// <summary>
    /// Parses the three money colours once, on the class's first use.
    /// </summary>
    static GameUtils()
    {
        ColorUtility.TryParseHtmlString("#0dcce8", out 百万颜色);
        ColorUtility.TryParseHtmlString("#e87e0d", out 千万颜色);
        ColorUtility.TryParseHtmlString("#e8e50d", out 亿级颜色);
    }

    /// <summary>
    /// Returns false and leaves v at default when the key is missing or the value is not exactly a
    /// T1. Unboxing needs the exact type, so a boxed byte read as int throws inside the try, is
    /// logged, and is not rethrown. A null value read as a value type ends the same way, while a
    /// null read as a reference type returns true.
    /// </summary>
    public static bool TryReadDic<T1>(this Dictionary<byte, object> dic, byte key, out T1 v)
    {
        v = default(T1);
        try
        {
            if (dic.TryGetValue(key, out object temp))
            {
                v = (T1) temp;

                return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogFormat($"读取Dic失败. key={key},ValueType={v},{e.Message}");
        }

        return false;
    }

    /// <summary>
    /// Same rules as the Dictionary overload, applied to Photon's ParameterDictionary.
    /// </summary>
    public static bool TryReadDic<T1>(this ParameterDictionary dic, byte key, out T1 v)
    {
        v = default(T1);
        try
        {
            if (dic.TryGetValue(key, out object temp))
            {
                v = (T1) temp;

                return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogFormat($"读取Dic失败. key={key},ValueType={v},{e.Message}");
        }

        return false;
    }

    /// <summary>
    /// Copies the entries into a new plain Dictionary; keys are already unique in the source, so
    /// Add does not collide.
    /// </summary>
    public static Dictionary<byte, object> ToDic(this ParameterDictionary dic)
    {
        Dictionary<byte, object> dicNew = new Dictionary<byte, object>();
        foreach (KeyValuePair<byte, object> item in dic)
        {
            dicNew.Add(item.Key, item.Value);
        }

        return dicNew;
    }

    public static bool IsOdd(int num)
    {
        // Checks the remainder against 1, e.g. 7 gives true and 8 gives false.
        return num % 2 == 1;
    }

    /// <summary>
    /// Formats with group separators and picks a colour by size. From 1,000,000 to 9,999,999 uses
    /// the million colour, up to 99,999,999 the ten-million colour, and up to 999,999,999,999 the
    /// hundred-million colour; anything else, including negatives, stays white. E.g. 12345678 gives
    /// the ten-million colour.
    /// </summary>
    public static void FormatMoney(long money, out string str, out Color color)
    {
        str = money.ToString("N0");
        color = Color.white;

        //优先从高位数开始筛选判断
        if (money >= 1000000 && money <= 9999999)
        {
            color = 百万颜色;
        }
        else if (money >= 10000000 && money <= 99999999)
        {
            color = 千万颜色;
        }
        else if (money >= 100000000 && money <= 999999999999)
        {
            color = 亿级颜色;
        }
    }

    /// <summary>
    /// 格式化时间
    /// </summary>
    public static string SecondFormat(int second)
    {
        // Zero and negative inputs give 00:00:00.
        if (second <= 0)
        {
            return "00:00:00";
        }

        TimeSpan t = TimeSpan.FromSeconds(second);
        string s = "";
        // Days are prefixed only from one day up, and hh then shows hours within the day: 90061
        // seconds gives 1天01:01:01, while 3661 gives 01:01:01.
        if (second >= 86400) //大于等于1天
        {
            s += t.ToString(@"%d") + "天";
        }

        s += t.ToString(@"hh\:mm\:ss");
        return s;
    }
    
    /// <summary>
    /// Reads the colours set on the GameManager instance, so that singleton must exist; any quality
    /// not listed falls back to white.
    /// </summary>
    public static Color ToQualityColor(this QualityTypeCode qualityTypeCode)
    {
        
        if (qualityTypeCode == QualityTypeCode.绿色)
        {
            return GameManager.Instance.绿色颜色;
        }
        
        if (qualityTypeCode == QualityTypeCode.蓝色)
        {
            return GameManager.Instance.蓝色颜色;
        }

        if (qualityTypeCode == QualityTypeCode.红色)
        {
            return GameManager.Instance.红色颜色;
        }

        if (qualityTypeCode == QualityTypeCode.金色)
        {
            return GameManager.Instance.金色颜色;
        }
        return GameManager.Instance.白色颜色;
    }

    
}
