/*
 * Keeps a bindable list of entries in step with the server. OnShowStart sends 洪荒_道具列表, and the
 * reply arrives as SubEventCode.洪荒_道具列表 while the component is enabled. The handler rebuilds
 * ItemList from that reply, and each entry's command sends 洪荒_道具详情 with its Id. 道具详情视图 listens for
 * the event with that name.
 */
using System.Collections;
using System.Collections.Generic;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

/// <summary>
/// 道具视图
/// </summary>
public class 道具视图:BaseViewModel<道具视图>
{

    /// <summary>
    /// The subscription exists only between OnEnable and OnDisable, so a disabled view ignores list
    /// replies.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_道具列表, On洪荒_道具列表);
    }
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_道具列表, On洪荒_道具列表);
    }
    
    protected override void OnStart()
    {
        
    }
    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();

    private void On洪荒_道具列表(EventData response)
    {
        // Cleared before parsing, so a reply without key 1 leaves the list empty. The log below
        // would then report 0.
        ItemList.Clear();
        if (response.Parameters.TryReadDic(1, out IList 道具列表))
        {
            foreach (Dictionary<byte, object> row in 道具列表)
            {
                row.TryReadDic(0, out ObjectId Id);
                row.TryReadDic(3, out string 名字);
                row.TryReadDic(5, out int 拥有数量);
                row.TryReadDic(7, out QualityTypeCode 品质);
                // The red in the initializer is replaced on the next statement by the quality
                // color, so bindings end up with the quality color.
                ItemViewModel vm = new ItemViewModel()
                {
                    Id = Id,
                    名字 = 名字,
                    拥有数量 = 拥有数量,
                    品质 = 品质,
                    颜色 = Color.red
                };
                vm.颜色 = GameUtils.ToQualityColor(品质);
                // vm is declared inside the loop, so each lambda captures its own row, and each
                // button sends that row's Id.
                vm.按钮 = new DelegateCommand(() =>
                {
                    点击按钮(vm);
                });
                // Adding one row at a time lets bound collection views react to each insertion.
                ItemList.Add(vm);
            }
        }
        Debug.LogFormat("收到了道具列表:"+ItemList.Count);

    }

    private void 点击按钮(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_道具详情, vm.Id);
    }

    public override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_道具列表);
    }

    /// <summary>
    /// A bindable row; Id is a plain field with no change notification. This handler fills only Id,
    /// 名字, 拥有数量, 品质, 颜色 and 按钮.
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
