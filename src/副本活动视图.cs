/*
 * Backs the dungeon monster list: while the component is enabled it listens for the 洪荒_怪物列表
 * sub-event and rebuilds ItemList from the reply's 监牢怪物列表 array. OnShowStart sends no request, so
 * the list changes only when that sub-event arrives. Each row's button sends a 加载节点 signal naming
 * 战斗, then the 戒备 operation carrying the row's monster id.
 */
using System.Collections;
using System.Collections.Generic;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using MongoDB.Bson;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 副本活动视图 : BaseViewModel<副本活动视图>
{
    public Peppermint.DataBinding.ObservableList<ItemViewModel> ItemList { get; } = new Peppermint.DataBinding.ObservableList<ItemViewModel>();
	public class ItemViewModel : Peppermint.DataBinding.BindableObject
	{
		/// <summary>
		/// The monster UID as read from the reply; it is sent back unchanged with 戒备.
		/// </summary>
		public short Id;

		public string 分类
		{
			get { return this._分类; }
			set { this.SetProperty(ref this._分类, value, "分类"); }
		}
		private string _分类;

		public string 名字
		{
			get { return this._名字; }
			set { this.SetProperty(ref this._名字, value, "名字"); }
		}
		private string _名字;

		public int 等级
		{
			get { return this._等级; }
			set { this.SetProperty(ref this._等级, value, "等级"); }
		}
		private int _等级;

		public int 拥有数量
		{
			get { return this._拥有数量; }
			set { this.SetProperty(ref this._拥有数量, value, "拥有数量"); }
		}
		private int _拥有数量;

		public int 升级需要数量
		{
			get { return this._升级需要数量; }
			set { this.SetProperty(ref this._升级需要数量, value, "升级需要数量"); }
		}
		private int _升级需要数量;

		public QualityTypeCode 品质
		{
			get { return this._品质; }
			set { this.SetProperty(ref this._品质, value, "品质"); }
		}
		private QualityTypeCode _品质;

		public ICommand 按钮
		{
			get { return this._按钮; }
			set { this.SetProperty(ref this._按钮, value, "按钮"); }
		}
		private ICommand _按钮;

	}

	private void OnEnable()
	{
		NetworkFactory.AddSubEventListener(SubEventCode.洪荒_怪物列表, On洪荒_怪物列表);
	}
	private void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_怪物列表, On洪荒_怪物列表);
	}

	protected override void OnStart()
	{
	}

	private void On洪荒_怪物列表(EventData response)
	{
		this.ItemList.Clear();
		// Cleared first, so a reply that lacks the list key empties the view instead of keeping
		// the old rows.
		if (GameUtils.TryReadDic(response.Parameters, (byte)MonsterInfoCode.监牢怪物列表, out IList data))
		{
			foreach (Dictionary<byte, object> item in data)
			{
				GameUtils.TryReadDic(item, (byte)MonsterCode.UID, out short id);
				GameUtils.TryReadDic(item, (byte)MonsterCode.名, out string 名字);
				GameUtils.TryReadDic(item, (byte)MonsterCode.副本ID, out string 副本ID);
				GameUtils.TryReadDic(item, (byte)MonsterCode.等级, out int 等级);
				// 分类 holds the 副本ID string from the reply; 拥有数量, 升级需要数量 and 品质 are not set here
				// and keep their defaults.
				var vm = new ItemViewModel() { Id = id, 分类 = 副本ID, 名字 = 名字, 等级 = 等级 };
				// Captures this iteration's vm, so each button reports its own row's Id.
				vm.按钮 = new DelegateCommand( () => { 点击按钮(vm); } );
				this.ItemList.Add(vm);
			}

		}
	}
	private void 点击按钮(ItemViewModel vm)
	{
        // The Doozy signal (category 加载节点, name 战斗, empty message) is sent first, in the same call
        // and before the 戒备 operation.
        Signal.Send("加载节点", "战斗", "");

        NetworkFactory.SendOperationEvent(OperationEventCode.戒备, vm.Id);
    }
	public override void OnShowStart()
	{
		
	}
}
