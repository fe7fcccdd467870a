/*
 * Loads entries from the server when the view starts showing and sorts them into an activated list
 * and a not-activated list. OnShowStart sends 洪荒_阵法总数列表, and the handler listens for
 * SubEventCode.洪荒_阵法列表 while the component is enabled. For each row, On洪荒_阵法列表 builds a bindable
 * entry and routes it by the flag at key 13. It then publishes the activated count. Each entry's
 * command sends 洪荒_升级阵法 with that entry's Id.
 */
using System.Collections;
using System.Collections.Generic;
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

/// <summary>
/// 阵法视图
/// </summary>
public class 阵法视图:BaseViewModel<阵法视图>
{
    /// <summary>
    /// Backing field for 已激活数量, written once per list event.
    /// </summary>
    private int _已激活数量;

    /// <summary>
    /// Attached only while enabled; OnDisable removes the same handler.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_阵法列表, On洪荒_阵法列表);
    }
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_阵法列表, On洪荒_阵法列表);
    }
    
    protected override void OnStart()
    {
        
    }
    public ObservableList<ItemViewModel> 已激活列表 { get; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 未激活列表 { get; } = new ObservableList<ItemViewModel>();

    private void On洪荒_阵法列表(EventData response)
    {
        // Both lists are emptied first, so every event replaces the whole set rather than merging
        // into it.
        已激活列表.Clear();
        未激活列表.Clear();
        if (response.Parameters.TryReadDic(1, out IList 列表))
        {
            foreach (Dictionary<byte, object> row in 列表)
            {
                row.TryReadDic(0, out ObjectId Id);
                row.TryReadDic(3, out string 名字);
                row.TryReadDic(2, out string 分类);
                row.TryReadDic(5, out int 拥有数量);
                // This flag alone decides which list the row joins.
                row.TryReadDic(13, out bool 已激活);
                row.TryReadDic(7, out QualityTypeCode 品质);
                row.TryReadDic(4, out int 等级);
                ItemViewModel vm = new ItemViewModel()
                {
                    Id = Id,
                    名字 = 名字,
                    拥有数量 = 拥有数量,
                    品质 = 品质,
                    颜色 = Color.red,
                    分类 = 分类,
                    等级 = 等级,
                };
                // Replaces the red from the initializer with the quality color.
                vm.颜色 = GameUtils.ToQualityColor(品质);
                // The closure captures this iteration's vm, so the button upgrades its own row.
                vm.按钮 = new DelegateCommand(() =>
                {
                    点击按钮(vm);
                });
                
                // For example, rows flagged true, false, true put two entries in 已激活列表 and one in
                // 未激活列表, and 已激活数量 becomes 2.
                if (已激活)
                {
                    已激活列表.Add( vm);
                }
                else
                {
                    未激活列表.Add(vm);
                }
            }
        }

        // Set once after the loop, so bindings see a single count change per event. A reply
        // without key 1 sets it to 0.
        已激活数量 = 已激活列表.Count;
    }

    private void 点击按钮(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_升级阵法, vm.Id);
    }
    
    /// <summary>
    /// 已激活数量
    /// </summary>
    /// <returns></returns>
    public int 已激活数量
    {
        get { return _已激活数量; }
        set { SetProperty(ref _已激活数量, value); }
    }


    /// <summary>
    /// The request code differs from the subscribed event code 洪荒_阵法列表; the reply is expected under
    /// that event.
    /// </summary>
    public override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_阵法总数列表);
    }

    /// <summary>
    /// Same shape as 道具视图.ItemViewModel but a separate nested type; here 分类 and 等级 are also filled.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;
        private Color _颜色;
        private string _分类;
        private string _名字;
        private int _等级;
        private int _拥有数量;
        private int _升级需要数量;
        private QualityTypeCode _品质;
        private ICommand _按钮;

        public Color 颜色
        {
            get { return _颜色; }
            set { SetProperty(ref _颜色, value); }
        }

        public string 分类
        {
            get { return _分类; }
            set { SetProperty(ref _分类, value); }
        }

        public string 名字
        {
            get { return _名字; }
            set { SetProperty(ref _名字, value); }
        }

        public int 等级
        {
            get { return _等级; }
            set { SetProperty(ref _等级, value); }
        }

        public int 拥有数量
        {
            get { return _拥有数量; }
            set { SetProperty(ref _拥有数量, value); }
        }

        public int 升级需要数量
        {
            get { return _升级需要数量; }
            set { SetProperty(ref _升级需要数量, value); }
        }

        public QualityTypeCode 品质
        {
            get { return _品质; }
            set { SetProperty(ref _品质, value); }
        }

        public ICommand 按钮
        {
            get { return _按钮; }
            set { SetProperty(ref _按钮, value); }
        }
    }
}
