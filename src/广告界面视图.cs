/*
 * Lists ad-free privilege items along with the month-card status, and starts an aggregated ad on
 * request. Each time the view starts showing, it asks the server for privilege info. The 广告特权信息
 * reply rebuilds ItemList, stores whether the month card is valid and writes the status text.
 * Clicking an item sends a claim request for its id, limited to one every 20 seconds unless the
 * month card is valid. A separate sub-event passes the current user id and ad slot id to
 * JavaManager to show an ad.
 */
using Peppermint.DataBinding;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using System;

public class 广告界面视图 : BaseViewModel<广告界面视图>
{
    public class ItemViewModel : BindableObject
    {
        int _id;
        /// <summary>
        /// 道具编号
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }

            set
            {
                this.SetProperty(ref _id, value, "Id");
            }
        }

        private string _icon;
        public string Icon
        {
            get
            {
                return _icon;
            }

            set
            {
                this.SetProperty(ref _icon, value, "Icon");
            }
        }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                this.SetProperty(ref _name, value, "Name");
            }
        }

        private ICommand _按钮;
        public ICommand 按钮
        {
            get
            {
                return _按钮;
            }

            set
            {
                this.SetProperty(ref _按钮, value, "按钮");
            }
        }
    }
    /// <summary>
    /// Written directly from parameter 3 of the privilege event. OnClickItem reads it to decide
    /// whether clicks are throttled.
    /// </summary>
    bool isMonthValid = false;
    public ObservableList<ItemViewModel> ItemList { get; set; } = new ObservableList<ItemViewModel>();
    private string _免广告特权说明;

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.广告特权信息, On广告特权信息);
        NetworkFactory.AddSubEventListener(SubEventCode.福利_加载聚合广告, On福利_加载聚合广告   );
    }
    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.广告特权信息, On广告特权信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.福利_加载聚合广告, On福利_加载聚合广告);
    }

    void On福利_加载聚合广告(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out string regCode);
        // The ad is requested for the current user id and for the ad slot id held by GameManager.
        JavaManager.Instance.ShowAd(GameManager.UserId.ToString(), GameManager.Instance.AdSlotId);
    }


    protected override void OnStart()
    {
    }

    //填充数据
    void On广告特权信息(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, 1, out System.Collections.IList itemList);
        GameUtils.TryReadDic(response.Parameters, 2, out DateTime monthCardValidDate);
        GameUtils.TryReadDic(response.Parameters, 3, out isMonthValid);

        
        Debug.LogFormat("--- On广告特权信息=" + itemList.Count);
        // Old entries are cleared so that each reply replaces the whole list.
        ItemList.Clear();
        foreach (Dictionary<byte, object> item in itemList)
        {
            GameUtils.TryReadDic(item, 1, out int Id);
            GameUtils.TryReadDic(item, 2, out string Name);
            GameUtils.TryReadDic(item, 3, out string 图标地址);
            ItemViewModel vm = new ItemViewModel();
            vm.Id = Id;
            vm.Name = Name;
            vm.Icon = 图标地址;
            // vm is declared inside the loop, so each command captures its own item, and a click
            // claims that item's id.
            vm.按钮 = new DelegateCommand(() => {
                this.OnClickItem(vm);
            });

            ItemList.Add(vm);
            Debug.Log("--- 广告="+vm.Name);
        }
        if (isMonthValid)   // 包月有效、大于当前日期
        {
            // The colons are escaped so they print as literal characters instead of being read as
            // the culture's time separator.
            免广告特权说明 = "免广告截止日期:\n" + monthCardValidDate.ToString("yyyy年MM月dd日HH\\:mm\\:ss");
        }
        else
        {
            免广告特权说明 = "未获得免广告特权(月卡)";
        }
    }

    public string 免广告特权说明
    {
        get
        {
            return _免广告特权说明;
        }

        set
        {
            this.SetProperty(ref _免广告特权说明, value, "免广告特权说明");
        }
    }

    /// <summary>
    /// Starting one hour in the past lets the first click pass the 20-second check.
    /// </summary>
    DateTime lastClickAt = DateTime.Now.AddHours(-1);
    void OnClickItem(ItemViewModel vm)
    {
        var ts = DateTime.Now - lastClickAt;
        if (!isMonthValid && ts.TotalSeconds < 20)     // 非月卡用户且时间小于20秒都被拦截
        {
            // For example, 7.4 seconds after the last accepted click, 20 − 7.4 = 12.6, which
            // becomes 12 in the message. A throttled click does not move lastClickAt, so the wait
            // is still measured from the last accepted click.
            int left = (int)(20 - ts.TotalSeconds);
            小提示视图.ShowMessage(string.Format("请勿频繁请求\n{0}秒后再试", left));

        }
        else
        {
            lastClickAt = DateTime.Now;
            NetworkFactory.SendOperationEvent(OperationEventCode.领取免广告时间, vm.Id);
        }
    }

    public override void OnShowStart()
    {
        Debug.LogFormat("广告界面 on show start");
        // The reply arrives as the 广告特权信息 sub-event, which On广告特权信息 handles.
        NetworkFactory.SendOperationEvent(OperationEventCode.查询免广告时间);
    }

}
