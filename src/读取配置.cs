/*
 * Turns a UIButton click into a configuration download. Awake attaches a pointer-click listener,
 * and the click starts a coroutine that requests Url with Id appended. The reply is deserialized
 * as an AnnouncementObject, and its title and content are shown in the 提示框视图 dialog.
 */
using System.Collections;
using System.Collections.Generic;
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Components;
using Hope.Common.Protocol;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;


/// <summary>
/// RequireComponent makes Unity add a UIButton together with this script, so GetComponent in Awake
/// normally finds one.
/// </summary>
[RequireComponent(typeof(UIButton))]
public class 读取配置 : MonoBehaviour
{
    public int Id;
    public string Url = "https://www.config-server.example/api/config/read?id=";
    private UIButton _button;
    private void Awake()
    {
        _button = GetComponent<UIButton>();
        if (_button == null)
        {
            Debug.LogErrorFormat(
                "ReadSystemConfigButton 按钮不存在 {0}", this.gameObject.name);
            return;
        }

        _button
            .behaviours
            .AddBehaviour(UIBehaviour.Name.PointerClick)
            .Event
            .AddListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
        StartCoroutine(LoadConfig());
    }

    private IEnumerator LoadConfig()
    {
        // Id is appended as text, so Id 12 makes the query end in id=12.
        var url = Url + Id;
        // using var disposes the request when the coroutine ends, on both the error and success
        // paths.
        using var webRequest = UnityWebRequest.Get(url);
        yield return webRequest.SendWebRequest();

        // Network or HTTP failures end the coroutine without showing anything.
        if (webRequest.isHttpError || webRequest.isNetworkError)
            yield break;

        var ao = JsonConvert.DeserializeObject<AnnouncementObject>(webRequest.downloadHandler.text);
        // A body that deserializes to null, such as the JSON literal null, shows a 配置错误 message
        // containing the Id instead.
        if (ao != null)
        {
            提示框视图.Instance.Show(ao.title, ao.content);
        }
        else
        {
            提示框视图.Instance.Show("读取配置", string.Format("配置错误({0})", Id));

        }
    }
}
