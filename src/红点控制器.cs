/*
 * Shows RedItem until its button is clicked once, remembering the click in PlayerPrefs under "红点"
 * plus RedItem's name.
 */
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Components;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class 红点控制器 : MonoBehaviour
{
    public GameObject RedItem;

    private UIButton _button;


    private void Awake()
    {
        _button = GetComponent<UIButton>();
        if (_button == null)
        {
            Debug.LogErrorFormat("ReadSystemConfigButton 按钮不存在 {0}", gameObject.name);
            return;
        }

        var behaviour = _button.behaviours.AddBehaviour(UIBehaviour.Name.Click);
        behaviour.Event.AddListener(OnButtonClick);
        // A stored value of 1 hides it from then on; any other value, including the default 0,
        // shows it. Objects whose RedItem names match share one flag.
        if (PlayerPrefs.GetInt("红点" + RedItem.name, 0) == 1)
        {
            RedItem.SetActive(false);
        }
        else
        {
            RedItem.SetActive(true);
        }
    }

    private void OnButtonClick()
    {
        PlayerPrefs.SetInt("红点" + RedItem.name, 1);
        RedItem.SetActive(false);
    }
}
