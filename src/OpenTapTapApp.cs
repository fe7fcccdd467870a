/*
 * Adds a click behaviour to the required UIButton in Awake. Each click passes the inspector-set
 * AppId and AppUrl to JavaManager.Instance.UpdateOtherApp. Without a UIButton, it logs an error
 * and registers nothing.
 */
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Components;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class OpenTapTapApp : MonoBehaviour
{
    public string AppId;
    public string AppUrl;

    private UIButton _button;

    private void Awake()
    {
        _button = GetComponent<UIButton>();
        if (_button == null)
        {
            Debug.LogErrorFormat("OpenTapTapApp 按钮不存在 {0}", gameObject.name);
            return;
        }

        var behaviour = _button.behaviours.AddBehaviour(UIBehaviour.Name.Click);
        behaviour.Event.AddListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
        JavaManager.Instance.UpdateOtherApp(AppId, AppUrl);
    }
}
