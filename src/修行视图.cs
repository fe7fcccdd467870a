/*
 * Backs the cultivation list: showing it requests the list, and the 洪荒_修行列表 handler rebuilds
 * ItemList from the reply with one ItemViewModel per entry. Each row gets a command tied to that
 * row, which sends 提升修行等级 with the entry's ObjectId. Two entry names are relabelled for display
 * before the row is built.
 */
using System.Collections;
using System.Collections.Generic;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 修行视图 : BaseViewModel<修行视图>
{
    public Peppermint.DataBinding.ObservableList<ItemViewModel> ItemList { get; } = new Peppermint.DataBinding.ObservableList<ItemViewModel>();
	/// <summary>
	/// One cultivation entry; Id is a plain field rather than a bindable property, so it raises no
	/// notification and is only read when the row's button is pressed.
	/// </summary>
	public class ItemViewModel : Peppermint.DataBinding.BindableObject
	{
		public ObjectId Id;

		public Color 颜色
		{
			get { return this._颜色; }
			set { this.SetProperty(ref this._颜色, value, "颜色"); }
		}
		private Color _颜色;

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

		public string 描述
		{
			get { return this._描述; }
			set { this.SetProperty(ref this._描述, value, "描述"); }
		}
		private string _描述;

		public int 等级
		{
			get { return this._等级; }
			set { this.SetProperty(ref this._等级, value, "等级"); }
		}
		private int _等级;

		public int 消耗
		{
			get { return this._消耗; }
			set { this.SetProperty(ref this._消耗, value, "消耗"); }
		}
		private int _消耗;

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

		public int 消耗元宝
		{
			get { return this._消耗元宝; }
			set { this.SetProperty(ref this._消耗元宝, value, "消耗元宝"); }
		}
		private int _消耗元宝;

		public int 消耗银币
		{
			get { return this._消耗银币; }
			set { this.SetProperty(ref this._消耗银币, value, "消耗银币"); }
		}
		private int _消耗银币;

		public int 消耗灵石
		{
			get { return this._消耗灵石; }
			set { this.SetProperty(ref this._消耗灵石, value, "消耗灵石"); }
		}
		private int _消耗灵石;


	}
	public override void OnShowStart()
	{
		NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_修行列表);
	}

	private void OnEnable()
	{
		NetworkFactory.AddSubEventListener(SubEventCode.洪荒_修行列表, On洪荒_修行列表);
	}
	private void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_修行列表, On洪荒_修行列表);
	}

	protected override void OnStart()
	{
	}

	private void On洪荒_修行列表(EventData response)
	{
		// Cleared first so each reply replaces the list instead of appending; a reply without the
		// 修行列表 key leaves it empty.
		this.ItemList.Clear();
		if (GameUtils.TryReadDic(response.Parameters, (byte)PlayerInfoToTheCode.修行列表, out IList data))
		{
			foreach (Dictionary<byte, object> item in data)
			{
				GameUtils.TryReadDic(item, (byte)SkillCode.Id, out ObjectId id);
				GameUtils.TryReadDic(item, (byte)SkillCode.名称, out string 名字);
				GameUtils.TryReadDic(item, (byte)SkillCode.描述, out string 描述);
				GameUtils.TryReadDic(item, (byte)SkillCode.等级, out int 等级);
				GameUtils.TryReadDic(item, (byte)SkillCode.品质, out QualityTypeCode 品质);
                GameUtils.TryReadDic(item, (byte)SkillCode.升级消耗元宝, out int 消耗元宝);
                GameUtils.TryReadDic(item, (byte)SkillCode.升级消耗灵石, out int 消耗灵石);
				// Display relabelling: an entry named 法防 is shown as 血量 and one named 物防 as 防御,
				// and every other name passes through. For example 名字 "物防" becomes "防御" while Id
				// stays the same, so upgrading still targets the same entry.
				if (名字 == "法防")
				{
					名字 = "血量";
				}
				else if (名字 == "物防")
				{
					名字 = "防御";
                }

				var vm = new ItemViewModel() { Id = id, 名字 = 名字, 描述 = 描述, 等级 = 等级, 品质 = 品质, 颜色 = Color.red };
				vm.消耗元宝 = 消耗元宝;
				vm.消耗灵石 = 消耗灵石;
                // The colour shown for the row comes from 品质 through GameUtils.ToQualityColor.
                vm.颜色 = GameUtils.ToQualityColor(品质);
				// vm is declared inside the loop, so each lambda captures its own row and every
				// button sends that row's Id.
				vm.按钮 = new DelegateCommand( () => { 点击按钮(vm); } );
				this.ItemList.Add(vm);
			}

		}
	}
	private void 点击按钮(ItemViewModel vm)
	{
		// Only the Id is sent; ItemList is not touched here, so a new level shows only after
		// another 洪荒_修行列表 reply is handled.
		NetworkFactory.SendOperationEvent(OperationEventCode.提升修行等级, vm.Id);
	}
}
