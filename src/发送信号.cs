/*
 * Sends a Doozy signal on a button click, gated by level. Awake adds a click behaviour to the
 * required UIButton, and each click checks 等级 on the 顶部角色信息视图 view model against 最低等级.
 */
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Components;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class 发送信号 : MonoBehaviour
{
    public string 信号分类;
    public string 信号名字;
    public int 最低等级;
    private UIButton _button;


    private void Awake()
    {
        _button = GetComponent<UIButton>();
        if (_button == null)
        {
            Debug.LogErrorFormat("帮助中心 按钮不存在 {0}", gameObject.name);
            return;
        }

        var uiBehaviour = _button.behaviours.AddBehaviour(UIBehaviour.Name.Click);
        uiBehaviour.Event.AddListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
        // With no view model yet, the same level message is shown, so the signal is never sent
        // before it exists.
        if (BaseViewModel<顶部角色信息视图>.Instance == null)
        {
            小提示视图.ShowMessage(string.Format("{0}级后开启", 最低等级));
            return;
        }
        if (BaseViewModel<顶部角色信息视图>.Instance.等级 < 最低等级)
        {
            小提示视图.ShowMessage(string.Format("{0}级后开启", 最低等级));
            return;
        }
        
        // Example: with 最低等级 5, 等级 4 shows the message and 等级 5 sends.
        Signal.Send(信号分类, 信号名字);
    }
}
