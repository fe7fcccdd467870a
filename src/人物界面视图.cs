/*
 * Backs the character screen: showing it requests character info and the attribute list, and the
 * sub-event handlers registered in OnEnable copy each reply into bindable properties and into
 * 人物属性列表. A separate currency sub-event overwrites 银币 and 元宝 whenever it arrives, independent of
 * those requests. A rename panel is driven by three commands created in OnStart: one sets 显示改名界面
 * to open it, one clears it, and one sends 新名字 with the 改名 operation.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Protocol;
using UnityEngine;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using MongoDB.Bson;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Peppermint.DataBinding;
using UnityEngine.UI;


public class 人物界面视图 : BaseViewModel<人物界面视图>
{
	/// <summary>
	/// Rebuilt from scratch on every attribute reply; each entry pairs an attribute name with its
	/// value, both kept as strings.
	/// </summary>
	public Peppermint.DataBinding.ObservableList<GainItemViewModel> 人物属性列表 { get; set; } = new Peppermint.DataBinding.ObservableList<GainItemViewModel>();
	public override void OnShowStart()
	{
		Debug.LogFormat("人物界面on show start");
		// Both requests go out together, but each handler writes different properties, so nothing
		// depends on which reply is handled first.
		NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_人物信息);
		NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_人物属性);
    }
	
	private void OnEnable()
	{
		NetworkFactory.AddSubEventListener(SubEventCode.洪荒_人物信息, On洪荒_人物信息);
		NetworkFactory.AddSubEventListener(SubEventCode.洪荒_人物属性, On洪荒_人物属性);
		NetworkFactory.AddSubEventListener(SubEventCode.货币_更新, On货币_更新);
	}
	private void OnDisable()
	{
		// Removal uses the same method groups as OnEnable, so a disable/enable cycle does not
		// leave duplicate listeners behind.
		NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_人物信息, On洪荒_人物信息);
		NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_人物属性, On洪荒_人物属性);
		NetworkFactory.RemoveSubEventListener(SubEventCode.货币_更新, On货币_更新);
	}

	protected override void OnStart()
	{
		// The rename panel starts hidden, and the three commands exist only after OnStart runs;
		// before that the command properties are null.
		显示改名界面 = false;
		改名按钮 = new DelegateCommand(点击改名按钮);
		关闭改名按钮 = new DelegateCommand(点击关闭改名按钮);
		确认改名按钮 = new DelegateCommand(点击确认改名按钮);
    }

	private void 点击确认改名按钮()
	{
		// Sends whatever 新名字 currently holds, including null or empty text, and leaves the panel
		// open; hiding it is left to 关闭改名按钮.
		NetworkFactory.SendOperationEvent(OperationEventCode.改名, 新名字);
    }

    private void 点击关闭改名按钮()
    {
        显示改名界面 = false;

    }

	private void 点击改名按钮()
	{
		显示改名界面 = true;
    }

    public ICommand 改名按钮
	{
		get { return this._改名按钮; }
		// SetProperty stores the value and raises a change notification under the given name,
		// which must match the property name for bound UI to refresh; every property below follows
		// the same pattern.
		set { this.SetProperty(ref this._改名按钮, value, "改名按钮"); }
	}
	private ICommand _改名按钮;

	public ICommand 关闭改名按钮
	{
		get { return this._关闭改名按钮; }
		set { this.SetProperty(ref this._关闭改名按钮, value, "关闭改名按钮"); }
	}
	private ICommand _关闭改名按钮;

	public ICommand 确认改名按钮
	{
		get { return this._确认改名按钮; }
		set { this.SetProperty(ref this._确认改名按钮, value, "确认改名按钮"); }
	}
	private ICommand _确认改名按钮;

	public string 新名字
	{
		get { return this._新名字; }
		set { this.SetProperty(ref this._新名字, value, "新名字"); }
	}
	private string _新名字;

	public bool 显示改名界面
	{
		get { return this._显示改名界面; }
		set { this.SetProperty(ref this._显示改名界面, value, "显示改名界面"); }
	}
	private bool _显示改名界面;


	private void On货币_更新(EventData response)
	{
		// Both amounts come from one parameter dictionary keyed by MoneyTypeCode bytes; the
		// TryReadDic results are ignored and both properties are overwritten on every update.
		GameUtils.TryReadDic(response.Parameters, (byte)MoneyTypeCode.银币, out long 银币);
		GameUtils.TryReadDic(response.Parameters, (byte)MoneyTypeCode.唯一元宝, out long 元宝值);
		this.银币 = 银币;
		this.元宝 = 元宝值;
	}

    private void On洪荒_人物属性(EventData response)
    {
		// Cleared before parsing, so a reply without the 属性 key leaves the list empty instead of
		// showing the previous attributes.
		this.人物属性列表.Clear();
        
        if (GameUtils.TryReadDic(response.Parameters, (byte)PlayerInfoCode.属性, out IList 数组))
        {
            // foreach casts each array element to Dictionary<byte, object>; an element of any
            // other type throws InvalidCastException.
            foreach (Dictionary<byte, object> 属性 in 数组)
            {
	            
                GameUtils.TryReadDic(属性, (byte) PropertyCode.名称, out string name);
                GameUtils.TryReadDic(属性, (byte) PropertyCode.值, out string value);
				this.人物属性列表.Add(new GainItemViewModel()
				{
					Name = name,
					GainValue = value
                });
				Debug.LogFormat("添加人物属性:" + name);
            }
        }
	}
    private void On洪荒_人物信息(EventData response)
	{
		Debug.LogFormat("On洪荒_人物信息");
		 GameUtils.TryReadDic(response.Parameters, (byte)PlayerInfoCode.角色名, out string 角色名 );
		 GameUtils.TryReadDic(response.Parameters, (byte)PlayerInfoCode.等级, out int 等级 );
		 GameUtils.TryReadDic(response.Parameters, (byte)PlayerInfoCode.经验, out long 经验 );
		 GameUtils.TryReadDic(response.Parameters, (byte)PlayerInfoCode.升级需要经验, out long 经验上限 );
		this.角色名 = 角色名;
		this.等级 = 等级;
		this.经验 = 经验;
		this.经验上限 = 经验上限;
		// PlayerId comes from GameManager, not from the reply, and is refreshed each time
		// character info arrives.
		this.PlayerId = GameManager.PlayerId.ToString();
	}

	public long 银币
	{
		get { return this._银币; }
		set { this.SetProperty(ref this._银币, value, "银币"); }
	}
	private long _银币;

	public long 元宝
	{
		get { return this._元宝; }
		set { this.SetProperty(ref this._元宝, value, "元宝"); }
	}
	private long _元宝;


	public string 角色名
    {
		get { return this._角色名; }
		set { this.SetProperty(ref this._角色名, value, "角色名"); }
	}
	private string _角色名;

	public string PlayerId
    {
		get { return this._PlayerId; }
		set { this.SetProperty(ref this._PlayerId, value, "PlayerId"); }
	}
	private string _PlayerId;

	public int 等级
	{
		get { return this._等级; }
		set { this.SetProperty(ref this._等级, value, "等级"); }
	}
	private int _等级;

	public long 经验
	{
		get { return this._经验; }
		set { this.SetProperty(ref this._经验, value, "经验"); }
	}
	private long _经验;

	public long 经验上限
	{
		get { return this._经验上限; }
		set { this.SetProperty(ref this._经验上限, value, "经验上限"); }
	}
	private long _经验上限;


	/// <summary>
	/// One row of the attribute list; both members are strings, so values are displayed exactly as
	/// received.
	/// </summary>
	public class GainItemViewModel : BindableObject
    {
		public string Name
		{
			get { return this._name; }
			set { this.SetProperty(ref this._name, value, "Name"); }
		}
		private string _name;

		public string GainValue
		{
			get { return this._gainValue; }
			set { this.SetProperty(ref this._gainValue, value, "GainValue"); }
		}
		private string _gainValue;

    }
}
