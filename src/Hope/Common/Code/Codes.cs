namespace Hope.Common.Code
{
    /// <summary>
    /// Operation codes of requests to the game server. OperationEvent carries a sub-operation whose
    /// OperationEventCode is in the parameters.
    /// </summary>
    public enum OperationCode : byte
    {
        Auth = 1,
        EnterGame,
        PlayerCreate,
        Logout,
        BlockChat,
        OperationEvent,
    }

    /// <summary>
    /// Codes of server events. SubEvent carries a SubEventCode in the parameters.
    /// </summary>
    public enum EventCode : byte
    {
        SubEvent = 1,
        DbEvent,
        OpenTipsEvent,
        OpenAlertPanelEvent,
        OpenConfirmPanelEvent,
        OpenMessagePop,
        OpenUiNode,
        OpenNpcMenu,
        SendSignal,
    }

    /// <summary>
    /// Response codes. Every value fits in a byte, since some readers compare them as byte.
    /// </summary>
    public enum ReturnCode : short
    {
        Ok = 0,
        AuthenticationFail = 1,
        ClientVersionTooOld = 2,
        角色不存在 = 3,
        故障跳转跨服 = 4,
    }

    /// <summary>
    /// Sent as a short by SendOperationEvent. 9078 and 9079 are sent as raw numbers by the reset
    /// buttons, so no member takes them.
    /// </summary>
    public enum OperationEventCode : short
    {
        InvokeActivityMenu = 1,
        网络延迟时间变化, 切换游戏画面, 可见在线玩家, 游戏登录, 兑换礼包, 打开评论, 人物_改名, 改名,
        洪荒_人物信息, 洪荒_人物属性, 货币_更新, 洪荒_修行列表, 提升修行等级, 排行榜_通天塔排行榜,
        种族_列表, 种族_详情, 种族_升级, 种族_装备, 种族_卸下, 洪荒_种族_重置,
        洪荒_商店商品列表, 购买, 购买商品,
        洪荒_法宝列表, 洪荒_激活法宝, 穿戴法宝, 卸下法宝, 法宝强化,
        洪荒_技能列表, 洪荒_技能详情, 洪荒_激活技能, 洪荒_去除技能, 洪荒_技能升级,
        洪荒_神魂_列表, 洪荒_洪荒神魂_升级, 洪荒_神魂升级, 洪荒_获取羁绊列表, 洪荒_点击物品,
        洪荒_道具列表, 洪荒_道具详情, 洪荒_升级道具,
        洪荒_装备_已装备列表, 洪荒_装备_未装备列表, 洪荒_装备_试穿, 洪荒_装备_一键出售,
        洪荒_装备按钮, 洪荒_装备锁定, 洪荒_装备解锁, 洪荒_装备出售,
        洪荒_阵法总数列表, 洪荒_升级阵法, 洪荒_装备阵法, 洪荒_卸下阵法, 洪荒_强化阵法,
        洪荒_活动列表, 洪荒_挑战boss, 戒备,
        快速挑战, 连续战斗, 广告翻倍, 挂机签到, 快速扫荡, 请求战斗开始,
        查询免广告时间, 领取免广告时间,
    }

    /// <summary>
    /// Sent by the server under ParameterCode.Code of EventCode.SubEvent, as a short.
    /// </summary>
    public enum SubEventCode : short
    {
        Mmo_调试信息 = 1,
        Ui_打开视图, 界面_关闭全部, 重置断开原因, 打开浏览器, 打开淘宝, 打开QQ群, 任务对话_展示, 提示_获得活动,
        答题任务, 道具_输入使用数量, Tap_打开评论,
        洪荒_人物信息, 洪荒_人物属性, 货币_更新, 洪荒_修行列表, 排行榜_通天塔排行榜,
        洪荒_种族列表, 洪荒_种族详情, 洪荒_商店商品列表, 洪荒_商品详情,
        洪荒_法宝列表, 洪荒_法宝详情, 洪荒_技能列表, 洪荒_技能详情, 洪荒_神魂列表, 洪荒_神魂详情, 洪荒_羁绊列表,
        洪荒_道具列表, 洪荒_道具详情,
        洪荒_装备_已装备列表, 洪荒_装备_未装备列表, 洪荒_装备_添加_已激活, 洪荒_装备_添加_未激活,
        洪荒_装备_删除_已激活, 洪荒_装备_删除_未激活, 洪荒_装备_一键出售完成, 洪荒_装备详情,
        洪荒_阵法列表, 洪荒_阵法详情, 洪荒_活动列表, 洪荒_怪物列表, 洪荒_战斗准备,
        广告特权信息, 福利_加载聚合广告,
    }

    /// <summary>
    /// Keys of parameters and of the rows inside them. Several names share a key, as the readers of
    /// the same data agree. Code and OperationEventCode use keys that no data uses.
    /// </summary>
    public enum ParameterCode : byte
    {
        Id = 0, ItemId = 0,
        List = 1, 道具列表 = 1, 名字 = 1, 会话_道具名字 = 1,
        道具_分类 = 2, 属性值 = 2, 会话_会话状态 = 2,
        道具_名字 = 3, Name = 3,
        道具_等级 = 4, Level = 4,
        道具_拥有数量 = 5,
        道具_升级需要数量 = 6,
        道具_品质 = 7, QualityType = 7,
        属性列表 = 9,
        道具_是否已装备 = 13, IsActive = 13,
        ItemEquipmentType = 14,
        Page = 20,
        PageAmount = 21,
        消耗元宝 = 22,
        消耗银币 = 23,
        消耗灵石 = 24,
        CP文本 = 25,
        Code = 254,
        OperationEventCode = 255,
    }

    public enum PlayerInfoCode : byte { 商店商品列表 = 1, 属性 = 1, 角色名 = 3, 等级 = 5, 经验 = 6, 升级需要经验 = 7 }

    public enum PlayerInfoToTheCode : byte { 修行列表 = 1 }

    public enum MoneyTypeCode : byte { 银币 = 1, 唯一元宝 = 3 }

    public enum SkillCode : byte { Id = 0, 名称 = 3, 等级 = 4, 品质 = 7, 描述 = 10, 升级消耗元宝 = 22, 升级消耗灵石 = 24 }

    public enum ShopItemCode : byte { UID = 0, 名 = 3, 品质 = 7, 价格 = 8 }

    public enum PropertyCode : byte { 名称 = 1, 值 = 2 }

    public enum DataKeyCode : byte { Value = 1 }

    public enum MonsterInfoCode : byte { 监牢怪物列表 = 1 }

    public enum MonsterCode : byte { UID = 0, 副本ID = 2, 名 = 3, 等级 = 4 }

    public enum QualityTypeCode : byte { 白色 = 1, 绿色 = 2, 蓝色 = 3, 红色 = 4, 金色 = 5 }

    /// <summary>
    /// In the order of 装备视图's slots and part filter.
    /// </summary>
    public enum ItemEquipmentType : byte { 武器 = 1, 头盔, 内甲, 外甲, 左戒指, 右戒指, 左护手, 右护手, 裤子, 鞋子 }

    public enum BattleCamp : byte { 空, 红方, 蓝方 }

    public enum BattleRow : byte { 前排, 后排 }

    public enum BattleUnitOrder : byte { Order1, Order2, Order3, Order4, Order5 }

    public enum OsType : byte { 安卓 = 1 }

    public enum PublishType : byte { }

    public enum EquipmentStyle : byte { }

    public enum CountryTypeCode : byte { }

    public enum FactionNationType : byte { }

    public enum WeaponEffectType : byte { }
}
