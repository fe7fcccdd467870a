/*
 * Drives the formation detail popup. OnStart looks up the popup's UIView and builds the button
 * commands, and while the component is enabled it listens for the 洪荒_阵法详情 sub event. Each such
 * event fills the bound properties and the attribute list from the response's byte-keyed
 * parameters, then shows the view. The equip, unequip and upgrade buttons send the stored Id back
 * as operation events, so they act on whichever formation was last shown. Property setters go
 * through SetProperty so that bound UI elements refresh when values change.
 */
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using MongoDB.Bson;
using Newtonsoft.Json;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static 人物界面视图;

public class 阵法详情视图 : BaseViewModel<阵法详情视图>
{
    /// <summary>
    /// Found once in OnStart by category and name; the close, equip and unequip handlers and On详情
    /// all call Hide or Show on it.
    /// </summary>
    private UIView _view;
    /// <summary>
    /// Overwritten by each detail event and sent as the only operation parameter by the equip,
    /// unequip and upgrade buttons.
    /// </summary>
    public ObjectId Id;
    private Color _颜色;
    private int _消耗元宝;
    private int _消耗银币;
    private int _消耗灵石;
    private string _介绍;
    private string _分类;
    private string _名字;
    private int _等级;
    private int _拥有数量;
    private int _升级需要数量;
    private bool _是否已装备;
    private ICommand _升级按钮;
    private int _消耗;
    private ICommand _装备按钮;
    private ICommand _卸下按钮;
    /// <summary>
    /// Rebuilt on every detail event, with one entry per attribute dictionary in the response.
    /// </summary>
    public ObservableList<GainItemViewModel> 属性列表 { get; } = new ObservableList<GainItemViewModel>();

    protected override void OnStart()
    {
        _view = UIView.database.FirstOrDefault(p => p.Id.Category == "详情页" && p.Id.Name == "阵法详情");
        // A missing view is only logged; setup continues and the commands are still created.
        if (_view == null)
        {
            Debug.LogErrorFormat("{0}页面丢失", GetType().Name);
        }

        装备按钮 = new DelegateCommand(On装备按钮);
        卸下按钮 = new DelegateCommand(On卸下按钮);
        升级按钮 = new DelegateCommand(On升级按钮);
        关闭按钮 = new DelegateCommand(On关闭按钮);
    }

    private void On卸下按钮()
    {
        // Hides the popup before sending, so it closes without waiting for any server reply; equip
        // below follows the same order.
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_卸下阵法, Id);
    }

    private void On装备按钮()
    {
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_装备阵法, Id);
    }

    private void On升级按钮()
    {
        // Unlike equip and unequip, upgrading leaves the popup open.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_强化阵法, Id);
    }

    void OnEnable()
    {
        // Subscribed only while enabled; OnDisable removes the same code and delegate, so the two
        // must stay matched.
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_阵法详情, On详情);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_阵法详情, On详情);
    }

    private void On关闭按钮()
    {
        _view.Hide();
    }

    private void On详情(EventData response)
    {
        string 名字;
        // Each value comes from a numeric key in the response parameters. The success flags of
        // these reads are not checked; only the attribute list at key 9 is guarded.
        response.Parameters.TryReadDic(3, out 名字);
        string 分类;
        response.Parameters.TryReadDic(2, out 分类);
        int 等级;
        response.Parameters.TryReadDic(4, out 等级);
        bool 是否已装备;
        response.Parameters.TryReadDic(13, out 是否已装备);
        QualityTypeCode 品质;
        response.Parameters.TryReadDic(7, out 品质);
        ObjectId Id;
        // This local shadows the field of the same name; the field is set from it below through
        // this.Id.
        response.Parameters.TryReadDic(0, out Id);
        string info;
        response.Parameters.TryReadDic(10, out info);

        int 元宝;
        response.Parameters.TryReadDic(22, out 元宝);
        int 银币;
        response.Parameters.TryReadDic(23, out 银币);
        int 灵石;
        response.Parameters.TryReadDic(24, out 灵石);
        消耗元宝 = 元宝;
        消耗银币 = 银币;
        消耗灵石 = 灵石;

        Debug.LogFormat("阵法详情==="+ info);
        介绍 = info;
        this.Id = Id;
        this.名字 = 名字;
        this.分类 = 分类;
        this.等级 = 等级;
        this.是否已装备 = 是否已装备;
        // The quality code is mapped to a display color, so the bound color follows the
        // formation's quality.
        颜色 = GameUtils.ToQualityColor(品质);
        // Cleared first so that repeated detail events replace the attributes instead of appending
        // to them.
        属性列表.Clear();
        IList attributeList;
        if (response.Parameters.TryReadDic(9, out attributeList))
        {
            // Each element is cast to Dictionary<byte, object>, and any other element type throws
            // InvalidCastException. The name is read from key 1 and the value, as a string, from
            // key 2.
            foreach (Dictionary<byte, object> attribute in attributeList)
            {
                string gainName;
                attribute.TryReadDic(1, out gainName);
                string gainValue;
                attribute.TryReadDic(2, out gainValue);
                var 属性 = new GainItemViewModel();
                属性.Name = gainName;
                属性.GainValue = gainValue;
                属性列表.Add(属性);
            }
        }
        // Shown last, after every property and the list are filled, so the popup opens with the
        // new data.
        _view.Show();
    }

    public Color 颜色
    {
        get => _颜色;
        set
        {
            SetProperty(ref _颜色, value);
        }
    }

    public int 消耗元宝
    {
        get => _消耗元宝;
        set
        {
            SetProperty(ref _消耗元宝, value);
        }
    }

    public int 消耗银币
    {
        get => _消耗银币;
        set
        {
            SetProperty(ref _消耗银币, value);
        }
    }

    public int 消耗灵石
    {
        get => _消耗灵石;
        set
        {
            SetProperty(ref _消耗灵石, value);
        }
    }

    public string 介绍
    {
        get => _介绍;
        set
        {
            SetProperty(ref _介绍, value);
        }
    }

    public string 分类
    {
        get => _分类;
        set => SetProperty(ref _分类, value);
    }

    public string 名字
    {
        get { return _名字; }
        set { SetProperty(ref _名字, value); }
    }

    public int 等级
    {
        get { return _等级; }
        set
        {
            SetProperty(ref _等级, value);
        }
    }   

    public int 拥有数量
    {
        get { return _拥有数量; }
        set
        {
            SetProperty(ref _拥有数量, value);
        }
    }

    /// <summary>
    /// 升级所需要的数量
    /// </summary>
    public int 升级需要数量
    {
        get { return _升级需要数量; }
        set
        {
            SetProperty(ref _升级需要数量, value);
        }
    }

    public bool 是否已装备
    {
        get { return _是否已装备; }
        set
        {
            SetProperty(ref _是否已装备, value);
        }
    }

    public ICommand 升级按钮
    {
        get => _升级按钮;
        set => SetProperty(ref _升级按钮, value);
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

    public ICommand 卸下按钮
    {
        get => _卸下按钮;
        set => SetProperty(ref _卸下按钮, value);
    }
}
