/*
 * Drives the detail popup for one skill. At start it finds its Doozy UIView by category and name,
 * and it shows that view only when a 洪荒_技能详情 sub-event arrives, after copying the reply's fields
 * into bindable properties and rebuilding the attribute list. Every button sends the Id stored
 * from the latest reply, so the buttons act on the skill shown most recently. Equip and unequip
 * hide the popup before sending; upgrade and reset leave it open. The handler is registered only
 * while the component is enabled.
 */
using Doozy.Runtime.UIManager.Containers;
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class 技能详情视图 : BaseViewModel<技能详情视图>
{
    /// <summary>
    /// Found once in OnStart; if no view matches, it stays null and the failure is only logged.
    /// </summary>
    private UIView _view;
    /// <summary>
    /// Set from key 0 of the latest detail reply, and sent by every button command.
    /// </summary>
    public ObjectId Id;
    private Color _颜色;
    private int _消耗元宝;
    private int _消耗银币;
    private int _消耗灵石;
    private string _描述;
    private string _分类;
    private string _名字;
    private int _等级;
    private bool _是否已装备;

    /// <summary>
    /// Uses the row type from 人物界面视图, filled from the list under key 9: a name string from key 1
    /// and a value string from key 2 per entry.
    /// </summary>
    public ObservableList<人物界面视图.GainItemViewModel> 属性列表 { get; } = new ObservableList<人物界面视图.GainItemViewModel>();

    private ICommand _升级按钮;
    private ICommand _卸下按钮;
    private int _消耗;
    private ICommand _装备按钮;

    protected override void OnStart()
    {
        // FirstOrDefault returns null when no registered UIView has this category and name.
        _view = UIContainerComponent<UIView>.database.FirstOrDefault(p => (p.Id.Category == "详情页" && p.Id.Name == "技能详情"));
        if (_view == null)
        {
            Debug.LogErrorFormat("{0}页面丢失", GetType().Name);
        }

        // Each command is created once, and its handler reads Id when clicked, so it always
        // follows the latest reply.
        卸下按钮 = new DelegateCommand(On卸下按钮);
        装备按钮 = new DelegateCommand(On装备按钮);
        升级按钮 = new DelegateCommand(On升级按钮);
        关闭按钮 = new DelegateCommand(On关闭按钮);
        重置按钮 = new DelegateCommand(On重置按钮);
    }

    private void On重置按钮()
    {
        // Sends a raw numeric opcode with the current Id and keeps the popup open.
        NetworkFactory.SendOperationEvent((short)9078, new object[] { Id });
    }

    private void On装备按钮()
    {
        // The popup hides before activation is sent, so it closes whether or not the server
        // accepts.
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_激活技能, new object[] { Id });
    }

    private void On卸下按钮()
    {
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_去除技能, new object[] { Id });
    }

    private void On升级按钮()
    {
        // Upgrading keeps the popup open; if a new detail reply arrives, it overwrites the fields
        // in place.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_技能升级, new object[] { Id });
    }

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_技能详情, On详情);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_技能详情, On详情);
    }

    private void On关闭按钮()
    {
        _view.Hide();
    }

    private void On详情(ExitGames.Client.Photon.EventData response)
    {
        // The read results are not checked, so each local keeps whatever TryReadDic left in it.
        GameUtils.TryReadDic(response.Parameters, 3, out string 名字);
        GameUtils.TryReadDic(response.Parameters, 2, out string 分类);
        GameUtils.TryReadDic(response.Parameters, 10, out string 描述);
        GameUtils.TryReadDic(response.Parameters, 4, out int 等级);
        GameUtils.TryReadDic(response.Parameters, 13, out bool 是否已装备);
        GameUtils.TryReadDic(response.Parameters, 7, out QualityTypeCode 品质);
        GameUtils.TryReadDic(response.Parameters, 0, out ObjectId id);
        GameUtils.TryReadDic(response.Parameters, 22, out int 消耗元宝);
        GameUtils.TryReadDic(response.Parameters, 23, out int 消耗银币);
        GameUtils.TryReadDic(response.Parameters, 24, out int 消耗灵石);
        // Values are assigned through the properties so that each changed value raises a binding
        // notification.
        this.消耗元宝 = 消耗元宝;
        this.消耗银币 = 消耗银币;
        this.消耗灵石 = 消耗灵石;
        Id = id;
        this.名字 = 名字;
        this.分类 = 分类;
        this.等级 = 等级;
        this.是否已装备 = 是否已装备;
        this.描述 = 描述;
        颜色 = GameUtils.ToQualityColor(品质);
        // The list is cleared before refilling, so attributes from a previously shown skill never
        // remain; with no key 9 it stays empty.
        属性列表.Clear();
        if (GameUtils.TryReadDic(response.Parameters, 9, out IList baseInfos))
        {
            foreach (Dictionary<byte, object> attribute in baseInfos)
            {
                GameUtils.TryReadDic(attribute, 1, out string name);
                GameUtils.TryReadDic(attribute, 2, out string value);
                属性列表.Add(new 人物界面视图.GainItemViewModel
                {
                    Name = name,
                    GainValue = value
                });
            }
        }

        // Show is called last, after every field and the list are filled, so the popup opens with
        // the new data.
        _view.Show();
    }

    public Color 颜色
    {
        get => _颜色;
        set => SetProperty(ref _颜色, value);
    }

    public int 消耗元宝
    {
        get => _消耗元宝;
        set => SetProperty(ref _消耗元宝, value);
    }

    public int 消耗银币
    {
        get => _消耗银币;
        set => SetProperty(ref _消耗银币, value);
    }

    public int 消耗灵石
    {
        get => _消耗灵石;
        set => SetProperty(ref _消耗灵石, value);
    }

    public string 描述
    {
        get => _描述;
        set => SetProperty(ref _描述, value);
    }

    public string 分类
    {
        get => _分类;
        set => SetProperty(ref _分类, value);
    }

    public string 名字
    {
        get => _名字;
        set => SetProperty(ref _名字, value);
    }

    public int 等级
    {
        get => _等级;
        set => SetProperty(ref _等级, value);
    }

    public bool 是否已装备
    {
        get => _是否已装备;
        set => SetProperty(ref _是否已装备, value);
    }

    public ICommand 升级按钮
    {
        get => _升级按钮;
        set => SetProperty(ref _升级按钮, value);
    }

    public ICommand 卸下按钮
    {
        get => _卸下按钮;
        set => SetProperty(ref _卸下按钮, value);
    }

    public int 消耗
    {
        get => _消耗;
        set => SetProperty(ref _消耗, value);
    }

    public ICommand 装备按钮
    {
        get => _装备按钮;
        set => SetProperty(ref _装备按钮, value);
    }
}
