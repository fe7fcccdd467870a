/*
 * Drives the game's screens through the Harness command channel. Each test enters the game against
 * the canned server and shows a view. It waits for the view's lists to fill from server replies
 * and reads bound view-model values by dotted path. It then clicks buttons and checks the request
 * each click sends. The helpers below wrap the recurring patterns: show and wait for rows, open a
 * detail view and wait for it, and click and expect a request.
 */
using System.Collections;
using Hope.Common.Code;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Harness;

public class ScreenTests
{
    /// <summary>
    /// Prefix of the canned objects' ids. Expected requests append a two-digit suffix such as 01 or
    /// 63 to name one item.
    /// </summary>
    const string Id = "65b0000000000000000000";

    /// <summary>
    /// Get returns the bound collection as object; casting to IList lets any list type be counted.
    /// </summary>
    static int Count(string path) => ((IList)Get(path)).Count;

    /// <summary>
    /// Waits rather than asserts, because rows appear only after the server's reply to the shown
    /// view has been processed.
    /// </summary>
    static void Shows(string view, string list, int rows)
    {
        Do("show " + view);
        Until(() => Count(list) == rows);
    }

    /// <summary>
    /// Detail views become visible after the click, so visibility is polled. Comparing with
    /// true.Equals also copes with a null result before the view exists.
    /// </summary>
    static void Opens(string click, string detail)
    {
        Do("click " + click);
        Until(() => true.Equals(Get(detail + ".isVisible")));
    }

    /// <summary>
    /// Pairs a click with the request it must produce; Sent checks that the harness recorded that
    /// request text.
    /// </summary>
    static void Clicks(string path, string sent)
    {
        Do("click " + path);
        Sent(sent);
    }

    /// <summary>
    /// Expected colours come from ToQualityColor, so the assertion checks which quality was mapped,
    /// not literal colour values.
    /// </summary>
    static object Color(QualityTypeCode quality) => quality.ToQualityColor();

    [Fact]
    public void TopBarShowsThePlayerAndRenames()
    {
        InGame();
        Do("show 顶部角色信息视图");
        // Waiting for the realm label makes the profile fields ready to read. The experience bar
        // of 0.25 is 250 out of 1000.
        Until(() => "炼气期".Equals(Get("顶部角色信息视图.境界")));
        Assert.Equal(("测试玩家", 12, 250L, 1000L, 0.25f), (Get("顶部角色信息视图.角色名"), Get("顶部角色信息视图.等级"), Get("顶部角色信息视图.经验"), Get("顶部角色信息视图.经验上限"), Get("顶部角色信息视图.经验条")));
        Until(() => 888L.Equals(Get("顶部角色信息视图.元宝")));
        Assert.Equal(1234567L, Get("顶部角色信息视图.银币"));
        // The rename button opens the dialog and the new name is typed before confirming. The top
        // bar sends 人物_改名, while the character screen below sends 改名.
        Do("click 顶部角色信息视图.改名按钮", "set 顶部角色信息视图.新名字 新名");
        Assert.Equal(true, Get("顶部角色信息视图.显示改名界面"));
        Clicks("顶部角色信息视图.确认改名按钮", "[game] 人物_改名 1=新名");
        Do("click 顶部角色信息视图.关闭改名按钮");
        Assert.Equal(false, Get("顶部角色信息视图.显示改名界面"));
        // Rating sends 打开评论 and also calls the native openReview hook, which the harness records.
        Clicks("顶部角色信息视图.游戏打分按钮", "[game] 打开评论");
        Saw("openReview()");
    }

    [Fact]
    public void CharacterScreenShowsInfoAttributesAndRenames()
    {
        InGame();
        // Two attribute rows are expected. Row 0 holds the attack name and its gain as text.
        Shows("人物界面视图", "人物界面视图.人物属性列表", 2);
        Until(() => "测试玩家".Equals(Get("人物界面视图.角色名")));
        Assert.Equal(("攻击", "120"), (Get("人物界面视图.人物属性列表.0.Name"), Get("人物界面视图.人物属性列表.0.GainValue")));
        Assert.Equal((12, 250L, "20001"), (Get("人物界面视图.等级"), Get("人物界面视图.经验"), Get("人物界面视图.PlayerId")));
        Do("click 人物界面视图.改名按钮", "set 人物界面视图.新名字 新名");
        Assert.Equal(true, Get("人物界面视图.显示改名界面"));
        Clicks("人物界面视图.确认改名按钮", "[game] 改名 1=新名");
    }

    [Fact]
    public void PracticeListShowsDefencesUnderTheirNames()
    {
        InGame();
        Shows("修行视图", "修行视图.ItemList", 3);
        // The rows come out as 血量, 防御, 攻击, each named by its attribute.
        Assert.Equal(new[] { "血量", "防御", "攻击" }, ((IList)Get("修行视图.ItemList")).Cast<修行视图.ItemViewModel>().Select(i => i.名字));
        Assert.Equal((100, 5, Color(QualityTypeCode.绿色)), (Get("修行视图.ItemList.0.消耗元宝"), Get("修行视图.ItemList.0.消耗灵石"), Get("修行视图.ItemList.0.颜色")));
        // Row 0's button asks for a level-up of the item with suffix 01.
        Clicks("修行视图.ItemList.0.按钮", $"[game] 提升修行等级 1={Id}01");
    }

    [Fact]
    public void RankingFillsItsRows()
    {
        InGame();
        Shows("排行视图", "排行视图.ItemList", 2);
        // Row 0 carries the name, rank and floor count from the ranking reply.
        Assert.Equal(("玩家甲", 1, 30), (Get("排行视图.ItemList.0.名字"), Get("排行视图.ItemList.0.名次"), Get("排行视图.ItemList.0.层数")));
        Assert.Equal("玩家乙", Get("排行视图.ItemList.1.名字"));
    }

    [Fact]
    public void RacesSplitAndTheirDetailButtons()
    {
        InGame();
        // Races are split into activated and not-activated lists with one entry each, and the
        // activated count reads 1.
        Shows("种族视图", "种族视图.已激活列表", 1);
        Assert.Equal((1, 1, "青丘"), (Count("种族视图.未激活列表"), Get("种族视图.已激活数量"), Get("种族视图.未激活列表.0.名字")));
        Opens("种族视图.已激活列表.0.按钮", "种族详情视图");
        // Opening the detail also requests that race's details, suffix 11.
        Assert.True(Server.Saw($"[game] 种族_详情 1={Id}11"));
        // The detail shows its costs in ingots, silver and spirit stones, plus two attribute rows.
        Assert.Equal(("炎黄", 100, 5000, 10, 2), (Get("种族详情视图.名字"), Get("种族详情视图.消耗元宝"), Get("种族详情视图.消耗银币"), Get("种族详情视图.消耗灵石"), Count("种族详情视图.属性列表")));
        Clicks("种族详情视图.升级按钮", $"[game] 种族_升级 1={Id}11");
        Clicks("种族详情视图.重置按钮", $"[game] 洪荒_种族_重置 1={Id}11");
        // Reset keeps the detail view visible, whereas equip closes it.
        Assert.Equal(true, Get("种族详情视图.isVisible"));
        Clicks("种族详情视图.装备按钮", $"[game] 种族_装备 1={Id}11");
        Assert.Equal(false, Get("种族详情视图.isVisible"));
        Clicks("种族详情视图.卸下按钮", $"[game] 种族_卸下 1={Id}11");
        // Reopening first makes sure the close button hides a detail that was opened again.
        Opens("种族视图.已激活列表.0.按钮", "种族详情视图");
        Do("click 种族详情视图.关闭按钮");
        Assert.Equal(false, Get("种族详情视图.isVisible"));
    }

    [Fact]
    public void ShopItemsDetailAndBuyButtons()
    {
        InGame();
        Shows("商店视图", "商店视图.ItemList", 2);
        Until(() => 888L.Equals(Get("商店视图.元宝")));
        Assert.Equal(("天灵石", 200, Color(QualityTypeCode.红色)), (Get("商店视图.ItemList.1.名字"), Get("商店视图.ItemList.1.价格"), Get("商店视图.ItemList.1.颜色")));
        Opens("商店视图.ItemList.0.按钮", "商店详情视图");
        // Opening a shop item's detail sends 购买 with the goods id 101, not a prefixed object id.
        Assert.True(Server.Saw("[game] 购买 1=101"));
        Assert.Equal(("回春丹", "恢复气血", 50, 1), (Get("商店详情视图.名字"), Get("商店详情视图.描述"), Get("商店详情视图.价格"), Count("商店详情视图.属性列表")));
        // Buttons 1 to 6 buy quantities 1, 10, 100, 4, 5 and 6. Button i reads array entry i - 1,
        // so button 3 sends 2=100.
        for (var i = 1; i <= 6; i++) Clicks($"商店详情视图.购买按钮{i}", $"[game] 购买商品 1=101 2={new[] { 1, 10, 100, 4, 5, 6 }[i - 1]}");
        Do("click 商店详情视图.关闭按钮");
        Assert.Equal(false, Get("商店详情视图.isVisible"));
    }

    [Fact]
    public void TreasuresSplitAndTheirDetailButtons()
    {
        InGame();
        Shows("法宝视图", "法宝视图.已激活列表", 1);
        // The activated treasure shows 10 as the amount needed for its next upgrade.
        Assert.Equal((1, 1, 10), (Count("法宝视图.未激活列表"), Get("法宝视图.已激活数量"), Get("法宝视图.已激活列表.0.升级需要数量")));
        Opens("法宝视图.已激活列表.0.按钮", "法宝详情视图");
        Assert.True(Server.Saw($"[game] 洪荒_激活法宝 1={Id}21"));
        Assert.Equal(("番天印", "上古法宝", 300, 1), (Get("法宝详情视图.名字"), Get("法宝详情视图.介绍"), Get("法宝详情视图.消耗"), Count("法宝详情视图.属性列表")));
        Clicks("法宝详情视图.升级按钮", $"[game] 法宝强化 1={Id}21");
        // The treasure reset goes out under the numeric operation 9079, and the skill reset below
        // under 9078.
        Clicks("法宝详情视图.重置按钮", $"[game] 9079 1={Id}21");
        Clicks("法宝详情视图.装备按钮", $"[game] 穿戴法宝 1={Id}21");
        Assert.Equal(false, Get("法宝详情视图.isVisible"));
        Clicks("法宝详情视图.卸下按钮", $"[game] 卸下法宝 1={Id}21");
        Opens("法宝视图.已激活列表.0.按钮", "法宝详情视图");
        Do("click 法宝详情视图.关闭按钮");
        Assert.Equal(false, Get("法宝详情视图.isVisible"));
    }

    [Fact]
    public void SkillsSplitAndTheirDetailButtons()
    {
        InGame();
        Shows("技能视图", "技能视图.已激活列表", 1);
        Assert.Equal((1, 1, "金钟罩"), (Count("技能视图.未激活列表"), Get("技能视图.已激活数量"), Get("技能视图.未激活列表.0.名字")));
        Opens("技能视图.已激活列表.0.按钮", "技能详情视图");
        Assert.True(Server.Saw($"[game] 洪荒_技能详情 1={Id}31"));
        // The final value shows the activated skill is marked as equipped.
        Assert.Equal(("火球术", "造成火焰伤害", 50, 1000, 3, true), (Get("技能详情视图.名字"), Get("技能详情视图.描述"), Get("技能详情视图.消耗元宝"), Get("技能详情视图.消耗银币"), Get("技能详情视图.消耗灵石"), Get("技能详情视图.是否已装备")));
        Clicks("技能详情视图.升级按钮", $"[game] 洪荒_技能升级 1={Id}31");
        Clicks("技能详情视图.重置按钮", $"[game] 9078 1={Id}31");
        Clicks("技能详情视图.装备按钮", $"[game] 洪荒_激活技能 1={Id}31");
        Assert.Equal(false, Get("技能详情视图.isVisible"));
        Clicks("技能详情视图.卸下按钮", $"[game] 洪荒_去除技能 1={Id}31");
        Opens("技能视图.已激活列表.0.按钮", "技能详情视图");
        Do("click 技能详情视图.关闭按钮");
        Assert.Equal(false, Get("技能详情视图.isVisible"));
    }

    [Fact]
    public void SpiritsListAndDetail()
    {
        InGame();
        Shows("神魂视图", "神魂视图.ItemList", 2);
        // Row 0 shows 2 owned against 5 needed for an upgrade.
        Assert.Equal(("青龙", 2, 5), (Get("神魂视图.ItemList.0.名字"), Get("神魂视图.ItemList.0.拥有数量"), Get("神魂视图.ItemList.0.升级需要数量")));
        Opens("神魂视图.ItemList.0.按钮", "神魂详情视图");
        Assert.True(Server.Saw($"[game] 洪荒_洪荒神魂_升级 1={Id}41"));
        Assert.Equal(("青龙", "长安", 1), (Get("神魂详情视图.名字"), Get("神魂详情视图.城池"), Count("神魂详情视图.属性列表")));
        Clicks("神魂详情视图.升级按钮", $"[game] 洪荒_神魂升级 1={Id}41");
        Do("click 神魂详情视图.关闭按钮");
        Assert.Equal(false, Get("神魂详情视图.isVisible"));
    }

    [Fact]
    public void BondsListAndClick()
    {
        InGame();
        Shows("羁绊视图", "羁绊视图.ItemList", 2);
        // Only the first bond is active. Clicking the inactive row 1 sends the value 2, not a
        // prefixed id.
        Assert.Equal(("桃园结义", "攻击+5%", true, false), (Get("羁绊视图.ItemList.0.名字"), Get("羁绊视图.ItemList.0.介绍"), Get("羁绊视图.ItemList.0.IsActive"), Get("羁绊视图.ItemList.1.IsActive")));
        Clicks("羁绊视图.ItemList.1.按钮", "[game] 洪荒_点击物品 1=2");
    }

    [Fact]
    public void ItemsListDetailAndUse()
    {
        InGame();
        Shows("道具视图", "道具视图.ItemList", 2);
        Assert.Equal(("经验丹", 3), (Get("道具视图.ItemList.0.名字"), Get("道具视图.ItemList.0.拥有数量")));
        Opens("道具视图.ItemList.0.按钮", "道具详情视图");
        Assert.True(Server.Saw($"[game] 洪荒_道具详情 1={Id}51"));
        Assert.Equal(("使用后获得经验", 1), (Get("道具详情视图.描述"), Count("道具详情视图.属性列表")));
        // Using the item closes its detail view.
        Clicks("道具详情视图.使用按钮", $"[game] 洪荒_升级道具 1={Id}51");
        Assert.Equal(false, Get("道具详情视图.isVisible"));
        Opens("道具视图.ItemList.0.按钮", "道具详情视图");
        Do("click 道具详情视图.关闭按钮");
        Assert.Equal(false, Get("道具详情视图.isVisible"));
    }

    /// <summary>
    /// Shared setup for the equipment tests. It also waits until the weapon slot is filled, because
    /// both tests read slot names right away.
    /// </summary>
    static void EquipmentShown()
    {
        InGame();
        Shows("装备视图", "装备视图.ItemList", 2);
        Until(() => "青铜剑".Equals(Get("装备视图.武器.名字")));
    }

    [Fact]
    public void EquipmentSlotsInventoryAndDetail()
    {
        EquipmentShown();
        // Empty slots read 无, and the inventory starts on page 1 of 2.
        Assert.Equal(("布鞋", "无", 1, 2), (Get("装备视图.鞋子.名字"), Get("装备视图.护甲.名字"), Get("装备视图.当前页"), Get("装备视图.总页数")));
        // The first inventory query sends level 0, quality 0, part 0, warehouse False and page 1
        // as parameters 1 to 5.
        Assert.True(Server.Saw("[game] 洪荒_装备_未装备列表 1=0 2=0 3=0 4=False 5=1"));
        Opens("装备视图.武器.按钮", "装备详情视图");
        Assert.True(Server.Saw($"[game] 洪荒_装备_试穿 1={Id}61"));
        // A is the equipped weapon (suffix 61) and B the compared candidate. Lock, unlock and sell
        // then target the candidate, suffix 63.
        Assert.Equal(("青铜剑", "铁剑", true, true, true), (Get("装备详情视图.名字A"), Get("装备详情视图.名字B"), Get("装备详情视图.就绪A"), Get("装备详情视图.就绪B"), Get("装备详情视图.IsLockB")));
        Clicks("装备详情视图.锁定按钮", $"[game] 洪荒_装备锁定 1={Id}63");
        Clicks("装备详情视图.解锁按钮", $"[game] 洪荒_装备解锁 1={Id}63");
        Clicks("装备详情视图.出售按钮", $"[game] 洪荒_装备出售 1={Id}63");
        // Selling the candidate removes it, leaving one inventory row.
        Until(() => Count("装备视图.ItemList") == 1);
        Opens("装备视图.武器.按钮", "装备详情视图");
        // Equipping swaps them: the candidate becomes the weapon, and the old weapon shows up as
        // inventory row 1.
        Clicks("装备详情视图.装备按钮", $"[game] 洪荒_装备按钮 1={Id}63");
        Assert.Equal(false, Get("装备详情视图.isVisible"));
        Until(() => "铁剑".Equals(Get("装备视图.武器.名字")));
        Until(() => "青铜剑".Equals(Get("装备视图.ItemList.1.名字")));
        // An equipped-list push with no item data must reset the slot to 无 without a
        // NullReferenceException being logged.
        Push("洪荒_装备_已装备列表", JArray.Parse("[{\"sub\": \"洪荒_装备_已装备列表\"}]"));
        Until(() => "无".Equals(Get("装备视图.武器.名字")));
        Assert.False(Printed("NullReferenceException"));
    }

    [Fact]
    public void EquipmentFiltersPagingAndSell()
    {
        EquipmentShown();
        // Clicking an empty slot shows a tip instead of opening the detail view.
        Do("click 装备视图.头盔.按钮");
        Assert.Equal("该部位还未装备", Get("小提示视图.Message"));
        // Each filter setter resends the query with its value in place: LevelIndex goes to
        // parameter 1, QualityIndex to 2 and PartIndex to 3.
        Do("set 装备视图.LevelIndex 3");
        Sent("[game] 洪荒_装备_未装备列表 1=3 2=0 3=0 4=False 5=1");
        Do("set 装备视图.QualityIndex 2", "set 装备视图.PartIndex 10");
        Sent("[game] 洪荒_装备_未装备列表 1=3 2=2 3=10 4=False 5=1");
        // Snapshot of the query count. Setting PartIndex to the value it already has, and paging
        // back from page 1, must add no query.
        var queries = Requests("洪荒_装备_未装备列表");
        Do("set 装备视图.PartIndex 10", "click 装备视图.上一页按钮");
        Assert.Equal("前面没有数据了", ((冒泡消息视图.MessageViewModel)Get("冒泡消息视图.ItemViewModel.0")).Content);
        Clicks("装备视图.下一页按钮", "[game] 洪荒_装备_未装备列表 1=3 2=2 3=10 4=False 5=2");
        Until(() => 1.Equals(Get("装备视图.当前页")));
        // With 2 total pages, moving past page 2 is refused with a bubble message instead of a
        // query.
        Do("set 装备视图.当前页 2", "click 装备视图.下一页按钮");
        Assert.Equal("后面没有数据了", ((冒泡消息视图.MessageViewModel)Get("冒泡消息视图.ItemViewModel.1")).Content);
        // Only the single next-page query has been added since the snapshot.
        Assert.Equal(queries + 1, Requests("洪荒_装备_未装备列表"));
        // The warehouse button sets parameter 4 to True and goes back to page 1.
        Clicks("装备视图.仓库按钮", "[game] 洪荒_装备_未装备列表 1=3 2=2 3=10 4=True 5=1");
        Clicks("装备视图.一键出售蓝色按钮", "[game] 洪荒_装备_一键出售 1=3");
        // The next-page query, the warehouse query and one more query after the bulk sale make
        // three past the snapshot.
        Until(() => Requests("洪荒_装备_未装备列表") == queries + 3);
        // Once disconnected, slot clicks are refused with a network-status tip.
        NetworkFactory.Instance.Disconnect();
        Until(() => NetworkFactory.StatusCode != ExitGames.Client.Photon.StatusCode.Connect);
        Do("click 装备视图.武器.按钮");
        Assert.StartsWith("网络状态异常", (string)Get("小提示视图.Message"));
    }

    [Fact]
    public void FormationsSplitAndTheirDetailButtons()
    {
        InGame();
        Shows("阵法视图", "阵法视图.已激活列表", 1);
        // One formation is in each list, and the activated count is 1.
        Assert.Equal((1, 1), (Count("阵法视图.未激活列表"), Get("阵法视图.已激活数量")));
        Opens("阵法视图.已激活列表.0.按钮", "阵法详情视图");
        Assert.True(Server.Saw($"[game] 洪荒_升级阵法 1={Id}71"));
        Assert.Equal(("八门金锁阵", "全体攻击提升", 30, 2000, 6), (Get("阵法详情视图.名字"), Get("阵法详情视图.介绍"), Get("阵法详情视图.消耗元宝"), Get("阵法详情视图.消耗银币"), Get("阵法详情视图.消耗灵石")));
        Clicks("阵法详情视图.升级按钮", $"[game] 洪荒_强化阵法 1={Id}71");
        Clicks("阵法详情视图.装备按钮", $"[game] 洪荒_装备阵法 1={Id}71");
        // As with the other collections, equipping closes the detail while reset is absent here.
        Assert.Equal(false, Get("阵法详情视图.isVisible"));
        Clicks("阵法详情视图.卸下按钮", $"[game] 洪荒_卸下阵法 1={Id}71");
        Opens("阵法视图.已激活列表.0.按钮", "阵法详情视图");
        Do("click 阵法详情视图.关闭按钮");
        Assert.Equal(false, Get("阵法详情视图.isVisible"));
    }

    [Fact]
    public void HomeActivitiesLeadToDungeonAndBattle()
    {
        InGame();
        Shows("首页视图", "首页视图.活动列表", 2);
        Assert.Equal(("黄巾之乱", "首领", 1, 30), (Get("首页视图.活动列表.0.名字"), Get("首页视图.活动列表.0.类型"), Get("首页视图.活动列表.0.最低等级"), Get("首页视图.活动列表.0.最高等级")));
        Sent("[game] 游戏登录");
        // Clicking an activity signals a load of the dungeon activity node and asks for activity
        // 1's bosses.
        Do("click 首页视图.活动列表.0.按钮");
        Assert.True(Printed("[signal] 加载节点/副本活动"));
        Sent("[game] 洪荒_挑战boss 1=1");
        Until(() => Count("副本活动视图.ItemList") == 2);
        // Boss rows carry name, category and level.
        Assert.Equal(("张角", "黄巾之乱", 10), (Get("副本活动视图.ItemList.0.名字"), Get("副本活动视图.ItemList.0.分类"), Get("副本活动视图.ItemList.0.等级")));
        // Clicking a boss signals the battle node and sends 戒备 with 101.
        Do("click 副本活动视图.ItemList.0.按钮");
        Assert.True(Printed("[signal] 加载节点/战斗"));
        Sent("[game] 戒备 1=101");
        Until(() => "张角".Equals(Get("战斗视图.怪物名字")));
        // The battle view takes the dungeon name and level from the chosen boss; challenge is on
        // and continuous battle is off.
        Assert.Equal(("黄巾之乱", 10, true, false), (Get("战斗视图.副本名字"), Get("战斗视图.怪物等级"), Get("战斗视图.挑战"), Get("战斗视图.连续战斗中")));
    }

    [Fact]
    public void BattleButtonsSendTheMonsterAndMessagesScroll()
    {
        InGame();
        // Param 0 arrives as a short. The view keeps it as MasterId, and every battle button below
        // sends that 7 as parameter 1.
        Push("洪荒_战斗准备", JArray.Parse("[{\"sub\": \"洪荒_战斗准备\", \"params\": {\"0\": {\"short\": 7}, \"16\": \"华雄\"}}]"));
        Until(() => ((short)7).Equals(Get("战斗视图.MasterId")));
        Clicks("战斗视图.开始战斗按钮", "[game] 快速挑战 1=7");
        Clicks("战斗视图.停止战斗按钮", "[game] 连续战斗 1=7");
        Clicks("战斗视图.广告按钮", "[game] 广告翻倍 1=7");
        Clicks("战斗视图.签到按钮", "[game] 挂机签到 1=7");
        Clicks("战斗视图.扫荡按钮", "[game] 快速扫荡 1=7");
        // AddMessage is invoked through the harness with the text as its argument. It appends to
        // both the visible list and the static cache.
        Do("click 战斗视图.AddMessage 华雄发起攻击");
        Assert.Equal((1, "华雄发起攻击"), (Count("战斗视图.MessageList"), 战斗视图.MessageCache.Last()));
        // One frame is run before checking the scroll position; a value of 0 is the bottom of a
        // Unity scroll rect.
        PlayerLoop.Frame();
        Assert.Equal(0f, Get("战斗视图.MessageScrollView.verticalNormalizedPosition"));
        // OnBattleStart clears the message list and asks the server to start a battle with 0.
        Do("show 首页视图", "click 战斗视图.OnBattleStart");
        Assert.Equal(0, Count("战斗视图.MessageList"));
        Sent("[game] 请求战斗开始 1=0");
    }

    [Fact]
    public void BattleMessageCacheStaysNearFiveHundred()
    {
        Harness.Start();
        // Trace: 501 entries plus "new" make 502. The view trims to 500 by dropping "0" and "1",
        // so entry 0 is "2" and the last is "new". One more message leaves 501 untrimmed, so the
        // cache hovers near 500.
        战斗视图.MessageCache.AddRange(Enumerable.Range(0, 501).Select(i => i.ToString()));
        战斗视图.Instance.AddMessage("new");
        Assert.Equal((500, "2", "new"), (战斗视图.MessageCache.Count, 战斗视图.MessageCache[0], 战斗视图.MessageCache[499]));
        战斗视图.Instance.AddMessage("newer");
        Assert.Equal(501, 战斗视图.MessageCache.Count);
    }

    [Fact]
    public void BattleReportMarksTheStart()
    {
        Harness.Start();
        // Lines are joined with newline endings, and the 战斗开始 line is wrapped in an orange
        // bracketed tag. The count is the number of cached lines.
        战斗视图.MessageCache.AddRange(new[] { "第一回合", "战斗开始", "张角受到伤害" });
        Do("show 战报详情视图");
        Assert.Equal(("第一回合\n<color=orange>【战斗开始】</color>张角受到伤害\n", 3), (Get("战报详情视图.战报内容"), Get("战报详情视图.战报数量")));
        PlayerLoop.Frame();
        Assert.Equal(0f, Get("战报详情视图.MessageScrollView.verticalNormalizedPosition"));
    }

    [Fact]
    public void AdPrivilegesThrottleAndShowTheAd()
    {
        InGame();
        Shows("广告界面视图", "广告界面视图.ItemList", 2);
        // Without a privilege, item 1 reads 免广告1天 and the caption says none is held.
        Assert.Equal(("免广告1天", "未获得免广告特权(月卡)"), (Get("广告界面视图.ItemList.1.Name"), Get("广告界面视图.免广告特权说明")));
        // Claiming item 1 also plays an ad through the native hook.
        Clicks("广告界面视图.ItemList.1.按钮", "[game] 领取免广告时间 1=2");
        Saw("showAd(10001, stand-in-ad-slot)");
        // Item 0 is throttled: the tip begins with a frequency warning and no claim for 1 reaches
        // the server.
        Do("click 广告界面视图.ItemList.0.按钮");
        Assert.StartsWith("请勿频繁请求\n1", (string)Get("小提示视图.Message"));
        Assert.False(Server.Saw("领取免广告时间 1=1"));

        // Setting parameter 3 of the canned query reply and reopening the view makes it show the
        // privilege deadline. After that, item 0 sends its claim.
        Server.Data["game"]["查询免广告时间"][0]["params"]["3"] = true;
        Do("hide 广告界面视图", "show 广告界面视图");
        Until(() => "免广告截止日期:\n2027年01月01日00:00:00".Equals(Get("广告界面视图.免广告特权说明")));
        Clicks("广告界面视图.ItemList.0.按钮", "[game] 领取免广告时间 1=1");
    }

    [Fact]
    public void GiftCodeAndSubOperationButtons()
    {
        InGame();
        // The code is typed into the input field before the redeem button is clicked.
        Do("set 礼包码兑换._Input.text VIP888", "click 礼包码兑换.兑换礼包");
        Sent("[game] 兑换礼包 1=VIP888");
        Until(() => "兑换成功".Equals(Get("小提示视图.Message")));
        // The sub-operation sender sends 游戏登录 when clicked.
        Clicks("SubOperationSender", "[game] 游戏登录");
    }
}
