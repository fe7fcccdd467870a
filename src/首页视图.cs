/*
 * Backs the home page. On each show it requests the activity list and, half a second later, sends
 * a 游戏登录 operation. The 洪荒_活动列表 sub event, listened for while the component is enabled, rebuilds
 * 活动列表 with one ItemViewModel per activity. Each item is wired to a command that signals the 副本活动
 * node to load and asks the server for a boss challenge with that item's Id.
 */
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class 首页视图 : BaseViewModel<首页视图>
{
    public ObservableList<ItemViewModel> 活动列表 { get; set; } = new ObservableList<ItemViewModel>();
    public UIView HomeView;

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_活动列表, On洪荒_活动列表);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_活动列表, On洪荒_活动列表);
    }

    private void On洪荒_活动列表(EventData response)
    {
        // Cleared even when the response has no list at key 1, which leaves the list empty.
        活动列表.Clear();
        IList activityList;
        if (response.Parameters.TryReadDic(1, out activityList))
        {
            // Each element must be a Dictionary<byte, object>, or the cast throws
            // InvalidCastException.
            foreach (Dictionary<byte, object> activity in activityList)
            {
                short id;
                activity.TryReadDic(0, out id);
                string 名字;
                activity.TryReadDic(3, out 名字);
                string 类型;
                activity.TryReadDic(1, out 类型);
                int 最低等级;
                activity.TryReadDic(11, out 最低等级);
                int 最高等级;
                activity.TryReadDic(12, out 最高等级);
                var vm = new ItemViewModel();
                vm.Id = id;
                vm.名字 = 名字;
                vm.类型 = 类型;
                vm.最低等级 = 最低等级;
                vm.最高等级 = 最高等级;
                // Replaces the command set in the ItemViewModel constructor, so list items use the
                // outer 点击按钮 instead of the 活动列表 signal. vm is declared inside the loop, so each
                // lambda captures its own item.
                vm.按钮 = new DelegateCommand(() => { 点击按钮(vm); });
                活动列表.Add(vm);
            }
        }
    }

    private void 点击按钮(ItemViewModel vm)
    {
        Debug.LogFormat("怪物ID="+vm.Id.ToString());
        Doozy.Runtime.Signals.Signal.Send("加载节点", "副本活动", "");

        // Sends the item's short Id as the only parameter, after the node-load signal above.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_挑战boss, new object[] { vm.Id } );
    }

    protected override void OnStart()
    {
        HomeView = UIView.database.FirstOrDefault(p => p.Id.Category == "主页面" && p.Id.Name == "首页");
        if (HomeView == null)
        {
            Debug.LogErrorFormat("HomeView页面丢失");
        }
    }

    public class ItemViewModel : BindableObject
    {
        public short Id;
        private string _名字;
        private string _类型;
        private int _最低等级;
        private int _最高等级;
        private ICommand _按钮;

        public ItemViewModel()
        {
            // An item keeps this command unless 按钮 is reassigned. It sends a 活动列表 signal built
            // from 类型; for example, 类型 "副本" gives "点击副本活动".
            按钮 = new DelegateCommand(点击按钮);
        }

        private void 点击按钮()
        {
            Debug.LogFormat("发送信号:{0},{1}", "活动列表", "点击" + 类型 + "活动");
            Doozy.Runtime.Signals.Signal.Send("活动列表", "点击" + 类型 + "活动");
        }

        public string 名字
        {
            get => _名字;
            set => SetProperty(ref _名字, value, "名字");
        }

        public string 类型
        {
            get => _类型;
            set => SetProperty(ref _类型, value, "类型");
        }

        public int 最低等级
        {
            get => _最低等级;
            set => SetProperty(ref _最低等级, value, "最低等级");
        }

        public int 最高等级
        {
            get => _最高等级;
            set => SetProperty(ref _最高等级, value, "最高等级");
        }

        public ICommand 按钮
        {
            get => _按钮;
            set => SetProperty(ref _按钮, value, "按钮");
        }
    }

    public override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_活动列表);
        StartCoroutine(CheckBattleAsync());
    }

    IEnumerator CheckBattleAsync()
    {
        // If the object is deactivated before the half second ends, Unity stops the coroutine and
        // the 游戏登录 operation is not sent.
        yield return new WaitForSeconds(0.5f);
        NetworkFactory.SendOperationEvent(OperationEventCode.游戏登录, new object[] { });
    }
}
