/*
 * Hooks a click handler onto the UIButton that RequireComponent places on the same object, when
 * the object wakes.
 */
using ExitGames.Client.Photon;
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Components;
using Hope.Common.Code;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(UIButton))]
public class GraphNodeLoader : MonoBehaviour
{
    public string 分类;
    public string 名字;
    UIButton _button;

    void Awake()
    {
        _button = GetComponent<UIButton>();
        // If the button is still missing, this logs the object's name and skips adding the
        // listener.
        if (_button == null)
        {
            Debug.LogErrorFormat($"帮助中心 按钮不存在 {gameObject.name}");
            return;
        }

        // Adds the listener through the button's pointer-click behaviour, so clicks reach
        // OnButtonClick.
        _button.behaviours.AddBehaviour(UIBehaviour.Name.PointerClick).Event.AddListener(OnButtonClick);
    }

    void OnButtonClick()
    {
    }
}
