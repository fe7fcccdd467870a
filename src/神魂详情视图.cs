/*
 * Backs the 神魂 detail panel, which is filled and opened only when the 洪荒_神魂详情 sub-event arrives.
 * On详情 copies the item's fields into bindable properties, rebuilds 属性列表 from name/value pairs, and
 * then shows the UIView found in OnStart. The upgrade button sends the Id stored from that event,
 * so it acts on the most recently received item. The close button only hides the panel.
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

public class 神魂详情视图 : BaseViewModel<神魂详情视图>
{
    public ObservableList<人物界面视图.GainItemViewModel> 属性列表 { get; } = new ObservableList<人物界面视图.GainItemViewModel>();
    /// <summary>
    /// Holds the default ObjectId until the first On详情 call sets it.
    /// </summary>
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

    private string _城池;
    public string 城池
    {
        get { return _城池; }
        set { this.SetProperty(ref this._城池, value); }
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

    private int _升级需要数量;
    public int 升级需要数量
    {
        get { return _升级需要数量; }
        set { this.SetProperty(ref this._升级需要数量, value); }
    }
    private ICommand _升级按钮;
    public ICommand 升级按钮
    {
        get { return _升级按钮; }
        set { this.SetProperty(ref this._升级按钮, value); }
    }

    protected override void OnStart()
    {
        _view = UIContainerComponent<UIView>.database.FirstOrDefault(
            p => (p.Id.Category == "详情页" && p.Id.Name == "神魂详情"));
        if (_view == null)
        {
            Debug.LogErrorFormat("{0}页面丢失", GetType().Name);
        }
        升级按钮 = new DelegateCommand(On升级按钮);
        关闭按钮 = new DelegateCommand(On关闭按钮);
    }

    void On升级按钮()
    {
        // Sends the upgrade request but leaves the panel open. New values appear when another
        // detail event arrives.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_神魂升级, Id);
    }
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_神魂详情, On详情);
    }
    void OnDisable()
    {   
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_神魂详情, On详情);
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
        response.Parameters.TryReadDic<int>((byte)ParameterCode.道具_拥有数量, out var 拥有数量);
        response.Parameters.TryReadDic<int>((byte)ParameterCode.道具_升级需要数量, out var 升级需要数量);
        // The quality code is converted to a color below and is not kept as a property of its own.
        response.Parameters.TryReadDic<QualityTypeCode>((byte)ParameterCode.道具_品质, out var 品质);
        response.Parameters.TryReadDic<ObjectId>((byte)ParameterCode.Id, out var id);
        response.Parameters.TryReadDic<string>((byte)ParameterCode.CP文本, out var 城池);
        this.Id = id;
        this.名字 = 名字;
        this.分类 = 分类;
        this.等级 = 等级;
        this.拥有数量 = 拥有数量;
        this.升级需要数量 = 升级需要数量;
        this.颜色 = GameUtils.ToQualityColor(品质);
        this.城池 = 城池;

        // Rows from the previous item are dropped first. If 属性列表 is absent, the panel opens with
        // no rows.
        属性列表.Clear();
        if (response.Parameters.TryReadDic<IList>((byte)ParameterCode.属性列表, out var list))
        {
            // Each row is a name/value string pair, stored in the GainItemViewModel type shared
            // with 人物界面视图. A non-dictionary element throws InvalidCastException.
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

        // The panel is shown last, after every property and row is set, so it opens with this
        // item's data already bound.
        _view.Show();
    }
}
