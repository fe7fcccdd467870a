/*
 * Shows a short tip in the Doozy page that OnStart looks up. The text comes either from the static
 * ShowMessage or ShowTips, which both go through the singleton Instance, or from the server's
 * OpenTipsEvent, whose parameter 1 carries it. Accept hides the page again. Both static helpers
 * need OnStart to have run first, so that View is set.
 */
using Peppermint.DataBinding;


using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Hope.Common.Code;
using ExitGames.Client.Photon;

/// <summary>
/// 消息提示
/// </summary>
public class 小提示视图 : BaseViewModel<小提示视图>
{
    #region 消息提示的代码

    /// <summary>
    /// 默认显示的文字
    /// </summary>
    string _message = "点击屏幕继续";

    /// <summary>
    /// 显示的文字
    /// </summary>
    public string Message
    {
        get
        {
            return _message;
        }
        set
        {
            this.SetProperty(ref _message, value, "Message");
        }
    }

    private Doozy.Runtime.UIManager.Containers.UIView View;

    private void OnEnable()
    {
        NetworkFactory.AddEventListener(EventCode.OpenTipsEvent, OnOpenTipsEvent);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveEventListener(EventCode.OpenTipsEvent, OnOpenTipsEvent);
    }

    /// <summary>
    /// 显示消息
    /// </summary>
    ///
    /// <param name="message">消息内容</param>
    public static void ShowMessage(string message)
    {
        小提示视图.Instance.Message = message;
        // InstantShow opens the tip right away, and Accept later closes it with Hide.
        小提示视图.Instance.View.InstantShow();
    }

    void OnOpenTipsEvent(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out string tipsString);
        // The server text replaces the default prompt and stays until another tip overwrites it.
        Message = tipsString;
        View.InstantShow();
    }


    public static void ShowTips(string str)
    {
        小提示视图.Instance.Message = str;
        小提示视图.Instance.View.InstantShow();
    }


    #endregion
    protected override void OnStart()
    {
        View = Doozy.Runtime.UIManager.Containers.UIView.database.FirstOrDefault(p => p.Id.Category == "功能页面" && p.Id.Name == "小提示");
        if (View == null)
        {
            Debug.LogErrorFormat("小提示视图页面丢失");
        }
    }

    public void Accept()
    {
        View.Hide();
        Debug.LogFormat("你点击了接受按钮");
    }
}
