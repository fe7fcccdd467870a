/*
 * Shows 种族 entries split into two bindable lists by their equipped flag, and counts the equipped
 * ones. Showing the view sends a 种族_列表 request. The 洪荒_种族列表 sub-event then clears both lists and
 * rebuilds them from the received entries. Each row carries a command that sends 种族_详情 with the
 * row's Id. 种族详情视图 opens its panel once a 洪荒_种族详情 event arrives. 已激活数量 is recomputed at the end of
 * every list event.
 */
using System.Collections;
using System.Collections.Generic;
using Doozy.Runtime.Signals;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 种族视图 : BaseViewModel<种族视图>
{
    /// <summary>
    /// 已激活列表 takes rows whose 是否已装备 is true and 未激活列表 takes the rest, so each received entry lands
    /// in exactly one list.
    /// </summary>
    public ObservableList<ItemViewModel> 已激活列表 { get; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 未激活列表 { get; } = new ObservableList<ItemViewModel>();
    
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;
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
        private QualityTypeCode _品质;
        public QualityTypeCode 品质
        {
            get { return _品质; }
            set { this.SetProperty(ref this._品质, value); }
        }
        private ICommand _按钮;
        public ICommand 按钮
        {
            get { return _按钮; }
            set { this.SetProperty(ref this._按钮, value); }
        }
    }

    private int _已激活数量;
    public int 已激活数量
    {
        get { return _已激活数量; }
        set { this.SetProperty(ref this._已激活数量, value); }
    }
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_种族列表, On洪荒_种族列表);
    }
    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_种族列表, On洪荒_种族列表);
    }
    protected override void OnStart()
    {
    }
    private void On洪荒_种族列表(ExitGames.Client.Photon.EventData response)
    {
        // Both lists are cleared before reading. An event without 道具列表 therefore empties them and
        // sets 已激活数量 to 0.
        已激活列表.Clear();
        未激活列表.Clear();
        if (response.Parameters.TryReadDic<IList>
            ((byte)ParameterCode.道具列表, out var list))
        {
            // Each element must be a Dictionary<byte, object>. Any other type throws
            // InvalidCastException and leaves the lists partly filled.
            foreach (Dictionary<byte, object> dictionary in list)
            {
                dictionary.TryReadDic<ObjectId>
                    ((byte)ParameterCode.Id, out var id);
                dictionary.TryReadDic<string>
                    ((byte)ParameterCode.道具_名字, out var 名字);
                dictionary.TryReadDic<int>
                    ((byte)ParameterCode.道具_等级, out var 等级);
                dictionary.TryReadDic<string>
                    ((byte)ParameterCode.道具_分类, out var 分类);
                dictionary.TryReadDic<bool>
                    ((byte)ParameterCode.道具_是否已装备, out var 是否已装备);
                dictionary.TryReadDic<QualityTypeCode>((byte)ParameterCode.道具_品质, out var 品质);
                var vm = new ItemViewModel
                {
                    Id = id,
                    名字 = 名字,
                    分类 = 分类,
                    等级 = 等级,
                    品质 = 品质,
                    颜色 = Color.red,
                    是否已装备 = 是否已装备
                };
                vm.颜色 = GameUtils.ToQualityColor(品质);
                // vm is new on each pass, so every lambda sends the Id of its own row.
                vm.按钮 = new DelegateCommand(()=>
                {
                    点击按钮(vm);
                });
                // Example: three entries flagged true, false, true give 已激活列表 two rows and 未激活列表
                // one, and 已激活数量 becomes 2.
                if (是否已装备)
                {
                    已激活列表.Add(vm);    
                }
                else
                {
                    未激活列表.Add(vm);
                }
            }
        }
        // This runs after the if block, so the count is updated even when no list was received.
        已激活数量 = 已激活列表.Count;
    }

    void 点击按钮(ItemViewModel vm)
    {
        // This only requests details. 种族详情视图 fills and opens its panel when a 洪荒_种族详情 event comes
        // in.
        NetworkFactory.SendOperationEvent(OperationEventCode.种族_详情, vm.Id);
    }

    public override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.种族_列表);
    }
}
