/*
 * Shows a list of 羁绊 entries sent by the server and sends a click on any entry back to it.
 * OnShowStart sends the request. The reply reaches On洪荒_羁绊列表 through the listener that OnEnable
 * registers, and that handler rebuilds ItemList from the reply. Each entry's 按钮 command sends that
 * entry's Id with 洪荒_点击物品. The listener exists only between OnEnable and OnDisable, so a reply
 * that arrives while the component is disabled is not handled.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Peppermint.DataBinding;
using UnityEngine;
using Hope.Common.Code;
using UnityEngine.UI;

//可观察的对象 列表

public class 羁绊视图 : BaseViewModel<羁绊视图>
{
   
    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();
    public class ItemViewModel: BindableObject
    {
        public int Id;
        private string _介绍;
        public string 介绍
        {
            get { return this._介绍; }
            set { this.SetProperty(ref this._介绍, value, "介绍"); }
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
        private bool _isActive;
        /// <summary>
        /// 物品是否生效
        /// </summary>
        public bool IsActive
        {
            get { return this._isActive; }
            set { this.SetProperty(ref this._isActive, value, "IsActive"); }
        }
        private ICommand _按钮;
        public ICommand 按钮
        {
            get { return this._按钮; }
            set { this.SetProperty(ref this._按钮, value, "按钮"); }
        }
    }     
    private void OnEnable()
    {
        // OnDisable removes this same handler for the same code, so both lines must change
        // together if the event code changes.
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_羁绊列表, On洪荒_羁绊列表);
    }
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_羁绊列表, On洪荒_羁绊列表);
    }
    protected override void OnStart()
    {
    }
    private void On洪荒_羁绊列表(EventData response)
    {
        // The list is cleared before parsing, so each reply replaces the whole list. A reply
        // without a List entry leaves ItemList empty.
        ItemList.Clear();
        if (GameUtils.TryReadDic<IList>(response.Parameters, (byte)ParameterCode.List, out var list))
        {
            // The foreach casts every element to Dictionary<byte, object>, so an element of any
            // other type throws InvalidCastException here.
            foreach (Dictionary<byte, object> dic in list)
            {
                GameUtils.TryReadDic<int>(dic, (byte)ParameterCode.Id, out int id);
                // Keys 2 to 5 are read as raw numbers next to ParameterCode.Id, so the server must
                // send name, level, introduction and active flag under exactly these keys.
                GameUtils.TryReadDic<string>(dic, 2, out string name);
                GameUtils.TryReadDic<int>(dic, 3, out int 等级);
                GameUtils.TryReadDic<string>(dic, 4, out string introduction);
                GameUtils.TryReadDic<bool>(dic, 5, out bool isActive);
                var vm = new ItemViewModel { Id = id, 介绍 = introduction, 名字 = name, 等级 = 等级, IsActive= isActive };
                // vm is declared inside the loop, so each lambda captures its own item and a click
                // sends that item's Id, not the Id of the last item added.
                vm.按钮 = new DelegateCommand(() => 点击按钮(vm));
                ItemList.Add(vm);
            }
        }
    }
    private void 点击按钮(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_点击物品, vm.Id);
    }
    public override void OnShowStart()
    {
        // Only the request goes out here. The list fills later, when the 洪荒_羁绊列表 event reaches
        // On洪荒_羁绊列表.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_获取羁绊列表);
    }
}
