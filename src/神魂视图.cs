/*
 * Keeps a bindable list of 神魂 items in step with the server. Showing the view sends a 洪荒_神魂_列表
 * request. The 洪荒_神魂列表 sub-event then replaces the whole of ItemList, building one ItemViewModel
 * for each received entry, each with a quality color and its own button command. Each button sends
 * 洪荒_洪荒神魂_升级 with that item's Id. The list listener is registered only while the component is
 * enabled.
 */
using System.Collections;
using System.Collections.Generic;
using Doozy.Runtime.Signals;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 神魂视图 : BaseViewModel<神魂视图>
{
    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();
    /// <summary>
    /// One row of the list. Every property setter goes through SetProperty so bound UI sees
    /// changes. Id is a plain field, read by 点击按钮 to name the item in the request.
    /// </summary>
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
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_神魂列表, On洪荒_神魂列表);
    }
    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_神魂列表, On洪荒_神魂列表);
    }
    protected override void OnStart()
    {
    }
    private void On洪荒_神魂列表(ExitGames.Client.Photon.EventData response)
    {
        // The list is cleared first, so a response without the 道具列表 key leaves it empty instead of
        // showing stale rows.
        ItemList.Clear();
        if (response.Parameters.TryReadDic<IList>
            ((byte)ParameterCode.道具列表, out var list))
        {
            // foreach casts each element to Dictionary<byte, object>. An element of any other type
            // throws InvalidCastException and stops the rebuild part-way.
            foreach (Dictionary<byte, object> dictionary in list)
            {
                dictionary.TryReadDic<ObjectId>
                    ((byte)ParameterCode.Id, out var id);
                dictionary.TryReadDic<string>
                    ((byte)ParameterCode.道具_分类, out var 分类);
                dictionary.TryReadDic<string>
                    ((byte)ParameterCode.道具_名字, out var 名字);
                dictionary.TryReadDic<int>
                    ((byte)ParameterCode.道具_等级, out var 等级);
                dictionary.TryReadDic<int>
                    ((byte)ParameterCode.道具_拥有数量, out var 拥有数量);
                dictionary.TryReadDic<int>
                    ((byte)ParameterCode.道具_升级需要数量, out var 升级需要数量);
                dictionary.TryReadDic<QualityTypeCode>((byte)ParameterCode.道具_品质, out var 品质);
                var vm = new ItemViewModel
                {
                    Id = id,
                    分类 = 分类,
                    名字 = 名字,
                    等级 = 等级,
                    品质 = 品质,
                    拥有数量 = 拥有数量,
                    升级需要数量 = 升级需要数量,
                    颜色 = Color.red
                };
                // This replaces the red set in the initializer, so the shown color comes from the
                // quality code.
                vm.颜色 = GameUtils.ToQualityColor(品质);
                // vm is declared inside the loop, so each lambda captures its own row. Clicking
                // the third row sends the third row's Id.
                vm.按钮 = new DelegateCommand(()=>
                {
                    点击按钮(vm);
                });
                
                ItemList.Add(vm);
            }
        }
    }

    void 点击按钮(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_洪荒神魂_升级, vm.Id);
    }

    public override void OnShowStart()
    {
        Debug.LogFormat("请求神魂列表",new object[0]);
        // Only the request is sent here. The list fills in when the list sub-event reaches
        // On洪荒_神魂列表.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_神魂_列表);
    }
}
