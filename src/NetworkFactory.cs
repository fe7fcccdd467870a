/*
 * Keeps one persistent Photon UDP peer, pumps it every frame, and fans incoming traffic out to
 * listener lists held in static dictionaries keyed by operation, event and sub-event code.
 * Outgoing calls go through static helpers that drop the message unless the last reported status
 * is Connect. They then number the arguments as parameter keys 1, 2, 3 and hand them to the peer.
 * Incoming sub-events arrive as ordinary SubEvent events and are routed a second time by their
 * Code parameter. The class also holds coroutine and blocking HTTP helpers that wrap, send and
 * unpack JSON bodies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkFactory : MonoBehaviour, IPhotonPeerListener
{
    public delegate void EventDelegate(EventData response);

    public delegate void ResponseDelegate(OperationResponse response);

    /// <summary>
    /// Set by the first instance whose Awake runs; the static send helpers route through this
    /// instance's peer.
    /// </summary>
    public static NetworkFactory Instance;
    private PhotonPeer peer;

    public static event Action<StatusCode> OnNetworkStatusChanged;

    // Statics
    public static readonly Dictionary<OperationCode, List<ResponseDelegate>>
        OperationHandlers = new Dictionary<OperationCode, List<ResponseDelegate>>();

    /// <summary>
    /// Shared by every instance and scene for the life of the process. A code's list may hold the
    /// same callback more than once, and each copy is invoked.
    /// </summary>
    public static readonly Dictionary<EventCode, List<EventDelegate>>
        EventHandlers = new Dictionary<EventCode, List<EventDelegate>>();

    /// <summary>
    /// Filled by AddSubEventListener and read by SendEntityEventMessage after OnSubEvent has pulled
    /// the sub-code out of a SubEvent.
    /// </summary>
    public static readonly Dictionary<SubEventCode, List<EventDelegate>>
        SubEventHandlers = new Dictionary<SubEventCode, List<EventDelegate>>();

    /// <summary>
    /// Written only in OnStatusChanged. Each send helper compares it with StatusCode.Connect and,
    /// otherwise, logs and drops the message.
    /// </summary>
    public static StatusCode StatusCode;
    protected bool isConnecting;
    /// <summary>
    /// Connect stores the url even when already connected, so ReConnect targets the most recent
    /// url.
    /// </summary>
    private string _serverUrl;


    /// <summary>
    /// A second NetworkFactory destroys its own game object, so only the first survives scene loads
    /// and owns Instance.
    /// </summary>
    protected virtual void Awake()
    {
        // Save singleton instance
        if (Instance == null)
        {
            Instance = this;

            // Make game object persistent
            DontDestroyOnLoad(gameObject);
        }

        else
        {
            Destroy(gameObject);
        }
    }

    protected virtual void Start()
    {
        Debug.LogFormat("NetworkFactory Start1");
        // Types are registered before the peer exists, so every custom parameter type can be
        // serialized from the first message on.
        registerTypes();
        
        peer = new PhotonPeer(this, ConnectionProtocol.Udp);
      Debug.LogFormat("NetworkFactory Start4");
        // Channel ids given to SendUnReliableOperation must be below this count.
        peer.ChannelCount = 200;
        peer.TrafficStatsEnabled = true;
        // The largest value a ushort holds, 65535.
        peer.DisconnectTimeout = ushort.MaxValue;
        // OnSubEvent hooks the SubEvent code here, so that SubEvent traffic is re-routed into
        // SubEventHandlers.
        AddEventListener(EventCode.SubEvent, OnSubEvent);
        AddEventListener(EventCode.DbEvent, OnDbEvent);
        Debug.LogFormat("NetworkFactory Start5");
    }
    
    /// <summary>
    /// Removal matches both method and target, so a duplicate destroyed in Awake can only remove
    /// its own delegates, never the surviving instance's.
    /// </summary>
    private void OnDestroy()
    {
        RemoveEventListener(EventCode.SubEvent, OnSubEvent);
        RemoveEventListener(EventCode.DbEvent, OnDbEvent);
    }

    /// <summary>
    /// Sends activityId and code as parameters 1 and 2 of an OperationEvent.
    /// </summary>
    public static void InvokeActivityMenu(byte activityId, byte code)
    {
        SendOperationEvent(OperationEventCode.InvokeActivityMenu, activityId, code);
    }

    /// <summary>
    /// Second routing step for sub-events: SendEventMessage has already delivered the SubEvent
    /// here. This reads the sub-code from the Code parameter and dispatches to SubEventHandlers; if
    /// the read fails, nothing is dispatched.
    /// </summary>
    void OnSubEvent(EventData eventData)
    {
        SubEventCode code;
        if (GameUtils.TryReadDic(eventData.Parameters, (byte) ParameterCode.Code, out code))
        {
            SendEntityEventMessage(code, eventData);
        }
    }

    void OnDbEvent(EventData eventData)
    {
    }


    /// <summary>
    /// Service drives the peer. Incoming messages reach OnEvent, OnOperationResponse and
    /// OnStatusChanged from inside this call, so listeners run on Unity's main thread once per
    /// frame. The peer comes from Start, which Unity runs before the first Update.
    /// </summary>
    private void Update()
    {
        peer.Service();
    }

    /// <summary>
    /// Runs before Start. It only touches the static dictionary, so it does not need the peer yet.
    /// </summary>
    private void OnEnable()
    {
        AddSubEventListener(SubEventCode.Mmo_调试信息, OnMmo_调试信息);
    }

    private void OnDisable()
    {
        RemoveSubEventListener(SubEventCode.Mmo_调试信息, OnMmo_调试信息);
    }

    public static void SendOperation(OperationCode code, params object[] data)
    {
        if (Instance == null)
        {
            return;
        }

        if (StatusCode != StatusCode.Connect)
        {
            Debug.LogFormat("network not ready, can't send {0},StatusCode={1}", code.ToString(), StatusCode);
            return;
        }

        // Arguments become keys 1..n in order: SendOperation(code, a, b) sends {1: a, 2: b}. The
        // byte cast wraps, so a 256th argument gets key 0.
        var parameters = new Dictionary<byte, object>();
        for (var i = 0; i < data.Length; i++)
        {
            var key = (byte) (i + 1);
            parameters.Add(key, data[i]);
        }

        Instance.SendOperation(code, parameters, true, 0);
    }

    public static void SendOperationEvent(OperationEventCode code, params object[] data)
    {
        if (Instance == null)
        {
            return;
        }

        if (StatusCode != StatusCode.Connect)
        {
            Debug.LogFormat("network not ready, can't send {0}", code.ToString());
            return;
        }

        // The sub-code travels as a short under ParameterCode.OperationEventCode, beside the
        // arguments keyed from 1 upward. Everything goes out as one reliable OperationEvent on
        // channel 0.
        var parameters = new Dictionary<byte, object>()
        {
            { (byte) ParameterCode.OperationEventCode, (short) code }
        };
        for (var i = 0; i < data.Length; i++)
        {
            var key = (byte) (i + 1);
            parameters.Add(key, data[i]);
        }

        Instance.SendOperation(OperationCode.OperationEvent, parameters, true, 0);
    }

    /// <summary>
    /// Same as the enum overload but takes the raw short.
    /// </summary>
    public static void SendOperationEvent(short code, params object[] data)
    {
        if (Instance == null)
        {
            return;
        }

        if (StatusCode != StatusCode.Connect)
        {
            Debug.LogFormat("network not ready, can't send {0}", code.ToString());
            return;
        }

        var parameters = new Dictionary<byte, object>()
        {
            { (byte) ParameterCode.OperationEventCode, code }
        };
        for (var i = 0; i < data.Length; i++)
        {
            var key = (byte) (i + 1);
            parameters.Add(key, data[i]);
        }

        Instance.SendOperation(OperationCode.OperationEvent, parameters, true, 0);
    }

    public static void SendOperationEventByDic(OperationEventCode code, Dictionary<byte, object> dic)
    {
        if (Instance == null)
        {
            return;
        }

        if (StatusCode != StatusCode.Connect)
        {
            Debug.LogFormat("network not ready, can't send {0}", code.ToString());
            return;
        }

        // Writes into the caller's dictionary. If it already holds the OperationEventCode key, Add
        // throws ArgumentException.
        dic.Add((byte) ParameterCode.OperationEventCode, (short) code);
        Instance.SendOperation(OperationCode.OperationEvent, dic, true, 0);
    }

    public static void SendUnReliableOperation(OperationCode code, byte channelId, params object[] data)
    {
        if (StatusCode != StatusCode.Connect)
        {
            Debug.LogFormat("network not ready, can't send {0}", code.ToString());
            return;
        }

        var parameters = new Dictionary<byte, object>();
        for (var i = 0; i < data.Length; i++)
        {
            var key = (byte) (i + 1);
            parameters.Add(key, data[i]);
        }

        // Sent unreliably on channelId, with the same 1..n argument keys.
        Instance.SendOperation(code, parameters, false, channelId);
    }

    public static void SendOperation(OperationCode code, Dictionary<byte, object> dic)
    {
        if (StatusCode != StatusCode.Connect)
        {
            Debug.LogFormat("network not ready, can't send {0}", code.ToString());
            return;
        }

        // dic is sent unchanged, reliably on channel 0.
        Instance.SendOperation(code, dic, true, 0);
    }

    /// <summary>
    /// Single exit point for all the static senders.
    /// </summary>
    void SendOperation(OperationCode operationCode, Dictionary<byte, object> parameter, bool sendReliable,
        byte channelId)
    {
        SendOptions sendOptions = new SendOptions();
        sendOptions.Channel = channelId;
        sendOptions.Reliability = sendReliable;
        peer.SendOperation((byte) operationCode, parameter, sendOptions);
    }

    public void Connect(string url)
    {
        _serverUrl = url;
        // While connected, the call only updates the stored url.
        if (StatusCode != StatusCode.Connect )
        {
            Debug.LogFormat("network status is {0},Connect to {1}",StatusCode,_serverUrl);
            peer.Connect(_serverUrl, "");
        }
    }

    public void ReConnect()
    {
        Connect(_serverUrl);
    }

    public void Disconnect()
    {
        peer.Disconnect();
    }

    public void DebugReturn(DebugLevel level, string message)
    {
    }

    private void OnMmo_调试信息(EventData response)
    {
    }

    public void OnEvent(EventData eventData)
    {
        if (eventData.Code == (byte) EventCode.SubEvent)
        {
            SubEventCode code = (SubEventCode) eventData.Parameters[(byte) ParameterCode.Code];
        }

        SendEventMessage((EventCode) eventData.Code, eventData);
    }

    /// <summary>
    /// Listeners receive every response, failures included. Only afterwards is a non-Ok return code
    /// logged with the server's debug message.
    /// </summary>
    public void OnOperationResponse(OperationResponse operationResponse)
    {
        SendResponseMessage((OperationCode) operationResponse.OperationCode, operationResponse);
        if (operationResponse.ReturnCode != (short) ReturnCode.Ok)
        {
            Debug.LogFormat("return code = {0},message = {1}", operationResponse.ReturnCode,
                operationResponse.DebugMessage);
        }
    }

    /// <summary>
    /// The static StatusCode is updated first, so code reached through GameManager already sees the
    /// new value in the send helpers.
    /// </summary>
    public virtual void OnStatusChanged(StatusCode statusCode)
    {
        Debug.LogFormat("NetworkFactory OnStatusChanged to {0}", statusCode);

        StatusCode = statusCode;
        BaseViewModel<游戏登录视图>.Instance.网络状态 = statusCode.ToString();
        GameManager.Instance.OnNetworkStatusChanged(StatusCode);
    }

    protected void registerTypes()
    {
        registType<CreatureAttribute>(HopeProtocol.CustomTypeCodes.CreatureAttribute);
        PhotonPeer.RegisterType(typeof(ObjectId), (byte) HopeProtocol.CustomTypeCodes.ObjectId,
            HopeProtocol.SerializeObjectId, HopeProtocol.DeserializeObjectId);
        PhotonPeer.RegisterType(typeof(BattleUnitId), (byte) HopeProtocol.CustomTypeCodes.BattleUnitId,
            CustomProtocol.SerializeBattleUnitId, CustomProtocol.DeserializeBattleUnitId);
        PhotonPeer.RegisterType(typeof(IntItem), (byte) HopeProtocol.CustomTypeCodes.Gain,
            CustomProtocol.SerializeGain, CustomProtocol.DeserializeGain);
        PhotonPeer.RegisterType(typeof(ByteItem), (byte) HopeProtocol.CustomTypeCodes.Spell,
            CustomProtocol.SerializeSpell, CustomProtocol.DeserializeSpell);
        PhotonPeer.RegisterType(typeof(DateTime), (byte) HopeProtocol.CustomTypeCodes.DateTime,
            CustomProtocol.SerializeDateTime, CustomProtocol.DeserializeDateTime);
        PhotonPeer.RegisterType(typeof(IntIntItem), (byte) HopeProtocol.CustomTypeCodes.IntInt,
            CustomProtocol.SerializeIntInt, CustomProtocol.DeserializeIntInt);
    }

    /// <summary>
    /// Registers T under the same code with HopeProtocol and with Photon, using
    /// FastSerializer&lt;T&gt; in both directions.
    /// </summary>
    public static void registType<T>(HopeProtocol.CustomTypeCodes code)
    {
        HopeProtocol.registType<T>(code);
        PhotonPeer.RegisterType(typeof(T), (byte) code,
            FastSerializer<T>.Serialize, FastSerializer<T>.Deserialize);
    }

    /// <summary>
    /// A null callback is logged and ignored. A code's list is created on first use, and adding one
    /// callback twice makes it run twice per message; the other Add methods follow the same rules.
    /// </summary>
    public static void AddResponseListener(OperationCode code, ResponseDelegate callback)
    {
        if (callback == null)
        {
            Debug.LogError("Failed to add listener because the given callback is null!");
            return;
        }

        if (!OperationHandlers.ContainsKey(code))
        {
            OperationHandlers.Add(code, new List<ResponseDelegate>());
        }

        OperationHandlers[code].Add(callback);
    }


    public static void AddEventListener(EventCode code, EventDelegate callback)
    {
        if (callback == null)
        {
            Debug.LogError("Failed to add listener because the given callback is null!");
            return;
        }

        if (!EventHandlers.ContainsKey(code))
        {
            EventHandlers.Add(code, new List<EventDelegate>());
        }

        EventHandlers[code].Add(callback);
    }

    public static void AddSubEventListener(SubEventCode code, EventDelegate callback)
    {
        if (callback == null)
        {
            Debug.LogError("Failed to add listener because the given callback is null!");
            return;
        }

        if (!SubEventHandlers.ContainsKey(code))
        {
            SubEventHandlers.Add(code, new List<EventDelegate>());
        }

        SubEventHandlers[code].Add(callback);
    }

    /// <summary>
    /// Removes only the first entry with the same method and target, so a callback added twice
    /// needs two removals. Unknown codes and unregistered callbacks are ignored.
    /// </summary>
    public static void RemoveResponseListener(OperationCode code, ResponseDelegate callback)
    {
        if (!OperationHandlers.ContainsKey(code))
            return;

        var list = OperationHandlers[code];
        var index = list.FindIndex(x => x.Method == callback.Method && x.Target == callback.Target);
        if (index == -1)
            return;

        list.RemoveAt(index);
    }

    public static void RemoveEventListener(EventCode code, EventDelegate callback)
    {
        if (!EventHandlers.ContainsKey(code))
            return;

        var list = EventHandlers[code];
        var index = list.FindIndex(x => x.Method == callback.Method && x.Target == callback.Target);
        if (index == -1)
        {
            return;
        }

        list.RemoveAt(index);
    }

    public static void RemoveSubEventListener(SubEventCode code, EventDelegate callback)
    {
        if (!SubEventHandlers.ContainsKey(code))
            return;

        var list = SubEventHandlers[code];
        var index = list.FindIndex(x => x.Method == callback.Method && x.Target == callback.Target);
        if (index == -1)
            return;

        list.RemoveAt(index);
    }


    /// <summary>
    /// ToArray snapshots the list, so a handler can add or remove listeners during dispatch without
    /// breaking the loop. Codes with no list are ignored.
    /// </summary>
    private static void SendResponseMessage(OperationCode code, OperationResponse response)
    {
        if (!OperationHandlers.ContainsKey(code))
            return;

        foreach (var callback in OperationHandlers[code].ToArray())
        {
            callback.Invoke(response);
        }
    }

    private static void SendEventMessage(EventCode code, EventData eventData)
    {
        if (!EventHandlers.ContainsKey(code))
            return;
        foreach (var callback in EventHandlers[code].ToArray())
        {
            callback.Invoke(eventData);
        }
    }

    protected static void SendEntityEventMessage(SubEventCode code, EventData data)
    {
        if (!SubEventHandlers.ContainsKey(code))
            return;

        foreach (var callback in SubEventHandlers[code].ToArray())
        {
            callback.Invoke(data);
        }
    }


    /// <summary>
    /// SendHttpPost serializes this into the body shape {"data":{"attributes":{...}}}.
    /// </summary>
    public class DiscuzRequestObject
    {
        public class Data
        {
            public Dictionary<string, string> attributes;
        }

        public Data data;
    }

    /// <summary>
    /// Must be run with StartCoroutine. Example: route "orders" with {name: x} posts
    /// {"data":{"attributes":{"name":"x"}}} as UTF-8 JSON to JavaManager.ApiHost + "/api/orders".
    /// The request is disposed when the coroutine ends.
    /// </summary>
    public static IEnumerator SendHttpPost(string route, string defaultErrorMessage, Dictionary<string, string> data,
        Action<string> callback)
    {
        DiscuzRequestObject discuzRequestObject = new DiscuzRequestObject();
        discuzRequestObject.data = new DiscuzRequestObject.Data();
        discuzRequestObject.data.attributes = data;

        var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(discuzRequestObject));
        var url = JavaManager.ApiHost + "/api/" + route;
        Debug.LogFormat("post url=" + url);
        using var webRequest = new UnityWebRequest(url, "POST");
        webRequest.uploadHandler = new UploadHandlerRaw(body);
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        webRequest.SetRequestHeader("Content-Type", "application/json");
        yield return webRequest.SendWebRequest();
        PostRequest(webRequest, defaultErrorMessage, callback);
    }

    /// <summary>
    /// Unlike SendHttpPost, route is used as the whole URL, with no host or prefix added.
    /// </summary>
    public static IEnumerator SendHttpGet(string route, string defaultErrorMessage,
        Action<string> callback)
    {
        Debug.LogFormat("Get URL: " + route);
        using var webRequest = UnityWebRequest.Get(route);
        yield return webRequest.SendWebRequest();
        PostRequest(webRequest, defaultErrorMessage, callback);
    }

    /// <summary>
    /// callback gets the body only on success. On failure, errorCallBack (when given) gets the body
    /// first. A 422 body is then read as Error422Response, and each detail string is logged and
    /// shown through 小提示视图.ShowMessage.
    /// </summary>
    public static void PostRequest(UnityWebRequest webRequest, string defaultErrorMessage, Action<string> callback,
        Action<string> errorCallBack = null)
    {
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            if (errorCallBack != null)
            {
                errorCallBack(webRequest.downloadHandler.text);
            }

            if (webRequest.responseCode == 422)
            {
                var errorStr = webRequest.downloadHandler.text;
                var settings = new JsonSerializerSettings();
                settings.NullValueHandling = NullValueHandling.Ignore; //ignore null when serializing/deserializing
                settings.MissingMemberHandling = MissingMemberHandling.Ignore;
                var response = JsonConvert.DeserializeObject<Error422Response>(errorStr, settings);
                foreach (var e in response.errors)
                {
                    Debug.LogErrorFormat("code={0}", e.code);
                    foreach (var d in e.detail)
                    {
                        Debug.LogErrorFormat("detail={0}", d);
                        小提示视图.ShowMessage(d);
                    }
                }

                return;
            }

            // Non-422 failures are parsed as ErrorResponse. An empty or non-JSON body ends in the
            // catch, which logs the url, error text and response code.
            var content = webRequest.downloadHandler.text;
            try
            {
                var errors = JsonConvert.DeserializeObject<ErrorResponse>(content);
                foreach (var error in errors.errors)
                {
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("未知错误:{0},{1},{2}", webRequest.url, webRequest.error, webRequest.responseCode);
            }
        }
        else
        {
            if (callback != null)
            {
                callback(webRequest.downloadHandler.text);
            }
        }
    }


    /// <summary>
    /// Shape for deserializing an order reply with Newtonsoft.Json; field names are matched against
    /// the JSON keys.
    /// </summary>
    public class OrderResponse
    {
        public class Data
        {
            public string type;
            public string id;
            public Attribute attributes;
        }

        public class Attribute
        {
            public string order_sn;
            public int amount;
            public byte status;
            public byte game_status;
            public byte item_id;

            public string prepay_id;
            public string package;
            public string noncestr;
            public string timestamp;
            public string sign;
        }

        public Data data;
    }

    /// <summary>
    /// Error shape read by PostRequest for failures other than 422.
    /// </summary>
    public class ErrorResponse
    {
        public class Error
        {
            public int status;
            public string code;
        }

        public Error[] errors;
    }

    /// <summary>
    /// Blocks the calling thread until the whole response is read. It returns true only on HTTP
    /// 200, with content holding the body.
    /// </summary>
    public static bool SendGet(string url, out string content, string token = "")
    {
        HttpWebResponse response;
        var request = (HttpWebRequest) WebRequest.Create(url);
        request.Method = "GET";
        request.ContentType = "application/json";
        request.Accept = "application/json";
        if (!string.IsNullOrEmpty(token))
        {
            request.Headers.Add("Authorization", "Bearer " + token);
        }

        try
        {
            response = (HttpWebResponse) request.GetResponse();
        }
        catch (WebException ex)
        {
            response = (HttpWebResponse) ex.Response;
        }

        if (response == null)
        {
            content = "HTTP请求失败";
            return false;
        }

        var stream = response.GetResponseStream();
        content = string.Empty;
        using (var sr = new StreamReader(stream, Encoding.UTF8))
            content = sr.ReadToEnd();
        stream.Close();
        if (response.StatusCode == HttpStatusCode.OK) return true;

        // For a non-200 reply, content ends as the code of the last error: errors
        // [{code:"a"},{code:"b"}] gives "b". An empty errors array leaves the raw body, and
        // unparsable JSON gives the fixed failure text.
        try
        {
            var errors = JsonConvert.DeserializeObject<HttpErrorResponse>(content);
            foreach (var e in errors.errors)
            {
                content = e.code;
            }
        }
        catch (Exception e)
        {
            content = "HTTP请求失败";
        }

        return false;
    }
}
