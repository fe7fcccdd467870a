/*
 * Holds the battle screen's state: the current monster and dungeon from the battle-preparation
 * sub-event, the unit and message lists, and commands for check-in, ad doubling, quick challenge,
 * continuous battle and sweep. Every command sends its operation with MasterId, the short read
 * from key 0 of the latest preparation event. AddMessage appends each message to the on-screen
 * list and to the static MessageCache, which 战报详情视图 reads to build its report.
 */
using Peppermint.DataBinding;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Hope.Common.Code;
using ExitGames.Client.Photon;




public class 战斗视图 : BaseViewModel<战斗视图>
{
    private ICommand _广告按钮;
    private ICommand _签到按钮;
    private ICommand _开始战斗按钮;
    private ICommand _扫荡按钮;
    private ICommand _停止战斗按钮;
    private string _怪物名字;
    private bool _挑战;
    private string _副本名字;
    private int _怪物等级; // 当前副本中怪物等级
    public short 模拟战斗ID;
    /// <summary>
    /// This list is static, so it outlives view instances and is shared with 战报详情视图. OnBattleStart
    /// clears MessageList but leaves this cache untouched.
    /// </summary>
    public static List<string> MessageCache = new List<string>();


    public ObservableList<BattleItemViewModel> RedList { get; set; } = new ObservableList<BattleItemViewModel>();
    public ObservableList<BattleItemViewModel> BlueList { get; set; } = new ObservableList<BattleItemViewModel>();
    public ObservableList<MessageItemViewModel> MessageList { get; set; } = new ObservableList<MessageItemViewModel>();
    private ScrollRect messageScrollView;
    /// <summary>
    /// Monster id sent with every battle operation. Each preparation event replaces it.
    /// </summary>
    public short MasterId;
    private bool _连续战斗中;
    public ScrollRect MessageScrollView { get => messageScrollView; set => messageScrollView = value; }

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_战斗准备, On洪荒_战斗准备);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_战斗准备, On洪荒_战斗准备);
    }

    private void On洪荒_战斗准备(EventData response)
    {
        // Parameter keys are 0 for the monster id (a short), 16 for the monster name, 17 for the
        // dungeon name, 4 for the monster level, 18 for the continuous-battle flag and 20 for the
        // challenge flag.
        GameUtils.TryReadDic(response.Parameters, 0, out short 怪物的MasterId);
        GameUtils.TryReadDic(response.Parameters, 16, out string 当前怪物名字);
        GameUtils.TryReadDic(response.Parameters, 17, out string 当前副本名字);
        GameUtils.TryReadDic(response.Parameters, 4, out int 当前副本中怪物等级);
        // This out variable shadows the field of the same name. The field therefore changes only
        // through the 连续战斗中 setter below, which also notifies bindings.
        GameUtils.TryReadDic(response.Parameters, 18, out bool _连续战斗中);
        GameUtils.TryReadDic(response.Parameters, 20, out bool 是否挑战);
        挑战 = 是否挑战;
        MasterId = 怪物的MasterId;
        怪物名字 = 当前怪物名字;
        怪物等级 = 当前副本中怪物等级;
        副本名字 = 当前副本名字;
        连续战斗中 = _连续战斗中;
        Debug.LogFormat("MasterIdMasterIdMasterIdMasterIdMasterId=" + MasterId);
    }


    private void OnSignal(Doozy.Runtime.Signals.Signal signal)
    {
        Debug.LogFormat("OnSignal here");

    }

    void On关闭按钮()
    {

    }

    private void 点击签到按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.挂机签到, MasterId);
    }
    private void 点击广告按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.广告翻倍, MasterId);
    }
    private void 点击开停止战斗按钮()
    {
        // OnStart binds this to 停止战斗按钮. It sends the same 连续战斗 operation whatever the current
        // 连续战斗中 value is.
        NetworkFactory.SendOperationEvent(OperationEventCode.连续战斗, MasterId);
    }
    private void 点击开始战斗按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.快速挑战, MasterId);
    }
    private void 点击扫荡按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.快速扫荡, MasterId);
    }
    protected override void OnStart()
    {
        开始战斗按钮 = new DelegateCommand(点击开始战斗按钮);
        停止战斗按钮 = new DelegateCommand(点击开停止战斗按钮);
        广告按钮 = new DelegateCommand(点击广告按钮);
        签到按钮 = new DelegateCommand(点击签到按钮);
        关闭按钮 = new DelegateCommand(On关闭按钮);
        扫荡按钮 = new DelegateCommand(点击扫荡按钮);
    }

    public void OnBattleStart()
    {
        Instance.RedList.Clear();
        Instance.BlueList.Clear();
        Instance.MessageList.Clear();

        //如果正在显示主界面
        if (首页视图.Instance.HomeView.isVisible)
        {
            // 不是战斗界面
            short code = 0;
            // The 0 is held in a short local so that a short is passed, the same type as the
            // MasterId sent by the other operations.
            NetworkFactory.SendOperationEvent(OperationEventCode.请求战斗开始, code);
        }
    }

    public ICommand 广告按钮
    {
        get
        {
            return _广告按钮;
        }

        set
        {
            this.SetProperty(ref _广告按钮, value, "广告按钮");
        }
    }

    public ICommand 签到按钮
    {
        get
        {
            return _签到按钮;
        }

        set
        {
            this.SetProperty(ref _签到按钮, value, "签到按钮");
        }
    }

    public ICommand 开始战斗按钮
    {
        get
        {
            return _开始战斗按钮;
        }

        set
        {
            this.SetProperty(ref _开始战斗按钮, value, "开始战斗按钮");
        }
    }

    public ICommand 扫荡按钮
    {
        get
        {
            return _扫荡按钮;
        }

        set
        {
            this.SetProperty(ref _扫荡按钮, value, "扫荡按钮");
        }
    }

    public ICommand 停止战斗按钮
    {
        get
        {
            return _停止战斗按钮;
        }

        set
        {
            this.SetProperty(ref _停止战斗按钮, value, "停止战斗按钮");
        }
    }

    public string 怪物名字
    {
        get
        {
            return _怪物名字;
        }

        set
        {
            this.SetProperty(ref _怪物名字, value, "怪物名字");
        }
    }

    public bool 挑战
    {
        get
        {
            return _挑战;
        }

        set
        {
            this.SetProperty(ref _挑战, value, "挑战");
        }
    }

    public string 副本名字
    {
        get
        {
            return _副本名字;
        }

        set
        {
            this.SetProperty(ref _副本名字, value, "副本名字");
        }
    }

    public int 怪物等级
    {
        get
        {
            return _怪物等级;
        }

        set
        {
            this.SetProperty(ref _怪物等级, value, "怪物等级");
        }
    }

    public bool 连续战斗中
    {
        get
        {
            return _连续战斗中;
        }

        set
        {
            this.SetProperty(ref _连续战斗中, value, "连续战斗中");
        }
    }



    public void AddMessage(string message)
    {
        MessageList.Add(new MessageItemViewModel() { Message = message });
        // The scroll is deferred to the end of the frame so the new row is laid out before the
        // view moves to the bottom.
        StartCoroutine(ScrollDown());

        //记录到缓存中
        var maxCount = 500;
        // Example: at 501 entries, num is 1 and the loop runs for i = 0 and i = 1, removing the 2
        // oldest to leave 499, and the add then brings the count to 500. At 500 entries nothing is
        // removed and the add gives 501, so the cache stays at 500 or 501.
        if (MessageCache.Count > maxCount)
        {
            int num = MessageCache.Count - maxCount;
            for (int i = 0; i <= num; i++)
            {
                // RemoveAt(0) drops the oldest message, because new messages are always added at
                // the end.
                MessageCache.RemoveAt(0);
            }
        }
        MessageCache.Add(message);
    }

    IEnumerator ScrollDown()
    {
        yield return new WaitForEndOfFrame();
        if (MessageScrollView != null)
        {
            MessageScrollView.verticalNormalizedPosition = 0;
        }
    }

    /// <summary>
    /// Wraps one message string so that MessageList rows can bind to it.
    /// </summary>
    public class MessageItemViewModel : BindableObject
    {
        private string _message;
        public string Message
        {
            get
            {
                return _message;
            }

            set
            {
                this.SetProperty(ref _message, value, "Message");
            }
        }
    }

    /// <summary>
    /// Bindable entry for one unit held in RedList or BlueList. Id is a plain field, so changing it
    /// raises no notification.
    /// </summary>
    public class BattleItemViewModel : BindableObject
    {
        public BattleUnitId Id;

        /// <summary>
        /// Buffs are kept in their own observable list, so bindings see buffs being added and
        /// removed without the unit entry being replaced.
        /// </summary>
        public ObservableList<BattleItemBuffViewModel> Buffs { get; set; } = new ObservableList<BattleItemBuffViewModel>();


        private string _unitName;
        private int _level;
        private int _hpMax;
        private int _hp;
        private float _hpBar;

        public string UnitName
        {
            get
            {
                return _unitName;
            }

            set
            {
                this.SetProperty(ref _unitName, value, "UnitName");
            }
        }

        public int Level
        {
            get
            {
                return _level;
            }

            set
            {
                this.SetProperty(ref _level, value, "Level");
            }
        }

        public int HpMax
        {
            get
            {
                return _hpMax;
            }

            set
            {
                this.SetProperty(ref _hpMax, value, "HpMax");
            }
        }

        public int Hp
        {
            get
            {
                return _hp;
            }

            set
            {
                this.SetProperty(ref _hp, value, "Hp");
            }
        }

        public float HpBar
        {
            get
            {
                return _hpBar;
            }

            set
            {
                this.SetProperty(ref _hpBar, value, "HpBar");
            }
        }
    }

    public class BattleItemBuffViewModel : BindableObject
    {
        private string _buffName;

        public string BuffName
        {
            get
            {
                return _buffName;
            }

            set
            {
                this.SetProperty(ref _buffName, value, "BuffName");
            }
        }
    }



}
