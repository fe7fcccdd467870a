/*
 * Identifies a single battle slot by camp, row and order, with a one-byte wire form produced and
 * read back through CustomProtocol. ToByte and FromByte work as a pair: ToByte keeps only the
 * first byte of the serialized array, and FromByte wraps one byte in an array for the deserializer
 * and casts the result back. Equality compares all three fields. The static slot properties build
 * fresh values for each red and blue, front and back position, plus Nil.
 */
using System;
using Hope.Common.Protocol;

namespace Hope.Common.Code
{
    [Serializable]
    public struct BattleUnitId
    {
        public BattleCamp Camp;
        public BattleUnitOrder Order;
        public BattleRow Row;
        /// <summary>
        /// Prints the enum names in Camp_Row_Order order, so R_F_1 prints as 红方_前排_Order1.
        /// </summary>
        public override string ToString()
        {
            return $"{Camp}_{Row}_{Order}";
        }

        /// <summary>
        /// Only the first element of the serialized array is returned, and any further bytes the
        /// serializer emits are dropped, so a round trip through FromByte holds only while the
        /// whole id fits in that one byte.
        /// </summary>
        public byte ToByte()
        {
            var data = CustomProtocol.SerializeBattleUnitId(this);
            return data[0];
        }

        public static BattleUnitId FromByte(byte d)
        {
            return (BattleUnitId)CustomProtocol.DeserializeBattleUnitId(new[] { d });
        }

        /// <summary>
        /// Only Camp is checked against its enum, so Row and Order may hold any value and still
        /// pass.
        /// </summary>
        public bool IsValid()
        {
            return Enum.IsDefined(typeof(BattleCamp), Camp);
        }

        /// <summary>
        /// Arguments come in camp, row, order order, which differs from the field declaration
        /// order, so call sites must pass row before order.
        /// </summary>
        public BattleUnitId(BattleCamp camp, BattleRow row, BattleUnitOrder order)
        {
            Camp = camp;
            Order = order;
            Row = row;
        }

        public static bool operator ==(BattleUnitId c1, BattleUnitId c2)
        {
            return c1.Camp == c2.Camp && c1.Row == c2.Row && c1.Order == c2.Order;
        }
        public static bool operator !=(BattleUnitId c1, BattleUnitId c2)
        {
            return c1.Camp != c2.Camp || c1.Row != c2.Row || c1.Order != c2.Order;
        }

        /// <summary>
        /// Each slot property returns a new value on every read rather than a cached one, and Nil
        /// differs from R_F_1 only in its camp, BattleCamp.空.
        /// </summary>
        public static BattleUnitId Nil { get { return new BattleUnitId(BattleCamp.空, BattleRow.前排, BattleUnitOrder.Order1); } }
        public static BattleUnitId R_F_1 { get { return new BattleUnitId(BattleCamp.红方, BattleRow.前排, BattleUnitOrder.Order1); } }
        public static BattleUnitId R_F_2 { get { return new BattleUnitId(BattleCamp.红方, BattleRow.前排, BattleUnitOrder.Order2); } }
        public static BattleUnitId R_F_3 { get { return new BattleUnitId(BattleCamp.红方, BattleRow.前排, BattleUnitOrder.Order3); } }
        public static BattleUnitId R_F_4 { get { return new BattleUnitId(BattleCamp.红方, BattleRow.前排, BattleUnitOrder.Order4); } }
        public static BattleUnitId R_F_5 { get { return new BattleUnitId(BattleCamp.红方, BattleRow.前排, BattleUnitOrder.Order5); } }

        public static BattleUnitId R_B_1 { get { return new BattleUnitId(BattleCamp.红方, BattleRow.后排, BattleUnitOrder.Order1); } }
        public static BattleUnitId R_B_2 { get { return new BattleUnitId(BattleCamp.红方, BattleRow.后排, BattleUnitOrder.Order2); } }
        public static BattleUnitId R_B_3 { get { return new BattleUnitId(BattleCamp.红方, BattleRow.后排, BattleUnitOrder.Order3); } }
        public static BattleUnitId R_B_4 { get { return new BattleUnitId(BattleCamp.红方, BattleRow.后排, BattleUnitOrder.Order4); } }
        public static BattleUnitId R_B_5 { get { return new BattleUnitId(BattleCamp.红方, BattleRow.后排, BattleUnitOrder.Order5); } }

        public static BattleUnitId B_F_1 { get { return new BattleUnitId(BattleCamp.蓝方, BattleRow.前排, BattleUnitOrder.Order1); } }
        public static BattleUnitId B_F_2 { get { return new BattleUnitId(BattleCamp.蓝方, BattleRow.前排, BattleUnitOrder.Order2); } }
        public static BattleUnitId B_F_3 { get { return new BattleUnitId(BattleCamp.蓝方, BattleRow.前排, BattleUnitOrder.Order3); } }
        public static BattleUnitId B_F_4 { get { return new BattleUnitId(BattleCamp.蓝方, BattleRow.前排, BattleUnitOrder.Order4); } }
        public static BattleUnitId B_F_5 { get { return new BattleUnitId(BattleCamp.蓝方, BattleRow.前排, BattleUnitOrder.Order5); } }

        public static BattleUnitId B_B_1 { get { return new BattleUnitId(BattleCamp.蓝方, BattleRow.后排, BattleUnitOrder.Order1); } }
        public static BattleUnitId B_B_2 { get { return new BattleUnitId(BattleCamp.蓝方, BattleRow.后排, BattleUnitOrder.Order2); } }
        public static BattleUnitId B_B_3 { get { return new BattleUnitId(BattleCamp.蓝方, BattleRow.后排, BattleUnitOrder.Order3); } }
        public static BattleUnitId B_B_4 { get { return new BattleUnitId(BattleCamp.蓝方, BattleRow.后排, BattleUnitOrder.Order4); } }
        public static BattleUnitId B_B_5 { get { return new BattleUnitId(BattleCamp.蓝方, BattleRow.后排, BattleUnitOrder.Order5); } }
    }
}
