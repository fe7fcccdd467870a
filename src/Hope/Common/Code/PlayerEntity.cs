/*
 * Describes a player record that is stored through the MongoDB driver and whose tagged members are
 * exchanged by NetworkDataMember code. Each code is a unique integer that names the member
 * independently of where it is declared, and the codes continue from the 0 used by the inherited
 * Id. Members without a code are still stored, while BsonIgnore members are left out of storage.
 */
using Hope.Common.Protocol;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace Hope.Common.Code
{
    public class PlayerEntity : EntityBase
    {
        /// <summary>
        /// Codes here are not in sequence, and 36 is the highest in use. A new member needs a
        /// number not yet taken by this class or EntityBase; 12, 14, 17, 25, 27 to 30, 32 and 33
        /// are unused by both at present.
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public int UserId { get; set; }
        [NetworkDataMember(Code = 2)]
        public int PlayerId { get; set; }
        [NetworkDataMember(Code = 36)]
        public int ServerId { get; set; }
        [NetworkDataMember(Code = 3)]
        public string Name { get; set; }
        [NetworkDataMember(Code = 4)]
        public byte CharacterType { get; set; }
        [NetworkDataMember(Code = 5)]
        public int Level { get; set; }
        [NetworkDataMember(Code = 31)]
        public byte Stage { get; set; }
        [NetworkDataMember(Code = 6)]
        public long Exp { get; set; }
        [NetworkDataMember(Code = 7)]
        public long ExpMax { get; set; }
        [NetworkDataMember(Code = 8)]
        public byte MapId { get; set; }
        [NetworkDataMember(Code = 9)]
        public byte X { get; set; }
        [NetworkDataMember(Code = 10)]
        public byte Y { get; set; }
        /// <summary>
        /// These lists start empty on a new instance, so code that creates a player can add to them
        /// without a null check.
        /// </summary>
        [NetworkDataMember(Code = 11)]
        public List<IntItem> Gains { get; set; } = new List<IntItem>();
        [NetworkDataMember(Code = 34)]
        public List<IntItem> PveGains { get; set; } = new List<IntItem>();
        [NetworkDataMember(Code = 13)]
        public CreatureAttribute Attribute { get; set; } = new CreatureAttribute();
        /// <summary>
        /// Kind Utc makes the driver return this value as UTC when it is read from storage, so
        /// comparisons against it should use UTC times.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [NetworkDataMember(Code = 15)]
        public DateTime CreatedAt { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [NetworkDataMember(Code = 16)]
        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// OnlineAt, LastMonsterId and OnlineAmount carry no network code, unlike the members
        /// around them.
        /// </summary>
        public DateTime OnlineAt { get; set; }
        public short LastMonsterId { get; set; }
        [NetworkDataMember(Code = 23)]
        public string Title { get; set; }
        [NetworkDataMember(Code = 18)]
        public int Charm { get; set; }
        [NetworkDataMember(Code = 19)]
        public int TotalCost { get; set; }
        [NetworkDataMember(Code = 20)]
        public int PlayerPower { get; set; }
        [NetworkDataMember(Code = 22)]
        public int TotalPower { get; set; }
        [NetworkDataMember(Code = 21)]
        public bool Online { get; set; }
        public int OnlineAmount { get; set; }
        [NetworkDataMember(Code = 24)]
        public CountryTypeCode Country { get; set; }
        [NetworkDataMember(Code = 26)]
        public List<ByteItem> RandomSpells { get; set; } = new List<ByteItem>();
        public byte RandomSpellsNumber { get; set; }
        public FactionNationType FactionNation { get; set; }
        public WeaponEffectType WeaponEffectType { get; set; }
        /// <summary>
        /// Position, NameChanged and OriginalServerName are public fields rather than properties,
        /// and the driver maps them as well.
        /// </summary>
        public PlayerPosition Position;
        public bool NameChanged;
        public string OriginalServerName;
        public List<ByteItem> RandomSpells1 { get; set; } = new List<ByteItem>();
        public List<ByteItem> RandomSpells2 { get; set; } = new List<ByteItem>();
        public List<ByteItem> RandomSpells3 { get; set; } = new List<ByteItem>();
        public List<ByteItem> UnSavedSpellList1 { get; set; } = new List<ByteItem>();
        public List<ByteItem> UnSavedSpellList2 { get; set; } = new List<ByteItem>();
        public List<ByteItem> UnSavedSpellList3 { get; set; } = new List<ByteItem>();
        /// <summary>
        /// ModelId is sent with code 35, but BsonIgnore keeps it out of storage, so after a load it
        /// is 0 until it is set again.
        /// </summary>
        [BsonIgnore]
        [NetworkDataMember(Code = 35)]
        public short ModelId { get; set; }
        [BsonIgnore]
        public bool IsVirtual;
    }

    public class CreatureAttribute
    {
        public int Hp { get; set; }
        public int HpMax { get; set; }
        public int DAp { get; set; }
        public int MAp { get; set; }
        public int Ap { get; set; }
        public int Sp { get; set; }
        public int Df { get; set; }
        public int Mf { get; set; }
    }
}
