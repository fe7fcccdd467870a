/*
 * Builds the battle report text from the message history that 战斗视图 keeps in its static
 * MessageCache. Each time the view starts showing, the text and the count are rebuilt from a
 * snapshot of the cache. One frame later, the scroll view is moved to the bottom.
 */
using Peppermint.DataBinding;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Hope.Common.Code;
using ExitGames.Client.Photon;


/// <summary>
/// 战报详情视图
/// </summary>
public class 战报详情视图 : BaseViewModel<战报详情视图>
{
    /// <summary>
    /// 战报按钮
    /// </summary>
    private ICommand _战报按钮;

    private Doozy.Runtime.UIManager.Containers.UIView _view;
    private ICommand _隐藏战报按钮;
    private string _战报内容;
    private int _战报数量;
    private bool _显示战报;
    private ScrollRect messageScrollView;
    protected override void OnStart()
    {
 
    }
    public override void OnShowStart()
    {    
        战报内容  = "";
        // ToArray takes a snapshot, so the loop works over a fixed set of messages.
        var list = 战斗视图.MessageCache.ToArray();
        foreach (var msg in list)
        {
            // A "战斗开始" entry is wrapped in brackets and an orange rich-text tag, with no line
            // break after it, so the next message continues on the same line. Every other message
            // ends with a newline.
            if (msg == "战斗开始")
                战报内容 = 战报内容 + "<color=orange>【" + msg + "】</color>";
            else
                战报内容 = 战报内容 + msg + "\n";
        }
        战报数量 = 战斗视图.MessageCache.Count;


        StartCoroutine(ScrollDown());


    }


    public ScrollRect MessageScrollView { get => messageScrollView; set => messageScrollView = value; }
    IEnumerator ScrollDown()
    {
        // Waiting until the end of the frame lets the layout take in the new text first. A
        // verticalNormalizedPosition of 0 is the bottom. MessageScrollView is assigned from
        // outside, and this step is skipped while it is null.
        yield return new WaitForEndOfFrame();
        if (MessageScrollView != null)
        {
            MessageScrollView.verticalNormalizedPosition = 0;
        }
    }


    /// <summary>
    /// 战报按钮
    /// </summary>
    public ICommand 战报按钮
    {
        get
        {
            return _战报按钮;
        }

        set
        {
            this.SetProperty(ref _战报按钮, value, "战报按钮");
        }
    }

    public ICommand 隐藏战报按钮
    {
        get
        {
            return _隐藏战报按钮;
        }

        set
        {
            this.SetProperty(ref _隐藏战报按钮, value, "隐藏战报按钮");
        }
    }

    public string 战报内容
    {
        get
        {
            return _战报内容;
        }

        set
        {
            this.SetProperty(ref _战报内容, value, "战报内容");
        }
    }

    public int 战报数量
    {
        get
        {
            return _战报数量;
        }

        set
        {
            this.SetProperty(ref _战报数量, value, "战报数量");
        }
    }

    public bool 显示战报
    {
        get
        {
            return _显示战报;
        }

        set
        {
            this.SetProperty(ref _显示战报, value, "显示战报");
        }
    }
}
