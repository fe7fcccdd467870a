/*
 * Backs the shop: showing it requests the item list, and the 洪荒_商店商品列表 handler rebuilds ItemList
 * with one row per item. Each row is coloured by quality and carries a command that sends 购买 with
 * that item's id. A currency sub-event keeps 元宝 up to date, and only that amount is stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;


public class 商店视图 : BaseViewModel<商店视图>
{
	public Peppermint.DataBinding.ObservableList<ItemViewModel> ItemList { get; set; } = new Peppermint.DataBinding.ObservableList<ItemViewModel>();

	public class ItemViewModel : Peppermint.DataBinding.BindableObject
	{
		public int Id;
		public string 名字
		{
			get { return this._名字; }
			set { this.SetProperty(ref this._名字, value, "名字"); }
		}
		private string _名字;

		public int 价格
		{
			get { return this._价格; }
			set { this.SetProperty(ref this._价格, value, "价格"); }
		}
		private int _价格;

		public Color 颜色
		{
			get { return this._颜色; }
			set { this.SetProperty(ref this._颜色, value, "颜色"); }
		}
		private Color _颜色;

		public ICommand 按钮
		{
			get { return this._按钮; }
			set { this.SetProperty(ref this._按钮, value, "按钮"); }
		}
		private ICommand _按钮;


	}

	private void OnEnable()
	{
		NetworkFactory.AddSubEventListener(SubEventCode.洪荒_商店商品列表, On洪荒_商店商品列表);
		NetworkFactory.AddSubEventListener(SubEventCode.货币_更新, On货币_更新);
	}
	private void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_商店商品列表, On洪荒_商店商品列表);
		NetworkFactory.RemoveSubEventListener(SubEventCode.货币_更新, On货币_更新);
	}

	private void On货币_更新(EventData response)
	{
		GameUtils.TryReadDic(response.Parameters, (byte)MoneyTypeCode.银币, out long 银币);
		GameUtils.TryReadDic(response.Parameters, (byte)MoneyTypeCode.唯一元宝, out long 元宝);
		// 元宝 is overwritten on every currency update; the bound balance follows the latest event.
		this.元宝 = 元宝;
    }
	public long 元宝
	{
		get { return this._元宝; }
		set { this.SetProperty(ref this._元宝, value, "元宝"); }
	}
	private long _元宝;


    private void On洪荒_商店商品列表(EventData response)
	{
		// The list is read before Clear, and foreach casts every element to Dictionary<byte,
		// object>.
		GameUtils.TryReadDic(response.Parameters, (byte)PlayerInfoCode.商店商品列表, out IList shopItemList);
		this.ItemList.Clear();
		foreach (Dictionary<byte, object> item in shopItemList)
		{
			var vm = new ItemViewModel();
			GameUtils.TryReadDic(item, (byte)ShopItemCode.UID, out int id);
			GameUtils.TryReadDic(item, (byte)ShopItemCode.名, out string 名字);
			GameUtils.TryReadDic(item, (byte)ShopItemCode.价格, out int 价格);
			GameUtils.TryReadDic(item, (byte)ShopItemCode.品质, out QualityTypeCode 品质);
        // vm is created per iteration, so the lambda below binds each button to its own item's Id.
        vm.Id = id;
			vm.名字 = 名字;
			vm.价格 = 价格;
			vm.颜色 = GameUtils.ToQualityColor(品质);
            vm.按钮 = new DelegateCommand( () => { 点击按钮(vm); } );
			this.ItemList.Add(vm);
        }
		Debug.LogFormat("--------------On洪荒_商店商品列表" + ItemList.Count);
	}
	protected void 点击按钮(ItemViewModel vm)
	{
		// Only the item's Id is sent; the displayed 元宝 changes only when a later 货币_更新 event is
		// handled.
		NetworkFactory.SendOperationEvent(OperationEventCode.购买, vm.Id);
	}
	protected override void OnStart()
	{

	}
	public string 角色名
	{
		get { return this._角色名; }
		set { this.SetProperty(ref this._角色名, value, "角色名"); }
	}
	private string _角色名;

 
	public override void OnShowStart()
    {
		Debug.LogFormat("元宝商城");
		// Every show sends a fresh request, so the list reflects the latest reply rather than one
		// from an earlier visit.
		NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_商店商品列表);
	}
}
