/*
 * Turns a UIButton click into a server OperationEvent: the inspector string Code is parsed by name
 * and sent with no arguments through NetworkFactory.SendOperationEvent. Awake adds the click
 * behaviour, and OnDestroy removes its listeners and the behaviour.
 */
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Components;
using Hope.Common.Code;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class SubOperationSender : MonoBehaviour
{
    public string Code;

    private UIButton _button;
    private UIBehaviour _uiBehaviour;

    private void Awake()
    {
        _button = GetComponent<UIButton>();
        if (_button == null)
        {
            Debug.LogErrorFormat("SubOperationSender 按钮不存在 {0}", gameObject.name);
            return;
        }

        _uiBehaviour = _button.behaviours.AddBehaviour(UIBehaviour.Name.Click);
        _uiBehaviour.Event.AddListener(OnButtonClick);
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        _uiBehaviour.Event.RemoveAllListeners();
        _button.RemoveBehaviour(UIBehaviour.Name.Click);
    }

    private void OnButtonClick()
    {
        // Enum.Parse throws ArgumentException when Code names no OperationEventCode member, so
        // such a click sends nothing.
        var code = (OperationEventCode) System.Enum.Parse(typeof(OperationEventCode), Code);
        Debug.LogFormat("send sub operation {0}", code);
        NetworkFactory.SendOperationEvent(code);
    }
}
