/*
 * Runs the alert dialog. A server OpenAlertPanelEvent (message under key 1, title under key 2, QQ
 * flag under key 3) or a direct call to Show fills the text and then shows the Doozy view found in
 * OnStart. Accept only hides the view.
 */
using Doozy.Runtime.UIManager.Containers;
using Hope.Common.Code;
using Peppermint.DataBinding;
using System.Linq;
using UnityEngine;

public class 提示框视图 : BaseViewModel<提示框视图>
{
    UIView View;

    /// <summary>
    /// Default text shown until a message is set.
    /// </summary>
    private string _message = "确认吗?";
    private string _title;
    private bool _showQQ;
    private ICommand _acceptCommand;

    void OnEnable()
    {
        // Listens with AddEventListener on a top-level event code, unlike the sub-event listeners
        // of the list views.
        NetworkFactory.AddEventListener(EventCode.OpenAlertPanelEvent, OnOpenAlertPanelEvent);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveEventListener(EventCode.OpenAlertPanelEvent, OnOpenAlertPanelEvent);
    }

    private void OnOpenAlertPanelEvent(ExitGames.Client.Photon.EventData response)
    {
        var data = response.Parameters;

        GameUtils.TryReadDic(data, 1, out string message);
        GameUtils.TryReadDic(data, 2, out string title);
        GameUtils.TryReadDic(data, 3, out bool isShowQQ);
        ShowQQ = isShowQQ;
        // Clearing Title first makes the next assignment a change even when the title repeats, so
        // bindings that notify only on change still refresh.
        Title = "";
        Message = message;
        Title = title;
        View.Show();
    }

    protected override void OnStart()
    {
        View = UIContainerComponent<UIView>.database.FirstOrDefault(p => (p.Id.Category == "功能页面" && p.Id.Name == "提示框"));
        if (View == null)
        {
            Debug.LogErrorFormat("提示框视图页面丢失");
        }

        AcceptCommand = new DelegateCommand(Accept);
    }

    public void Accept()
    {
        View.Hide();
        Debug.LogFormat("你点击了接受按钮");
    }

    /// <summary>
    /// Show leaves ShowQQ as the last server event set it.
    /// </summary>
    public void Show(string title, string message)
    {
        Title = "";
        Message = message;
        Title = title;
        View.Show();
    }

    public string Message
    {
        get => _message;
        set => SetProperty(ref _message, value);
    }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public bool ShowQQ
    {
        get => _showQQ;
        set => SetProperty(ref _showQQ, value);
    }

    public ICommand AcceptCommand
    {
        get => _acceptCommand;
        set => SetProperty(ref _acceptCommand, value);
    }
}
