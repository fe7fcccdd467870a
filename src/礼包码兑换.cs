/*
 * Sends the text of _Input as the single argument of the OperationEventCode.兑换礼包 operation event.
 */
using Hope.Common.Code;
using UnityEngine;
using UnityEngine.UI;

public class 礼包码兑换 : MonoBehaviour
{
    public InputField _Input;

    public void 兑换礼包()
    {
        Debug.Log("开始兑换:" + _Input.text);
        NetworkFactory.SendOperationEvent(OperationEventCode.兑换礼包, _Input.text);
    }
}
