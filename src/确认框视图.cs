/*
 * Shows a modal confirm panel with a title and message, and routes the player's answer. The panel
 * opens from code through OpenConfirm, which may register an accept callback, or from the
 * OpenConfirmPanelEvent network event, which passes no callback. Accept runs the registered
 * callback if there is one and otherwise sends BlockChat true. Refuse sends BlockChat false
 * whatever callback is set. OnStart must have found the UIView before any of these run, because
 * each of them shows or hides it.
 */
using System;
using System.Linq;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 确认框视图 : BaseViewModel<确认框视图>
{
    private UIView View;
    /// <summary>
    /// Set by each OpenConfirm call and not cleared by Accept or Refuse, so it stays in place until
    /// the next OpenConfirm replaces it.
    /// </summary>
    public Action ClientAcceptAction;
    public string Message {
        get { return _message; }
        set { this.SetProperty(ref this._message, value); }
    }
    public string Title {
        get { return _title;}
        set { this.SetProperty(ref this._title, value); }
    }
    public ICommand AcceptCommand {
        get { return this._acceptCommand; }
        set { this.SetProperty(ref this._acceptCommand, value); }
    }
    public ICommand RefuseCommand {
        get { return this._refuseCommand; }
        set { this.SetProperty(ref this._refuseCommand, value); }
    }
    private string _message = "确认吗?";
    private string _title;
    private ICommand _acceptCommand;
    private ICommand _refuseCommand;
    
    void OnEnable()
    {
        NetworkFactory.AddEventListener(EventCode.OpenConfirmPanelEvent, OnOpenConfirmPanelEvent);
    }
    void OnDisable()
    {
        NetworkFactory.RemoveEventListener(EventCode.OpenConfirmPanelEvent, OnOpenConfirmPanelEvent);
    }
    protected override void OnStart()
    {
        View = UIContainerComponent<UIView>.database.FirstOrDefault(
            p => (p.Id.Category == "功能页面" && p.Id.Name == "确认框"));
        if (View == null){
            Debug.LogErrorFormat("确认框视图页面丢失", new object[0]);
        }
        
        AcceptCommand = new DelegateCommand(Accept);
        RefuseCommand = new DelegateCommand(Refuse);
    }

    public void Accept()
    {
        View.Hide(true);
        Debug.LogFormat("你点击了接受按钮",new object[0]);
        // A null callback means the panel came from the network event or from OpenConfirm with
        // null, so the answer goes to the server.
        if (ClientAcceptAction == null)
        {
            NetworkFactory.SendOperation(OperationCode.BlockChat, true);
            return;
        }
        //如果有注册客户端回调
        ClientAcceptAction();
    }
    public void Refuse()
    {
        View.Hide(true);
        Debug.LogFormat("你点击了拒绝按钮",new object[0]);
        NetworkFactory.SendOperation(OperationCode.BlockChat, false);
    }

    protected void OnOpenConfirmPanelEvent(ParameterDictionary dic)
    {
        // The return values are ignored. A missing key leaves whatever TryReadDic writes to the
        // out variable, and the panel still opens.
        dic.TryReadDic<string>((byte)ParameterCode.会话_道具名字, out var word);
        dic.TryReadDic<string>((byte)ParameterCode.会话_会话状态, out var title);
        //弹出确认框
        OpenConfirm(title, word, null);
    }
    
    private void OnOpenConfirmPanelEvent(EventData response)
    {
        OnOpenConfirmPanelEvent(response.Parameters);
    }

    public void OpenConfirm(string title, string message, Action action)
    {
        ClientAcceptAction = action;
        Message = message;
        Title = title;
        View.Show();
        //开启确认提醒
    }
    
}
