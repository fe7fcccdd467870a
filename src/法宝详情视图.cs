/*
 * Shows the detail panel for one owned item and sends its equip, unequip, upgrade and reset
 * requests. OnStart finds the panel and binds the commands. While the component is enabled, a
 * detail sub event is handled by On详情. On详情 copies the response fields into bindable properties,
 * rebuilds the attribute list and shows the panel. Each command sends the Id taken from the most
 * recent detail response, so the buttons act on the item last shown.
 */
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class 法宝详情视图 : BaseViewModel<法宝详情视图>
{
    private UIView _view;
    public ObjectId Id;
    protected override void OnStart()
    {
        // FirstOrDefault returns null when no registered view has this category and name. That
        // case is only logged here, so _view stays null.
        this._view = UIContainerComponent<UIView>.database.FirstOrDefault((UIView p) => p.Id.Category== "详情页" && p.Id.Name== "法宝详情");
        if (this._view == null)
        {
            Debug.LogErrorFormat("{0}页面丢失", new object[]	{GetType().Name});
        }
        // These commands must exist before the binding reads them, which is why they are created
        // here rather than lazily.
        卸下按钮 = new DelegateCommand(On卸下按钮);
        装备按钮 = new DelegateCommand(On装备按钮);
        升级按钮 = new DelegateCommand(On升级按钮);
        关闭按钮 = new DelegateCommand(On关闭按钮);
        重置按钮 = new DelegateCommand(On重置按钮);
    }

    private void On重置按钮()
    {
        // Sends the current Id under a raw numeric code. The panel is not hidden, so it stays open
        // while the request is handled.
        NetworkFactory.SendOperationEvent((short)9079, new object[] { Id });
    }

    private void On卸下按钮()
    {
        // Hides the panel before sending, so the panel is already closed while the unequip request
        // is processed. 装备按钮 below does the same.
        _view.Hide();      
        NetworkFactory.SendOperationEvent(OperationEventCode.卸下法宝, new object[] { Id });
    }

    private void On装备按钮()
    {
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.穿戴法宝, new object[] { Id });
    }

    private void On升级按钮()
    {
        // Unlike equip and unequip, upgrade leaves the panel open.
        NetworkFactory.SendOperationEvent(OperationEventCode.法宝强化, new object[] { Id });
    }

    private void OnEnable()
    {
        // Registration here is paired with removal in OnDisable, so repeated enable and disable
        // cycles never leave two handlers attached.
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_法宝详情, On详情);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_法宝详情, On详情);
    }

    private void On关闭按钮()
    {
        _view.Hide();
    }

    /// <summary>
    /// Reads the response by fixed byte keys: 3 name, 2 category, 10 description, 4 level, 13
    /// equipped flag, 7 quality, 0 Id and 19 cost. The return values of these reads are ignored,
    /// and the out values are assigned regardless.
    /// </summary>
    private void On详情(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 3, out string name);
        GameUtils.TryReadDic(response.Parameters, 2, out string type);
        GameUtils.TryReadDic(response.Parameters, 10, out string desc);
        GameUtils.TryReadDic(response.Parameters, 4, out int level);
        GameUtils.TryReadDic(response.Parameters, 13, out bool isUsed);
        GameUtils.TryReadDic(response.Parameters, 7, out QualityTypeCode qualityTypeCode);
        GameUtils.TryReadDic(response.Parameters, 0, out ObjectId id);
        GameUtils.TryReadDic(response.Parameters, 19, out int cost);
        this.消耗 = cost;
        Debug.LogFormat("isUsed=" + isUsed.ToString(), new object[0]);
        this.Id = id;
        this.名字 = name;
        this.分类 = type;
        this.等级 = level;
        this.是否已装备 = isUsed;
        // The colour comes from the quality code through the ToQualityColor extension rather than
        // being sent directly.
        this.颜色 = qualityTypeCode.ToQualityColor();
        this.介绍 = desc;
        // Clearing first stops the previous item's attributes from lingering. If key 9 is absent,
        // the list stays empty.
        this.属性列表.Clear();
        if (GameUtils.TryReadDic(response.Parameters, 9, out IList list))
        {
            // Each entry must be a byte-keyed dictionary. Key 1 holds the attribute name and key 2
            // holds its value, both as strings.
            foreach (Dictionary<byte, object> item in list)
            {
                GameUtils.TryReadDic(item, 1, out string itemName);
                GameUtils.TryReadDic(item, 2, out string value);
                this.属性列表.Add(new 人物界面视图.GainItemViewModel
                {
                    Name = itemName,
                    GainValue = value
                });
            }
        }
        // The panel is shown only after every property and the list have been updated, so it never
        // appears half filled.
        _view.Show();
    }

    /// <summary>
    /// Each setter passes the property's own name to SetProperty so bindings can refresh. The
    /// string must match the property name exactly.
    /// </summary>
    public Color 颜色
    {
        get
        {
            return this._颜色;
        }
        set
        {
            base.SetProperty<Color>(ref this._颜色, value, "颜色");
        }
    }

    public string 分类
    {
        get
        {
            return this._分类;
        }
        set
        {
            base.SetProperty<string>(ref this._分类, value, "分类");
        }
    }

    public string 介绍
    {
        get
        {
            return this._介绍;
        }
        set
        {
            base.SetProperty<string>(ref this._介绍, value, "介绍");
        }
    }

    public string 名字
    {
        get
        {
            return this._名字;
        }
        set
        {
            base.SetProperty<string>(ref this._名字, value, "名字");
        }
    }

    public int 等级
    {
        get
        {
            return this._等级;
        }
        set
        {
            base.SetProperty<int>(ref this._等级, value, "等级");
        }
    }

    public int 拥有数量
    {
        get
        {
            return this._拥有数量;
        }
        set
        {
            base.SetProperty<int>(ref this._拥有数量, value, "拥有数量");
        }
    }

    public int 升级需要数量
    {
        get
        {
            return this._升级需要数量;
        }
        set
        {
            base.SetProperty<int>(ref this._升级需要数量, value, "升级需要数量");
        }
    }

    public bool 是否已装备
    {
        get
        {
            return this._是否已装备;
        }
        set
        {
            base.SetProperty<bool>(ref this._是否已装备, value, "是否已装备");
        }
    }

    public ICommand 升级按钮
    {
        get
        {
            return this._升级按钮;
        }
        set
        {
            base.SetProperty<ICommand>(ref this._升级按钮, value, "升级按钮");
        }
    }

    public int 消耗
    {
        get
        {
            return this._消耗;
        }
        set
        {
            base.SetProperty<int>(ref this._消耗, value, "消耗");
        }
    }

    public ICommand 装备按钮
    {
        get
        {
            return this._装备按钮;
        }
        set
        {
            base.SetProperty<ICommand>(ref this._装备按钮, value, "装备按钮");
        }
    }

    public ICommand 卸下按钮
    {
        get
        {
            return this._卸下按钮;
        }
        set
        {
            base.SetProperty<ICommand>(ref this._卸下按钮, value, "卸下按钮");
        }
    }

    /// <summary>
    /// The list is getter-only and is changed in place, so bindings attached to this instance keep
    /// working across responses.
    /// </summary>
    public ObservableList<人物界面视图.GainItemViewModel> 属性列表 { get; } = new ObservableList<人物界面视图.GainItemViewModel>();

    private Color _颜色;

    private string _分类;

    private string _介绍;

    private string _名字;

    private int _等级;

    private int _拥有数量;

    private int _升级需要数量;

    private bool _是否已装备;

    private ICommand _升级按钮;

    private int _消耗;

    private ICommand _装备按钮;

    private ICommand _卸下按钮;
}
