/*
 * Backs the 种族 detail panel. The 洪荒_种族详情 sub-event fills its bindable fields, costs and attribute
 * rows, then shows the UIView found in OnStart. Five commands act on the item whose Id that event
 * stored. Upgrade and reset send their requests and leave the panel open. Equip and unequip hide
 * the panel first and then send. Close only hides it. Every request uses the stored Id, so until a
 * detail event arrives the buttons send the default ObjectId.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 种族详情视图 : BaseViewModel<种族详情视图>
{
    public ObservableList<人物界面视图.GainItemViewModel> 属性列表 { get; } = new ObservableList<人物界面视图.GainItemViewModel>();
    public ObjectId Id;
    private UIView _view;
    private Color _颜色;
    public Color 颜色
    {
        get { return _颜色; }
        set { this.SetProperty(ref this._颜色, value); }
    }
    private string _分类;
    public string 分类
    {
        get { return _分类; }
        set { this.SetProperty(ref this._分类, value); }
    }

    private string _名字;
    public string 名字
    {
        get { return _名字; }
        set { this.SetProperty(ref this._名字, value); }
    }

    private int _等级;
    public int 等级
    {
        get { return _等级; }
        set { this.SetProperty(ref this._等级, value); }
    }

    private int _拥有数量;
    public int 拥有数量
    {
        get { return _拥有数量; }
        set { this.SetProperty(ref this._拥有数量, value); }
    }
    private int _消耗元宝;
    public int 消耗元宝
    {
        get { return _消耗元宝; }
        set { this.SetProperty(ref this._消耗元宝, value); }
    }
    private int _消耗银币;
    public int 消耗银币
    {
        get { return _消耗银币; }
        set { this.SetProperty(ref this._消耗银币, value); }
    }
    private int _消耗灵石;
    public int 消耗灵石
    {
        get { return _消耗灵石; }
        set { this.SetProperty(ref this._消耗灵石, value); }
    }
    private int _升级需要数量;
    public int 升级需要数量
    {
        get { return _升级需要数量; }
        set { this.SetProperty(ref this._升级需要数量, value); }
    }
    private bool _是否已装备;
    public bool 是否已装备
    {
        get { return _是否已装备; }
        set { this.SetProperty(ref this._是否已装备, value); }
    }
    private ICommand _升级按钮;
    public ICommand 升级按钮
    {
        get { return _升级按钮; }
        set { this.SetProperty(ref this._升级按钮, value); }
    }
    private ICommand _装备按钮;
    public ICommand 装备按钮
    {
        get { return _装备按钮; }
        set { this.SetProperty(ref this._装备按钮, value); }
    }
    private ICommand _卸下按钮;
    public ICommand 卸下按钮
    {
        get { return _卸下按钮; }
        set { this.SetProperty(ref this._卸下按钮, value); }
    }

    protected override void OnStart()
    {
        // The panel is looked up once by category and name. Every Show and Hide in this class goes
        // through this reference.
        _view = UIContainerComponent<UIView>.database.FirstOrDefault(
            p => (p.Id.Category == "详情页" && p.Id.Name == "种族详情"));
        if (_view == null)
        {
            Debug.LogErrorFormat("{0}页面丢失", GetType().Name);
        }
        卸下按钮 = new DelegateCommand(On卸下按钮);
        装备按钮 = new DelegateCommand(On装备按钮);
        升级按钮 = new DelegateCommand(On升级按钮);
        关闭按钮 = new DelegateCommand(On关闭按钮);
        重置按钮 = new DelegateCommand(On重置按钮);
    }

    void On重置按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_种族_重置, Id);
    }
    void On卸下按钮()
    {
        // The panel is hidden before the request goes out, and nothing waits for a reply, so it
        // closes whatever the outcome of the unequip.
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.种族_卸下, Id);
    }
    void On装备按钮()
    {
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.种族_装备, Id);
    }
    /// <summary>
    /// Upgrade keeps the panel open, unlike equip and unequip.
    /// </summary>
    void On升级按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.种族_升级, Id);
    }
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_种族详情, On详情);
    }
    void OnDisable()
    {   
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_种族详情, On详情);
    }
    void On关闭按钮()
    {
        _view.Hide();
    }

    void On详情(EventData response)
    {
        response.Parameters.TryReadDic<string>((byte)ParameterCode.道具_名字, out var 名字);
        response.Parameters.TryReadDic<string>((byte)ParameterCode.道具_分类, out var 分类);
        response.Parameters.TryReadDic<int>((byte)ParameterCode.道具_等级, out var 等级);
        response.Parameters.TryReadDic<bool>((byte)ParameterCode.道具_是否已装备, out var 是否已装备);
        response.Parameters.TryReadDic<QualityTypeCode>((byte)ParameterCode.道具_品质, out var 品质);
        response.Parameters.TryReadDic<ObjectId>((byte)ParameterCode.Id, out var id);
        // Costs arrive as separate int keys. An absent key leaves whatever TryReadDic writes to
        // its out variable.
        response.Parameters.TryReadDic<int>((byte)ParameterCode.消耗元宝, out var v消耗元宝);
        response.Parameters.TryReadDic<int>((byte)ParameterCode.消耗银币, out var v消耗银币);
        response.Parameters.TryReadDic<int>((byte)ParameterCode.消耗灵石, out var v消耗灵石);
        消耗元宝 = v消耗元宝;
        消耗银币 = v消耗银币;
        消耗灵石 = v消耗灵石;
        // The string is built by concatenation before formatting, so the flag's text becomes part
        // of the format string itself.
        Debug.LogFormat("isUsed="+是否已装备,new object[0]);
        this.Id = id;
        this.名字 = 名字;
        this.分类 = 分类;
        this.等级 = 等级;
        this.是否已装备 = 是否已装备;
        // Only the quality's color is kept. The quality code itself is not stored.
        this.颜色 = GameUtils.ToQualityColor(品质);

        // Old rows are cleared first. Without 属性列表, the panel opens with none.
        属性列表.Clear();
        if (response.Parameters.TryReadDic<IList>((byte)ParameterCode.属性列表, out var list))
        {
            // Each row is a name/value string pair in the GainItemViewModel type shared with
            // 人物界面视图 and 神魂详情视图. Other element types throw InvalidCastException.
            foreach (Dictionary<byte, object> dic in list)
            {
                dic.TryReadDic<string>((byte)ParameterCode.名字, out var name);
                dic.TryReadDic<string>((byte)ParameterCode.属性值, out var value);
                属性列表.Add(new 人物界面视图.GainItemViewModel()
                {
                    Name = name,
                    GainValue = value,
                });
            }
        }

        // The panel is shown only after all fields and rows are set, so it opens on this item's
        // data.
        _view.Show();
    }
}
