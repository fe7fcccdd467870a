/*
 * Builds two side-by-side bindable records, A and B, from one server event, and sends the user's
 * action on record B back to the server. OnStart finds the UIView and wires the commands. Between
 * OnEnable and OnDisable, 收到装备详情 handles SubEventCode.洪荒_装备详情. It rebuilds whichever sides the
 * event fills and then shows the view. Each action command hides the view and sends its operation
 * code with IdB, so actions refer to the side-B record of the most recent event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

/// <summary>
/// 装备详情视图
/// </summary>
public class 装备详情视图:BaseViewModel<装备详情视图>
{
    /// <summary>
    /// Resolved once in OnStart; the command handlers hide it and 收到装备详情 shows it.
    /// </summary>
    private UIView _view;
    private ICommand _出售按钮;
    private ICommand _锁定按钮;
    private ICommand _解锁按钮;
    private ICommand _装备按钮;


    /// <summary>
    /// 出售按钮
    /// </summary>
    /// <returns></returns>
    public ICommand 出售按钮
    {
        get { return _出售按钮; }
        set { SetProperty(ref _出售按钮, value); }
    }
    
    /// <summary>
    /// 锁定按钮
    /// </summary>
    /// <returns></returns>
    public ICommand 锁定按钮
    {
        get { return _锁定按钮; }
        set { SetProperty(ref _锁定按钮, value); }
    }
    
    /// <summary>
    /// 解锁按钮
    /// </summary>
    /// <returns></returns>
    public ICommand 解锁按钮
    {
        get { return _解锁按钮; }
        set { SetProperty(ref _解锁按钮, value); }
    }

    /// <summary>
    /// 装备按钮
    /// </summary>
    /// <returns></returns>
    public ICommand 装备按钮
    {
        get { return _装备按钮; }
        set { SetProperty(ref _装备按钮, value); }
    }
    
    protected override void OnStart()
    {
        // Matches the view by category "详情页" and name "装备详情". FirstOrDefault yields null when
        // nothing matches, and the next lines only log that and carry on.
        _view = UIView.database.FirstOrDefault((UIView p) => p.Id.Category == "详情页" && p.Id.Name == "装备详情");
        if (_view == null)
        {
            Debug.LogErrorFormat("{0}页面丢失", this.GetType().Name);
        }
        
        // Each command wraps one private handler, and assigning through the property raises the
        // change through SetProperty.
        出售按钮 = new DelegateCommand(On出售按钮);
        锁定按钮 = new DelegateCommand(On锁定按钮);
        解锁按钮 = new DelegateCommand(On解锁按钮);
        装备按钮 = new DelegateCommand(On装备按钮);
        关闭按钮 = new DelegateCommand(On关闭按钮);
    }

    /// <summary>
    /// The four action handlers share one shape: hide the view, then send their own operation code
    /// with IdB. None of them reads a reply.
    /// </summary>
    private void On装备按钮()
    {
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_装备按钮,IdB);
    }
    private void On锁定按钮()
    {
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_装备锁定,IdB);
    }
    private void On解锁按钮()
    {
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_装备解锁,IdB);
    }

    private void On出售按钮()
    {
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_装备出售,IdB);
    }

    /// <summary>
    /// Both are filled from key 0 of their side's dictionary in 收到装备详情, but only IdB is sent by the
    /// action commands.
    /// </summary>
    public  ObjectId IdA;
    public  ObjectId IdB;
    private Color _颜色A;
    private Color _颜色B;
    private ItemEquipmentType _分类A;
    private ItemEquipmentType _分类B;
    private string _名字A;
    private string _名字B;
    private int _等级A;
    private int _等级B;
    /// <summary>
    /// Each list is cleared and refilled only when its side's dictionary has entries, so an event
    /// with an empty side leaves that side's previous rows in place.
    /// </summary>
    public ObservableList<人物界面视图.GainItemViewModel> 属性列表A { get; } = new ObservableList<人物界面视图.GainItemViewModel>();
    public ObservableList<人物界面视图.GainItemViewModel> 属性列表B { get; } = new ObservableList<人物界面视图.GainItemViewModel>();

    /// <summary>
    /// Reset to false at the start of every event and set back to true only for a non-empty side.
    /// This lets bindings tell which sides the latest event filled.
    /// </summary>
    private bool _就绪A;
    private bool _就绪B;
    
    /// <summary>
    /// 颜色A
    /// </summary>
    /// <returns></returns>
    public Color 颜色A
    {
        get { return _颜色A; }
        set { SetProperty(ref _颜色A, value); }
    }
    
    /// <summary>
    /// 颜色B
    /// </summary>
    /// <returns></returns>
    public Color 颜色B
    {
        get { return _颜色B; }
        set { SetProperty(ref _颜色B, value); }
    }
    
    /// <summary>
    /// 分类A
    /// </summary>
    /// <returns></returns>
    public ItemEquipmentType 分类A
    {
        get { return _分类A; }
        set { SetProperty(ref _分类A, value); }
    }
    
    /// <summary>
    /// 分类B
    /// </summary>
    /// <returns></returns>
    public ItemEquipmentType 分类B
    {
        get { return _分类B; }
        set { SetProperty(ref _分类B, value); }
    }
    
    /// <summary>
    /// 名字A
    /// </summary>
    /// <returns></returns>
    public string 名字A
    {
        get { return _名字A; }
        set { SetProperty(ref _名字A, value); }
    }
    
    /// <summary>
    /// 名字B
    /// </summary>
    /// <returns></returns>
    public string 名字B
    {
        get { return _名字B; }
        set { SetProperty(ref _名字B, value); }
    }
    
    /// <summary>
    /// 等级A
    /// </summary>
    /// <returns></returns>
    public int 等级A
    {
        get { return _等级A; }
        set { SetProperty(ref _等级A, value); }
    }
    
    /// <summary>
    /// 等级B
    /// </summary>
    /// <returns></returns>
    public int 等级B
    {
        get { return _等级B; }
        set { SetProperty(ref _等级B, value); }
    }

    /// <summary>
    /// 是否就绪
    /// </summary>
    /// <returns></returns>
    public bool 就绪A
    {
        get { return _就绪A; }
        set { SetProperty(ref _就绪A, value); }
    }

    /// <summary>
    /// 是否就绪
    /// </summary>
    /// <returns></returns>
    public bool 就绪B
    {
        get { return _就绪B; }
        set { SetProperty(ref _就绪B, value); }
    }

    /// <summary>
    /// Read from key 15 of B only; side A carries no lock flag here.
    /// </summary>
    private bool isLockB;

    public bool IsLockB
    {
        get { return isLockB; }
        set { SetProperty(ref isLockB, value); }
    }	


    #region 处理服务器逻辑

    /// <summary>
    /// Registration here is paired with removal in OnDisable, so the handler is attached only while
    /// the component is enabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_装备详情, 收到装备详情);
    }
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_装备详情, 收到装备详情);
    }
    
    private void On关闭按钮()
    {
        _view.Hide();
    }
    
    /// <summary>
    /// The event carries side A under parameter key 1 and side B under key 2, each as a byte-keyed
    /// dictionary.
    /// </summary>
    private void 收到装备详情(EventData response)
    {
        response.Parameters.TryReadDic(1, out Dictionary<byte, object> A);
        response.Parameters.TryReadDic(2, out Dictionary<byte, object> B);
        就绪A = false;
        就绪B = false;
        // When A is empty, only 就绪A changes. 名字A, 等级A, 颜色A and the other A values keep what an
        // earlier event set.
        if (A.Count > 0)
        {
            就绪A = true;
            A.TryReadDic(3, out string 名称_);
            A.TryReadDic(14, out ItemEquipmentType _装备分类);
            A.TryReadDic(4, out int 等级_);
            A.TryReadDic(7, out QualityTypeCode 品质_);
            A.TryReadDic(0, out ObjectId 身上装备ID);
            IdA =  身上装备ID;
            名字A = 名称_;
            分类A = _装备分类;
            等级A = 等级_;
            // Quality becomes a display color through GameUtils.ToQualityColor, the same mapping
            // the list views use.
            颜色A = GameUtils.ToQualityColor(品质_);
            属性列表A.Clear();
            // Key 9 holds a list of rows, each a dictionary with a name string at key 1 and a
            // value string at key 2. The foreach casts every element to Dictionary<byte, object>,
            // so an element of any other type throws InvalidCastException.
            if (A.TryReadDic(9, out IList 其它属性列表))
            {
                foreach (Dictionary<byte, object> row in 其它属性列表)
                {
                    row.TryReadDic(1, out string 其它属性名称);
                    row.TryReadDic(2, out string 其它属性数值);
                    属性列表A.Add(new 人物界面视图.GainItemViewModel()
                    {
                        Name = 其它属性名称,
                        GainValue =其它属性数值
                    });
                }
            }
        }

        // Side B reads the same keys as side A, plus key 15 for the lock flag.
        if (B.Count > 0)
        {
            就绪B = true;

            B.TryReadDic(3, out string 名称_);
            B.TryReadDic(14, out ItemEquipmentType _装备分类);
            B.TryReadDic(4, out int 等级_);
            B.TryReadDic(7, out QualityTypeCode 品质_);
            B.TryReadDic(0, out ObjectId 选中装备ID);
            B.TryReadDic(15, out bool 是否锁定);

            // Logs B's category on every event with a non-empty B.
            Debug.LogFormat("equipmentTypeB="+ _装备分类.ToString());

            IdB = 选中装备ID;
            名字B = 名称_;
            分类B = _装备分类;
            等级B = 等级_;
            颜色B = GameUtils.ToQualityColor(品质_);
            IsLockB = 是否锁定;
            属性列表B.Clear();
            if (B.TryReadDic(9, out IList 其它属性列表))
            {
                foreach (Dictionary<byte, object> row in 其它属性列表)
                {
                    row.TryReadDic(1, out string 其它属性名称);
                    row.TryReadDic(2, out string 其它属性数值);
                    属性列表B.Add(new 人物界面视图.GainItemViewModel()
                    {
                        Name = 其它属性名称,
                        GainValue =其它属性数值
                    });
                }
            }
        }

        // Shown after both sides are processed, including when both dictionaries were empty and
        // only the ready flags changed.
        _view.Show();
    }
    #endregion


}
