/*
 * Exercises the client's shared protocol and helper code without a running game. Values go through
 * the peer's wire format, and byte-keyed dictionaries are mapped onto a player entity. Objects are
 * deep-copied, and the pure rules of CommonTools, WebModelConverter and GameUtils are checked
 * against worked inputs. Test parallelization is switched off for the whole assembly, so these
 * tests run one at a time alongside the screen and session tests, which share static state such as
 * NetworkFactory.Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProtocolTests
{
    /// <summary>Sends the value through the peer's wire format, with the types NetworkFactory registers.</summary>
    static object OverThePeer(object value)
    {
        // Adding the component and running one frame lets NetworkFactory register its custom
        // types. The object is then destroyed and the static Instance cleared so no live factory
        // is left for later tests; the round trip below relies on the registrations staying in
        // place.
        var go = new GameObject("NetworkFactory");
        go.AddComponent<NetworkFactory>();
        PlayerLoop.Frame();
        UnityEngine.Object.Destroy(go);
        NetworkFactory.Instance = null;
        // The value travels as parameter 1 of an event message. Writing to bytes and reading back
        // from a fresh stream runs each custom type through both its writer and its reader.
        var bytes = new WireMessage { Kind = WireMessage.Event, Parameters = { [1] = value } }.ToBytes();
        return WireMessage.Read(new MemoryStream(bytes)).Parameters[1];
    }

    [Fact]
    public void CustomTypesCrossThePeer()
    {
        var id = ObjectId.GenerateNewId();
        var at = new DateTime(2026, 12, 18, 8, 30, 0, DateTimeKind.Utc);
        Assert.Equal(id, OverThePeer(id));
        Assert.Equal(at, OverThePeer(at));
        // Each item is compared field by field with negative, near-255 and large values, so a
        // narrower width or a lost sign would show up as a mismatch.
        var gain = (IntItem)OverThePeer(new IntItem { Id = 7, V = -123456 });
        Assert.Equal((7, -123456), (gain.Id, gain.V));
        var spell = (ByteItem)OverThePeer(new ByteItem { Id = 3, V = 250 });
        Assert.Equal((3, 250), (spell.Id, spell.V));
        var pair = (IntIntItem)OverThePeer(new IntIntItem { Id = 100000, V = -1 });
        Assert.Equal((100000, -1), (pair.Id, pair.V));
        Assert.Equal(BattleUnitId.B_B_5, (BattleUnitId)OverThePeer(BattleUnitId.B_B_5));
        // Mf is set to int.MinValue to check the full 32 bits survive. The expected array lists
        // the fields in the same order as the initializer.
        var attribute = (CreatureAttribute)OverThePeer(new CreatureAttribute { Hp = 1, HpMax = 2, DAp = 3, MAp = 4, Ap = 5, Sp = 6, Df = 7, Mf = int.MinValue });
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, int.MinValue },
            new[] { attribute.Hp, attribute.HpMax, attribute.DAp, attribute.MAp, attribute.Ap, attribute.Sp, attribute.Df, attribute.Mf });
    }

    [Fact]
    public void EveryBattleUnitIdFitsOneDistinctByte()
    {
        // Every camp, row and order combination must give a byte not seen before, and FromByte
        // must turn that byte back into an equal id. Together these show the packing is one-to-one
        // over all enum values.
        var seen = new HashSet<byte>();
        foreach (BattleCamp camp in Enum.GetValues(typeof(BattleCamp)))
        foreach (BattleRow row in Enum.GetValues(typeof(BattleRow)))
        foreach (BattleUnitOrder order in Enum.GetValues(typeof(BattleUnitOrder)))
        {
            var id = new BattleUnitId(camp, row, order);
            Assert.True(seen.Add(id.ToByte()));
            Assert.Equal(id, BattleUnitId.FromByte(id.ToByte()));
        }
    }

    [Fact]
    public void NetworkDataContractFillsAPlayerByCode()
    {
        var id = ObjectId.GenerateNewId();
        var player = new PlayerEntity();
        // The keys pair with members as the assertions show: 0 Id, 2 PlayerId, 36 ServerId, 3
        // Name, 6 Exp, 21 Online, 11 Gains, 13 Attribute and 24 Country. Code 99 matches no member
        // and must be passed over without an exception.
        NetworkDataContract<PlayerEntity>.Deserialize(new Dictionary<byte, object>
        {
            [0] = id, [2] = 42, [36] = 9, [3] = "玩家", [6] = 5L, [21] = true,
            [11] = new object[] { new IntItem { Id = 1, V = 2 } },
            [13] = new CreatureAttribute { Hp = 10 },
            [24] = (byte)3,
            [99] = "no such code",
        }, player);
        Assert.Equal((id, 42, 9, "玩家", 5L, true), (player.Id, player.PlayerId, player.ServerId, player.Name, player.Exp, player.Online));
        // The object[] under code 11 becomes the Gains collection holding its single IntItem.
        Assert.Equal(2, player.Gains.Single().V);
        Assert.Equal(10, player.Attribute.Hp);
        Assert.Equal((CountryTypeCode)3, player.Country);
        // Level has no entry in the dictionary, so it keeps the fresh entity's default of 0.
        Assert.Equal(0, player.Level);
    }

    public class Hero
    {
        public string Name { get; set; }
        public int Level { get; set; }
        public List<IntItem> Gains { get; set; }
        public CreatureAttribute Attribute { get; set; }
        public DateTime Born { get; set; }
    }

    [Fact]
    public void FastDeepCopyCopiesValuesListsAndObjects()
    {
        // Hero mixes a string, an int, a list, a nested class and a DateTime, so one copy covers
        // value members, collections and reference members.
        var from = new Hero { Name = "a", Level = 3, Gains = new List<IntItem> { new IntItem { Id = 1, V = 5 } }, Attribute = new CreatureAttribute { Hp = 8 }, Born = new DateTime(2026, 12, 18) };
        var to = FastDeepCopy<Hero>.CopyObject(from, new Hero());
        Assert.Equal(("a", 3, 5, 8, from.Born), (to.Name, to.Level, to.Gains.Single().V, to.Attribute.Hp, to.Born));
        // NotSame shows the list and the attribute are new instances. Clearing the copy's list
        // while the source keeps its one entry shows the two lists are independent.
        Assert.NotSame(from.Gains, to.Gains);
        Assert.NotSame(from.Attribute, to.Attribute);
        to.Gains.Clear();
        Assert.Single(from.Gains);
    }

    [Fact]
    public void CommonToolsRules()
    {
        // Levels 0, 1 and 9 give 1, 2 and 512, doubling per level; level 10 gives 0.
        Assert.Equal(new[] { 1, 2, 512, 0 }, new[] { 0, 1, 9, 10 }.Select(CommonTools.GetGemstoneAmountByLevel));
        Assert.Equal(50000000, CommonTools.GetGemstoneSliverByLevel(9));
        Assert.False(CommonTools.IsDivisble(0, 3));
        Assert.True(CommonTools.IsDivisble(9, 3));
        Assert.True(CommonTools.IsOdd(-3));
        ByteItem Spell(byte id) => new ByteItem { Id = id, V = 1 };
        // Three spells of id 1 plus two of id 2 name a 3+2 book, and five copies of one id name a
        // 5 book. The player variant names four copies of one spell a 1转 book.
        Assert.Equal("3+2技能书", CommonTools.GetAnimalSpellBookName(new[] { 1, 1, 1, 2, 2 }.Select(i => Spell((byte)i)).ToList()));
        Assert.Equal("5技能书", CommonTools.GetAnimalSpellBookName(Enumerable.Repeat(Spell(4), 5).ToList()));
        Assert.Equal("1转技能书", CommonTools.GetPlayerSpellBookName(Enumerable.Repeat(Spell(4), 4).ToList()));
        // The tags and the script element's text are removed, and the remaining pieces are joined
        // with a space.
        Assert.Equal("a b", CommonTools.RemoveHTMLTags("<b>a</b><script>x</script>b"));
        // The results come back through out parameters; the second one holds the text between the
        // two markers.
        CommonTools.MidStrEx_New("前[链接]后", "[", "]", out var full, out var link);
        Assert.Equal("链接", link);
        // Names that match no EquipmentStyle give an empty set rather than an error.
        Assert.Equal(new HashSet<EquipmentStyle>(), CommonTools.ReadStyles("x|y"));
        Assert.Equal(DayOfWeek.Monday, CommonTools.WeekStartTime.DayOfWeek);
        // Both pairs give 2, one of them across a change of year, so the count does not restart at
        // a new year.
        Assert.Equal(2, CommonTools.获取绝对天数差(new DateTime(2026, 12, 31), new DateTime(2027, 1, 2)));
        Assert.Equal(2, CommonTools.获取绝对天数差(new DateTime(2027, 1, 1), new DateTime(2027, 1, 3)));
    }

    public class Profile
    {
        public string username;
    }

    [Fact]
    public void WebModelConverterReadsTheApiShapes()
    {
        // The payload is read from data.attributes. An object with no data leaves the field null,
        // and a data array yields one item per element, in order.
        Assert.Equal("a", WebModelConverter.ConvertToSingle<Profile>("{\"data\":{\"attributes\":{\"username\":\"a\"}}}").username);
        Assert.Null(WebModelConverter.ConvertToSingle<Profile>("{}").username);
        Assert.Equal(new[] { "a", "b" }, WebModelConverter.ConvertToList<Profile>(
            "{\"data\":[{\"attributes\":{\"username\":\"a\"}},{\"attributes\":{\"username\":\"b\"}}]}").Select(p => p.username));
    }

    [Fact]
    public void GameUtilsRules()
    {
        // Colour bands by amount: 999999 is white, one million gets the million colour, one
        // hundred million gets the hundred-million colour, and one trillion is white again. The
        // text for one million uses N0 grouping.
        GameUtils.FormatMoney(999999, out _, out var white);
        GameUtils.FormatMoney(1000000, out var text, out var million);
        GameUtils.FormatMoney(100000000, out _, out var hundredMillion);
        GameUtils.FormatMoney(1000000000000, out _, out var above);
        Assert.Equal(1000000.ToString("N0"), text);
        Assert.Equal((Color.white, GameUtils.百万颜色, GameUtils.亿级颜色, Color.white), (white, million, hundredMillion, above));
        Assert.NotEqual(GameUtils.百万颜色, GameUtils.亿级颜色);
        // Negative seconds clamp to zero. 3661 is 1 h 1 min 1 s, and 90061 is 86400 plus 3661, so
        // a one-day prefix appears.
        Assert.Equal(new[] { "00:00:00", "01:01:01", "1天01:01:01" }, new[] { -5, 3661, 90061 }.Select(GameUtils.SecondFormat));
        // With this helper, a negative odd input such as -3 gives false.
        Assert.Equal(new[] { true, false, false }, new[] { 3, 4, -3 }.Select(GameUtils.IsOdd));
        var parameters = new ParameterDictionary { [1] = 5, [2] = "x" };
        // ToDic copies the entries into an equal dictionary. TryReadDic succeeds only when the
        // stored value has the requested type, so an int read as long fails, as does a missing
        // key.
        var copy = parameters.ToDic();
        Assert.Equal(parameters, copy);
        Assert.True(copy.TryReadDic(1, out int five) && five == 5);
        Assert.False(copy.TryReadDic(1, out long wrongType));
        Assert.False(parameters.TryReadDic(3, out string missing));
    }
}
