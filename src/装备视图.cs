/*
 * Keeps ten equipped slots and a paged, filtered list of unequipped items in line with server
 * events, and sends the player's actions to the server. OnStart puts the ten slot view models into
 * 已装备列表 in a fixed order and binds the paging, storage and bulk-sell commands. OnShowStart then
 * requests the equipped list and runs the first query. A changed filter index, a page step, the
 * storage toggle and a finished bulk sale each call 查询数据. Its reply reaches On洪荒_装备_未装备列表, which
 * rebuilds ItemList and overwrites 当前页 and 总页数. Add and delete events patch single entries:
 * equipped slots are found by 分类 or Id, and unequipped items are appended or removed by Id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using Hope.Common.Code;
/// <summary>
/// 装备(含头盔，内甲，外甲，左护手，右护手，左戒指，右戒指，裤子，鞋子)列表视图
/// </summary>
public class 装备视图 :BaseViewModel< 装备视图 >
{
	/// <summary>
	/// One item, shown either as an equipped slot or as an entry of ItemList. An Id equal to
	/// ObjectId.Empty marks a slot with nothing in it.
	/// </summary>
	public class ItemViewModel : BindableObject
	{
        /// <summary>
        /// Update fills this from the ItemId key. The delete handlers compare it with the Id key of
        /// their event.
        /// </summary>
        public ObjectId Id;

        private Color _颜色;
        public Color 颜色
        {
            get { return this._颜色; }
            set { this.SetProperty(ref this._颜色, value, "颜色"); }
        }
        private ItemEquipmentType _分类;
        public ItemEquipmentType 分类
        {
            get { return this._分类; }
            set { this.SetProperty(ref this._分类, value, "分类"); }
        }
        private string _名字;
        public string 名字
        {
            get { return this._名字; }
            set { this.SetProperty(ref this._名字, value, "名字"); }
        }
        private int _等级;
        public int 等级
        {
            get { return this._等级; }
            set { this.SetProperty(ref this._等级, value, "等级"); }
        }
        private int _拥有数量;
        public int 拥有数量
        {
            get { return this._拥有数量; }
            set { this.SetProperty(ref this._拥有数量, value, "拥有数量"); }
        }
        private int _升级需要数量;
        public int 升级需要数量
        {
            get { return this._升级需要数量; }
            set { this.SetProperty(ref this._升级需要数量, value, "升级需要数量"); }
        }
        private QualityTypeCode _品质;
        public QualityTypeCode 品质
        {
            get { return this._品质; }
            set { this.SetProperty(ref this._品质, value, "品质"); }
        }
        private ICommand _按钮;
        public ICommand 按钮
        {
            get { return this._按钮; }
            set { this.SetProperty(ref this._按钮, value, "按钮"); }
        }


        /// <summary>
        /// Each instance binds 按钮 to its own 点击按钮, so a click uses the instance's Id at click time,
        /// not the Id it had when it was built.
        /// </summary>
        public ItemViewModel() {
            按钮 = new DelegateCommand(点击按钮);
        }/// <summary>
         /// 复原成 没穿装备的状态
         /// </summary>
        public void Reset()
        {
            // 分类 is left unchanged, so an emptied slot can still be found by category when the
            // next add or equipped-list event arrives. 拥有数量 and 升级需要数量 are also left as they are.
            Id = ObjectId.Empty;
            名字 = "无";
            等级 = 0;
            颜色 = Color.white;
            品质 = QualityTypeCode.白色;
        }
        /// <summary>
        /// Copies five fields from one server dictionary and derives 颜色 from the quality through
        /// GameUtils.ToQualityColor. The results of TryReadDic are ignored, so each property is
        /// overwritten with whatever the out variable holds, even when its key is missing.
        /// </summary>
        public void Update(Dictionary<byte, object> dic)
        {
            GameUtils.TryReadDic<ObjectId>(dic, (byte)ParameterCode.ItemId, out ObjectId itemId);
            GameUtils.TryReadDic<string>(dic, (byte)ParameterCode.Name, out string Name);
            GameUtils.TryReadDic<ItemEquipmentType>(dic, (byte)ParameterCode.ItemEquipmentType, out ItemEquipmentType itemEquipmentType);
            GameUtils.TryReadDic<int>(dic, (byte)ParameterCode.Level, out int Level);
            GameUtils.TryReadDic<QualityTypeCode>(dic, (byte)ParameterCode.QualityType, out QualityTypeCode qualityType);

            Id = itemId;
            名字 = Name;
            品质 = qualityType;
            等级 = Level;
            颜色 = GameUtils.ToQualityColor(qualityType);
            分类 = itemEquipmentType;

        }
        private void 点击按钮()
        {
            // The connection is checked first. With a dropped link the player sees the status code
            // and 网络重连视图.AutoConnectAmount, and no request is sent.
            if (NetworkFactory.StatusCode != StatusCode.Connect)
            {
                小提示视图.ShowMessage($"网络状态异常：{NetworkFactory.StatusCode},{网络重连视图.AutoConnectAmount}");
                return;
            }
            // After Reset a slot's Id is ObjectId.Empty, so clicking an empty slot sends nothing.
            // Any other Id goes out with 洪荒_装备_试穿.
            if (Id == ObjectId.Empty)
            {
                小提示视图.ShowMessage("该部位还未装备");
                return;
            }
            NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_装备_试穿, Id);
        }
    }
    private int _levelIndex;
    public int LevelIndex
    {
        get { return this._levelIndex; }
        set
        {
            // isChanged is taken before SetProperty stores the value, because afterwards the field
            // already equals value. Setting the same index again therefore sends no query.
            bool isChanged = value != this._levelIndex;
            this.SetProperty(ref this._levelIndex, value, "LevelIndex");
            if (isChanged)
            {
                查询数据();
            }
        }
    }
    private int _qualityIndex;
    public int QualityIndex
    {
        get { return this._qualityIndex; }
        set
        {
            // A query fires only on a real change, as for LevelIndex. 当前页 is not reset, so
            // changing quality while on page 3 asks for page 3 of the new filter.
            bool isChanged = value != this._qualityIndex;
            this.SetProperty(ref this._qualityIndex, value, "QualityIndex");
            if (isChanged)
            {
                查询数据();
            }
        }
    }
    private int _partIndex;
    public int PartIndex
    {
        get { return this._partIndex; }
        set
        {
            // A query fires only on a real change, as for the other two indexes, and it keeps the
            // current page.
            bool isChanged = value != this._partIndex;
            this.SetProperty(ref this._partIndex, value, "PartIndex");
            if (isChanged)
            {
                查询数据();
            }

        }
    }
    private string[] _levelOptions;
    public string[] LevelOptions
    {
        get { return this._levelOptions; }
        set { this.SetProperty(ref this._levelOptions, value, "LevelOptions"); }
    }
    private string[] _qualityOptions;
    public string[] QualityOptions
    {
        get { return this._qualityOptions; }
        set { this.SetProperty(ref this._qualityOptions, value, "QualityOptions"); }
    }
    private string[] _partOptions;
    public string[] PartOptions
    {
        get { return this._partOptions; }
        set { this.SetProperty(ref this._partOptions, value, "PartOptions"); }
    }
    /// <summary>
    /// Sent as the fourth query argument by 查询数据. Only 点击仓库按钮 changes it.
    /// </summary>
    private bool _isLock;
    public bool IsLock
    {
        get { return this._isLock; }
        set { this.SetProperty(ref this._isLock, value, "IsLock"); }
    }
    /// <summary>
    /// Slot defaults before any server data arrives: 名字 "无", level 0, white. The 分类 given here is
    /// the key that every 已装备列表 lookup matches against, so it decides which server item lands in
    /// which slot. The property name plays no part in matching.
    /// </summary>
    public ItemViewModel 武器 { get; set; } = new ItemViewModel() { 名字 = "无", 等级 = 0, 颜色 = Color.white, 分类 = ItemEquipmentType.武器 };
    public ItemViewModel 项链 { get; set; } = new ItemViewModel() { 名字 = "无", 等级 = 0, 颜色 = Color.white, 分类 = ItemEquipmentType.头盔 };
    public ItemViewModel 头盔 { get; set; } = new ItemViewModel() { 名字 = "无", 等级 = 0, 颜色 = Color.white, 分类 = ItemEquipmentType.内甲 };
    public ItemViewModel 护甲 { get; set; } = new ItemViewModel() { 名字 = "无", 等级 = 0, 颜色 = Color.white, 分类 = ItemEquipmentType.外甲 };
    public ItemViewModel 护肩 { get; set; } = new ItemViewModel() { 名字 = "无", 等级 = 0, 颜色 = Color.white, 分类 = ItemEquipmentType.左戒指 };
    public ItemViewModel 护手 { get; set; } = new ItemViewModel() { 名字 = "无", 等级 = 0, 颜色 = Color.white, 分类 = ItemEquipmentType.右戒指 };
    public ItemViewModel 戒指 { get; set; } = new ItemViewModel() { 名字 = "无", 等级 = 0, 颜色 = Color.white, 分类 = ItemEquipmentType.左护手 };
    public ItemViewModel 腰带 { get; set; } = new ItemViewModel() { 名字 = "无", 等级 = 0, 颜色 = Color.white, 分类 = ItemEquipmentType.右护手 };
    public ItemViewModel 护腿 { get; set; } = new ItemViewModel() { 名字 = "无", 等级 = 0, 颜色 = Color.white, 分类 = ItemEquipmentType.裤子 };
    public ItemViewModel 鞋子 { get; set; } = new ItemViewModel() { 名字 = "无", 等级 = 0, 颜色 = Color.white, 分类 = ItemEquipmentType.鞋子 };


    /// <summary>
    /// 已装备列表,数量是指定的。且按 武器，头盔，内甲，外甲，左戒指，右戒指，左护手，右护手，裤子，鞋子 的顺序排序
    /// </summary>
    private List<ItemViewModel> 已装备列表 = new List<ItemViewModel>();
    /// <summary>
    /// Unequipped items of the current page. On洪荒_装备_未装备列表 rebuilds it whole, and the 添加_未激活 and
    /// 删除_未激活 handlers patch single entries.
    /// </summary>
    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();
    /// <summary>
    /// 仓库中物品总页数
    /// </summary>
    private int _总页数;
    public int 总页数
    {
        get { return this._总页数; }
        set { this.SetProperty(ref this._总页数, value, "总页数"); }
    }
    /// <summary>
    /// 当前页数
    /// </summary>
    private int _当前页;
    public int 当前页
    {
        get { return this._当前页; }
        set { this.SetProperty(ref this._当前页, value, "当前页"); }
    }
    private ICommand _上一页按钮;
    public ICommand 上一页按钮
    {
        get { return this._上一页按钮; }
        set { this.SetProperty(ref this._上一页按钮, value, "上一页按钮"); }
    }
    private ICommand _下一页按钮;
    public ICommand 下一页按钮
    {
        get { return this._下一页按钮; }
        set { this.SetProperty(ref this._下一页按钮, value, "下一页按钮"); }
    }
    private ICommand _仓库按钮;
    public ICommand 仓库按钮
    {
        get { return this._仓库按钮; }
        set { this.SetProperty(ref this._仓库按钮, value, "仓库按钮"); }
    }
    private ICommand _一键出售白色按钮;
    public ICommand 一键出售白色按钮
    {
        get { return this._一键出售白色按钮; }
        set { this.SetProperty(ref this._一键出售白色按钮, value, "一键出售白色按钮"); }
    }
    private ICommand _一键出售绿色按钮;
    public ICommand 一键出售绿色按钮
    {
        get { return this._一键出售绿色按钮; }
        set { this.SetProperty(ref this._一键出售绿色按钮, value, "一键出售绿色按钮"); }
    }
    private ICommand _一键出售蓝色按钮;
    public ICommand 一键出售蓝色按钮
    {
        get { return this._一键出售蓝色按钮; }
        set { this.SetProperty(ref this._一键出售蓝色按钮, value, "一键出售蓝色按钮"); }
    }
    private ICommand _一键出售红色按钮;
    public ICommand 一键出售红色按钮
    {
        get { return this._一键出售红色按钮; }
        set { this.SetProperty(ref this._一键出售红色按钮, value, "一键出售红色按钮"); }
    }
    /// <summary>
    /// Seven server events are handled only while the component is enabled. OnDisable removes the
    /// same seven handlers, so a new event must be added to both methods.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_装备_未装备列表, On洪荒_装备_未装备列表);
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_装备_已装备列表, On洪荒_装备_已装备列表);
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_装备_删除_未激活, On洪荒_装备_删除_未激活);
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_装备_删除_已激活, On洪荒_装备_删除_已激活);
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_装备_添加_已激活, On洪荒_装备_添加_已激活);
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_装备_添加_未激活, On洪荒_装备_添加_未激活);
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_装备_一键出售完成, On洪荒_装备_一键出售完成);
    }
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_装备_未装备列表, On洪荒_装备_未装备列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_装备_已装备列表, On洪荒_装备_已装备列表);
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_装备_删除_未激活, On洪荒_装备_删除_未激活);
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_装备_删除_已激活, On洪荒_装备_删除_已激活);
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_装备_添加_已激活, On洪荒_装备_添加_已激活);
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_装备_添加_未激活, On洪荒_装备_添加_未激活);
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_装备_一键出售完成, On洪荒_装备_一键出售完成);
    }

    /// <summary>
    /// After a bulk sale the list is queried again from page 1. 总页数 stays 1 until the reply brings
    /// the real count, so 点击下一页 refuses to advance in the meantime.
    /// </summary>
    private void On洪荒_装备_一键出售完成(EventData response)
    {
        当前页 = 1;
        总页数 = 1;
        查询数据();
    }

    private void On洪荒_装备_添加_未激活(EventData response)
    {
        // The ItemId read here is only logged. Update reads every field again from GameUtils.ToDic
        // of the parameters. The new item is appended at the end of ItemList whatever the current
        // page or filter.
        GameUtils.TryReadDic<ObjectId>(response.Parameters, (byte)ParameterCode.ItemId, out ObjectId id);
        Debug.LogFormat("On洪荒_装备_添加_未激活{0}", id);
        var vm = new ItemViewModel();
        vm.Update(GameUtils.ToDic(response.Parameters));
        ItemList.Add(vm);
    }

    private void On洪荒_装备_添加_已激活(EventData response)
    {
        GameUtils.TryReadDic<ItemEquipmentType>(response.Parameters, (byte)ParameterCode.ItemEquipmentType, out ItemEquipmentType itemEquipmentType);
        Debug.LogFormat("On洪荒_装备_添加_已激活{0}", itemEquipmentType);
        // The slot is found by 分类. When no slot has that category, vm is null and the event
        // changes nothing.
        var vm = 已装备列表.FirstOrDefault(p => p.分类 == itemEquipmentType);
        vm?.Update(GameUtils.ToDic(response.Parameters));
    }

    private void On洪荒_装备_删除_未激活(EventData response)
    {
        // The key here is ParameterCode.Id. An Id that is not in the current page's list is
        // ignored.
        GameUtils.TryReadDic<ObjectId>(response.Parameters, (byte)ParameterCode.Id, out ObjectId id);
        Debug.LogFormat("On洪荒_装备_删除_未激活{0}", id);
        var vm = ItemList.FirstOrDefault(p => p.Id == id);
        if (vm != null)
        {
            ItemList.Remove(vm);
        }
    }

    private void On洪荒_装备_删除_已激活(EventData response)
    {
        GameUtils.TryReadDic<ObjectId>(response.Parameters, (byte)ParameterCode.Id, out ObjectId id);
        Debug.LogFormat("On洪荒_装备_删除_已激活{0}", id);
        // The matching slot is Reset rather than removed, so it stays in 已装备列表 with its 分类 and
        // shows as empty.
        var vm = 已装备列表.FirstOrDefault(p => p.Id == id);
        vm?.Reset();
    }

    protected override void OnStart()
    {
        // The ten slots are added in this order. Lookups go by 分类 or Id, not by position.
        已装备列表.Add(武器);
        已装备列表.Add(项链);
        已装备列表.Add(头盔);
        已装备列表.Add(护甲);
        已装备列表.Add(护肩);
        已装备列表.Add(护手);
        已装备列表.Add(戒指);
        已装备列表.Add(腰带);
        已装备列表.Add(护腿);
        已装备列表.Add(鞋子);
        // These values equal the fields' default of 0, so the setters see no change and send no
        // query. The first query comes from OnShowStart.
        LevelIndex = 0;
        QualityIndex = 0;
        PartIndex = 0;
        // Index 0 of each option array is the "全部" entry. 查询数据 sends the selected index, not the
        // text, so picking "30级" sends 3.
        LevelOptions = new string[] { "筛选等级--全部--", "10级" , "20级", "30级" , "40级", "50级", "60级", "70级", "80级", "90级", "100级", "110级", "120级", "130级", "140级", "150级", "160级", "170级", "180级", "190级", "200级" };
        QualityOptions = new string[] { "筛选品质--全部--", QualityTypeCode.白色.ToString(), QualityTypeCode.绿色.ToString(), QualityTypeCode.蓝色.ToString(), QualityTypeCode.红色.ToString() };
        PartOptions = new string[] { "筛选部位--全部--", ItemEquipmentType.武器.ToString(), ItemEquipmentType.头盔.ToString(), ItemEquipmentType.内甲.ToString(), ItemEquipmentType.外甲.ToString(), ItemEquipmentType.左戒指.ToString(), ItemEquipmentType.右戒指.ToString(), ItemEquipmentType.左护手.ToString(), ItemEquipmentType.右护手.ToString(), ItemEquipmentType.裤子.ToString(), ItemEquipmentType.鞋子.ToString() };
        总页数 = 1;
        当前页 = 1;
        上一页按钮 = new DelegateCommand(点击上一页);
        下一页按钮 = new DelegateCommand(点击下一页);
        仓库按钮 = new DelegateCommand(点击仓库按钮);
        一键出售白色按钮 = new DelegateCommand(点击一键出售白色按钮);
        一键出售绿色按钮 = new DelegateCommand(点击一键出售绿色按钮);
        一键出售蓝色按钮 = new DelegateCommand(点击一键出售蓝色按钮);
        一键出售红色按钮 = new DelegateCommand(点击一键出售红色按钮);
    }

    private void 点击一键出售白色按钮()
    {
        // Each bulk-sell command sends a single quality code cast to byte. The list refreshes only
        // when 洪荒_装备_一键出售完成 arrives.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_装备_一键出售, (byte)QualityTypeCode.白色);
    }
    private void 点击一键出售绿色按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_装备_一键出售, (byte)QualityTypeCode.绿色);
    }
    private void 点击一键出售蓝色按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_装备_一键出售, (byte)QualityTypeCode.蓝色);
    }

    private void 点击一键出售红色按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_装备_一键出售, (byte)QualityTypeCode.红色);
    }

    private void 点击仓库按钮()
    {
        // Flips the IsLock flag sent with the query and restarts paging at page 1 before
        // requesting, so the new view opens on its first page.
        IsLock = !IsLock;
        总页数 = 1;
        当前页 = 1;
        查询数据();
    }

    private void 点击下一页()
    {
        // On page 3 of 3 the message appears and nothing is sent. On page 2 of 3 the page becomes
        // 3 and is queried. The local page changes before the reply, which then overwrites it with
        // the server's Page value.
        if (当前页>= 总页数)
        {
            冒泡消息视图.ShowMessage("后面没有数据了");
            return;
        }
        当前页 += 1;
        查询数据();
    }

    private void 点击上一页()
    {
        // Page 1 is the lowest. From page 2, a request for page 1 goes out.
        if (当前页 <= 1)
        {
            冒泡消息视图.ShowMessage("前面没有数据了");
            return;
        }
        当前页 -= 1;
        查询数据();
    }

    private void On洪荒_装备_已装备列表(EventData response)
    {
        // All ten slots are cleared first, so a slot missing from the reply shows as empty.
        for (int i = 0; i < 已装备列表.Count; i++)
        {
            var vm = 已装备列表[i];
            vm.Reset();
        }
        if (GameUtils.TryReadDic<IList>(response.Parameters, (byte)ParameterCode.List, out var list))
        {
            // Each entry lands in the slot whose 分类 matches its ItemEquipmentType. Entries with no
            // matching slot are dropped, and when two entries share a category the later one is
            // shown.
            foreach (Dictionary<byte, object> dic in list)
            {
                GameUtils.TryReadDic<ItemEquipmentType>(dic, (byte)ParameterCode.ItemEquipmentType, out ItemEquipmentType itemEquipmentType);
                var vm = 已装备列表.FirstOrDefault(p => p.分类 == itemEquipmentType);
                vm?.Update(dic);
            }
        }
        // The ?. keeps this log line from throwing when list is null.
        Debug.LogFormat("On洪荒_装备_已装备列表:" + list?.Count);
    }
    /// <summary>
    /// 收到未装备列表的通知
    /// </summary>
    /// <param name="response"></param>
    private void On洪荒_装备_未装备列表(EventData response)
    {
        // Cleared before parsing, so each reply replaces the page's whole list.
        ItemList.Clear();
        if (GameUtils.TryReadDic<IList>(response.Parameters, (byte)ParameterCode.List, out IList list))
        {          
            foreach (Dictionary<byte, object> dic in list)
            {
                GameUtils.TryReadDic<ObjectId>(dic, (byte)ParameterCode.ItemId, out ObjectId itemId);
                GameUtils.TryReadDic<bool>(dic, (byte)ParameterCode.IsActive, out bool isActive);
                GameUtils.TryReadDic<ItemEquipmentType>(dic, (byte)ParameterCode.ItemEquipmentType, out ItemEquipmentType itemEquipmentType);
                var vm = new ItemViewModel();
                vm.Update(dic);
                ItemList.Add(vm);

            }
            
        }
        // The server's Page and PageAmount overwrite the local paging. These locals shadow the
        // properties, which is why the assignments below use this.
        GameUtils.TryReadDic<int>(response.Parameters, (byte)ParameterCode.Page, out int 当前页);
        GameUtils.TryReadDic<int>(response.Parameters, (byte)ParameterCode.PageAmount, out int 总页数);
        this.当前页 = 当前页;
        this.总页数 = 总页数;
    }
    /// <summary>
    /// Two requests go out: one for the equipped slots and one for the unequipped list with the
    /// current filters and page. Their replies arrive separately through the handlers above.
    /// </summary>
    public override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_装备_已装备列表);
        查询数据();
    }
    private void 查询数据()
    {
        Debug.LogFormat("查询数据:{0},{1},{2},{3},{4}", LevelIndex, QualityIndex, PartIndex, IsLock, 当前页);
        // The three filter indexes go as bytes, then IsLock as bool and 当前页 as int, in this order.
        // The largest option index, 20, fits in a byte.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_装备_未装备列表, (byte)LevelIndex, (byte)QualityIndex, (byte)PartIndex, IsLock, 当前页);
    }
}
