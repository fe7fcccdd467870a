/*
 * Shows pop-up messages: ShowMessage formats text, appends it to the ItemViewModel list on
 * Instance, then looks up the UIView registered as 功能页面/冒泡消息 and shows it at once. While the
 * component is enabled, an OpenMessagePop network event feeds its Value parameter into the same
 * path. Entries stay in the list until Remove is called for them.
 */
using System.Collections.Generic;
using System.Linq;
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

public class 冒泡消息视图 : BaseViewModel<冒泡消息视图>
{
    public Peppermint.DataBinding.ObservableList<MessageViewModel> ItemViewModel { get; set; } = new Peppermint.DataBinding.ObservableList<MessageViewModel>();

	public class MessageViewModel : BindableObject
	{
		public string Content { get; }

		public MessageViewModel(string content)
		{
			Content = content;
		}

    }

	public string 角色名
	{
		get { return this._角色名; }
		set { this.SetProperty(ref this._角色名, value, "角色名"); }
	}
	private string _角色名;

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

	public int 元宝
	{
		get { return this._元宝; }
		set { this.SetProperty(ref this._元宝, value, "元宝"); }
	}
	private int _元宝;

	private void OnEnable()
	{
		NetworkFactory.AddEventListener(EventCode.OpenMessagePop, OnOpenMessagePop);
	}
	private void OnDisable()
	{
		NetworkFactory.RemoveEventListener(EventCode.OpenMessagePop, OnOpenMessagePop);
	}

	private void OnOpenMessagePop(EventData eventData)
	{
		// The received text is passed as an argument to a "{0}" format, so braces inside it are
		// printed as-is instead of being parsed as placeholders.
		ShowMessage("{0}", (string)eventData.Parameters[(byte)DataKeyCode.Value]);
    }
	
	public static void Remove(MessageViewModel vm)
	{
		// Static like ShowMessage; both reach the list through Instance.
		Instance.ItemViewModel.Remove(vm);
	}

	public static void ShowMessage(string str, params object[] args)
	{
		Debug.LogFormat("show message a1");
		// str is a composite format, so str "{0} x{1}" with args ("a", 3) gives "a x3"; a
		// placeholder with no matching argument throws FormatException.
		str = string.Format(str, args);
		var vm = new MessageViewModel(str);
		// The message is added before the view lookup, so if the page is missing the entry stays
		// in the list and only an error is logged.
		Instance.ItemViewModel.Add(vm);

        var view = UIView.database.FirstOrDefault(p => p.Id.Category == "功能页面" && p.Id.Name == "冒泡消息");
		if (view == null)
		{
			Debug.LogErrorFormat("冒泡消息页面丢失:{0}", str);
            return;
		}

        Debug.LogFormat("show message a2");
        view.InstantShow();
	}


	void OnSignal(Signal signal)
	{
		Debug.LogFormat("OnSignal here");
	}
	protected override void OnStart()
	{

    }
	public override void OnShowStart()
	{
		Debug.LogFormat("OnShowStart 开始更新游戏登录视图的数据");

		// The bound character fields get fixed values here; nothing in this view reads them from
		// network data.
		角色名 = "张三";
		等级 = 199;
		经验 = 999;
		经验上限 = 99999;
		元宝 = 99999;
    }
}
