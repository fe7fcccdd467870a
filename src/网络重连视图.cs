/*
 * Shows a reconnect panel and drives reconnection while a game is running. It tears the connection
 * down when the 功能/退出游戏 signal fires. A coroutine started in OnStart polls
 * NetworkFactory.StatusCode every second. OnSignal clears GameManager.GameStarted before
 * disconnecting, which stops the poll from reconnecting after a deliberate exit.
 */
using System.Collections;
using Doozy.Runtime.Signals;
using System.Collections.Generic;
using System.Linq;
using Doozy.Runtime.UIManager.Containers;
using UnityEngine;

public class 网络重连视图 : BaseViewModel<网络重连视图>
{
    private UIView View;
    private SignalReceiver m_SignalReceiver;
    private SignalStream m_SignalStream;
    
    public static int AutoConnectAmount = 0;
    /// <summary>
    /// The stream and receiver are created here because Unity runs Awake before OnEnable, which
    /// connects them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        //断开按钮被点击  ---> 显示断开提示界面 ---> 用户确认 ---> (回到登录界面,从头开始) 
        m_SignalStream = SignalStream.Get("功能", "退出游戏");
        m_SignalReceiver = new SignalReceiver().SetOnSignalCallback(OnSignal);
    }

    protected override void OnStart()
    {
        View = UIContainerComponent<UIView>.database.FirstOrDefault(
            p => (p.Id.Category == "功能页面" && p.Id.Name == "网络重连"));
        if (View == null){
            Debug.LogErrorFormat("网络重连视图页面丢失", new object[0]);
        }
        StartCoroutine(CheckNetwork());
    }

    private void OnSignal(Signal signal)
    {
        GameManager.GameStarted = false;
        //网络工厂断开连接
        NetworkFactory.Instance.Disconnect();
        
        View.InstantHide();
        Debug.LogFormat("退出游戏", new object[0]);
    }
    void OnEnable()
    {
        m_SignalStream.ConnectReceiver(m_SignalReceiver);
    }
    void OnDisable()
    {
        m_SignalStream.DisconnectReceiver(m_SignalReceiver);
    }
    
    IEnumerator CheckNetwork()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            // Counts poll ticks across all instances, since the field is static. It grows every
            // second whether or not a reconnect is tried.
            AutoConnectAmount++;
            switch (NetworkFactory.StatusCode)
            {
                case ExitGames.Client.Photon.StatusCode.Connect:
                    //连接上了就隐藏UI
                    if (View.isVisible)
                    {
                        View.InstantHide();
                    }
                    break;
                // Any status other than Connect ends up here. Outside a game, continue starts the
                // next pass, which waits another second without reconnecting.
                default:
                    //尝试重连
                    if(!GameManager.GameStarted)
                        continue;
                    Debug.LogFormat("尝试重连：" + NetworkFactory.StatusCode,new object[0]);
                    View.InstantShow();
                    NetworkFactory.Instance.ReConnect();
                    // The extra wait spaces reconnect attempts about two seconds apart.
                    yield return new WaitForSeconds(1f);
                    break;
            }
        }
    }

    public void OnEnterGame()
    {
        if (View.isVisible)
        {
            View.InstantHide();    
        }
    }
}
