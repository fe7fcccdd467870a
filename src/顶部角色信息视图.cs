/*
 * Backs the top bar of character info. On show it requests player info and a currency update, and
 * the matching sub events, subscribed while enabled, fill the bound name, level, experience, realm
 * and currency fields. It also drives a rename panel through 显示改名界面 and 新名字, sending the rename
 * operation on confirm. A rate button sends a request, and the review screen opens only when the
 * server answers with the Tap_打开评论 event. OnStart has to run before the buttons are used, because
 * it creates their commands.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;


public class 顶部角色信息视图 : BaseViewModel<顶部角色信息视图>
{
    private string _境界;
    private string _角色名;
    private int _playerId;
    private int _等级;
    private long _经验;
    private long _经验上限;
    private float _经验条;
    private long _银币;
    private long _元宝;
    private ICommand _游戏打分按钮;
    private ICommand _改名按钮;
    private ICommand _关闭改名按钮;
    private ICommand _确认改名按钮;
    private string _新名字;
    private bool _显示改名界面;

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_人物信息, On洪荒_人物信息);
        NetworkFactory.AddSubEventListener(SubEventCode.货币_更新, On货币_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.Tap_打开评论,OnTap_打开评论);
    }
    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_人物信息, On洪荒_人物信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.货币_更新, On货币_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Tap_打开评论, OnTap_打开评论);
    }

    private void On货币_更新(EventData response)
    {
        long silver;
        // Currency amounts are keyed by MoneyTypeCode values cast to byte; both fields are
        // overwritten on every update.
        response.Parameters.TryReadDic((byte)MoneyTypeCode.银币, out silver);
        long ingots;
        response.Parameters.TryReadDic((byte)MoneyTypeCode.唯一元宝, out ingots);
        银币 = silver;
        元宝 = ingots;
    }

    /// <summary>
    /// 洪荒人物角色信息
    /// </summary>
    private void On洪荒_人物信息(EventData response)
    {
        string 角色名;
        response.Parameters.TryReadDic((byte)PlayerInfoCode.角色名, out 角色名);
        int 等级;
        response.Parameters.TryReadDic((byte)PlayerInfoCode.等级, out 等级);
        long 经验;
        response.Parameters.TryReadDic((byte)PlayerInfoCode.经验, out 经验);
        long 经验上限;
        response.Parameters.TryReadDic((byte)PlayerInfoCode.升级需要经验, out 经验上限);
        int playerId;
        // Player id and realm are read with literal keys rather than PlayerInfoCode values.
        response.Parameters.TryReadDic(2, out playerId);

        string 境界;
        response.Parameters.TryReadDic(38, out 境界);
        this.角色名 = 角色名;
        this.等级 = 等级;
        PlayerId = playerId;
        this.经验 = 经验;
        this.经验上限 = 经验上限;
        // Float ratio for the progress bar: 300 of 1200 gives 0.25. A cap of 0 gives Infinity, or
        // NaN when experience is also 0.
        this.经验条 = ((float)经验) / 经验上限;
        this.境界 = 境界;

        // Seeds the rename input with the current name and closes the panel, so each new info
        // event discards any unconfirmed edit.
        新名字 = 角色名;

        显示改名界面 = false;
    }

    public string 境界
    {
        get { return _境界; }
        set { SetProperty(ref _境界, value); }
    }
    public string 角色名
    {
        get { return _角色名; }
        set { SetProperty(ref _角色名, value); }
    }
    public int PlayerId
    {
        get { return _playerId; }
        set { SetProperty(ref _playerId, value); }
    }
    public int 等级
    {
        get { return _等级; }
        set { SetProperty(ref _等级, value); }
    }
    public long 经验
    {
        get { return _经验; }
        set { SetProperty(ref _经验, value); }
    }
    public long 经验上限
    {
        get { return _经验上限; }
        set { SetProperty(ref _经验上限, value); }
    }
    public float 经验条
    {
        get { return _经验条; }
        set { SetProperty(ref _经验条, value); }
    }
    public long 银币
    {
        get { return _银币; }
        set { SetProperty(ref _银币, value); }
    }
    public long 元宝
    {
        get { return _元宝; }
        set { SetProperty(ref _元宝, value); }
    }

    /// <summary>
    /// 游戏打分按钮
    /// </summary>
    public ICommand 游戏打分按钮
    {
        get => _游戏打分按钮;
        set => SetProperty(ref _游戏打分按钮, value);
    }

    public ICommand 改名按钮
    {
        get => _改名按钮;
        set => SetProperty(ref _改名按钮, value);
    }

    public ICommand 关闭改名按钮
    {
        get => _关闭改名按钮;
        set => SetProperty(ref _关闭改名按钮, value);
    }

    public ICommand 确认改名按钮
    {
        get => _确认改名按钮;
        set => SetProperty(ref _确认改名按钮, value);
    }

    public string 新名字
    {
        get => _新名字;
        set => SetProperty(ref _新名字, value);
    }



    public bool 显示改名界面
    {
        get => _显示改名界面;
        set => SetProperty(ref _显示改名界面, value);
    }

    protected override void OnStart()
    {
        // Commands are created here rather than in field initializers, so the bound buttons do
        // nothing until OnStart has run.
        游戏打分按钮 = new DelegateCommand(点击游戏打分按钮);
        显示改名界面 = false;
        改名按钮 = new DelegateCommand(点击改名按钮);
        关闭改名按钮 = new DelegateCommand(点击关闭改名按钮);
        确认改名按钮 = new DelegateCommand(点击确认改名按钮);
    }

    private void 点击确认改名按钮()
    {
        // Sends the typed name as the only parameter. The panel stays open here and closes only
        // through the close button or a later player info event.
        NetworkFactory.SendOperationEvent(OperationEventCode.人物_改名, new object[] { 新名字 });
    }

    private void 点击关闭改名按钮()
    {
        显示改名界面 = false;
    }

    private void 点击改名按钮()
    {
        显示改名界面 = true;
    }


    private void 点击游戏打分按钮()
    {
        // Sends an empty operation; the review opens only when the Tap_打开评论 sub event comes back
        // and OnTap_打开评论 runs.
        NetworkFactory.SendOperationEvent(OperationEventCode.打开评论,new object[] { });
    }

    private void OnTap_打开评论(EventData response)
    {
        JavaManager.Instance.OpenReview();
    }

    public override void OnShowStart()
    {
        Debug.LogFormat("OnShowStart 开始更新游戏登录视图的数据");
        // Both requests are answered through the sub events subscribed in OnEnable, which fill the
        // fields above.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_人物信息, new object[] { });
        NetworkFactory.SendOperationEvent(OperationEventCode.货币_更新, new object[] { });
    }
}
