/*
 * Converts the custom types registered with the network peer to and from byte arrays. Each
 * Serialize casts its object argument, and the matching Deserialize reads the same layout back.
 * BattleUnitId takes 1 byte, Gain 5, Spell 2, DateTime 8 and IntInt 8. Ints use BitConverter's
 * machine byte order on both sides.
 */
using System;
using System.IO;
using Hope.Common.Code;

namespace Hope.Common.Protocol
{
    /// <summary>
    /// Serializers of the custom types that the peer registers. BattleUnitId is one byte: camp in
    /// bits 4-5, row in bit 3, order in bits 0-2.
    /// </summary>
    public static class CustomProtocol
    {
        public static byte[] SerializeBattleUnitId(object customObject)
        {
            var id = (BattleUnitId)customObject;
            // Camp 2, row 1, order 3 packs as (2<<4)|(1<<3)|3 = 32+8+3 = 43. Order has only 3 bits
            // and row only 1, so values up to 7 and 1 fit.
            return new[] { (byte)(((byte)id.Camp << 4) | ((byte)id.Row << 3) | (byte)id.Order) };
        }

        public static object DeserializeBattleUnitId(byte[] data)
        {
            // Unpacking 43 gives 43>>4 = 2, (43>>3)&1 = 1 and 43&7 = 3, the same camp, row and
            // order. Camp is not masked and takes all bits from bit 4 up.
            return new BattleUnitId((BattleCamp)(data[0] >> 4), (BattleRow)((data[0] >> 3) & 1), (BattleUnitOrder)(data[0] & 7));
        }

        public static byte[] SerializeGain(object customObject)
        {
            var item = (IntItem)customObject;
            var ms = new MemoryStream();
            ms.WriteByte(item.Id);
            ms.Write(BitConverter.GetBytes(item.V));
            return ms.ToArray();
        }

        public static object DeserializeGain(byte[] data)
        {
            // The layout is byte 0 for Id and bytes 1 to 4 for V, so data needs at least 5 bytes.
            return new IntItem { Id = data[0], V = BitConverter.ToInt32(data, 1) };
        }

        public static byte[] SerializeSpell(object customObject)
        {
            var item = (ByteItem)customObject;
            return new[] { item.Id, item.V };
        }

        public static object DeserializeSpell(byte[] data)
        {
            return new ByteItem { Id = data[0], V = data[1] };
        }

        public static byte[] SerializeDateTime(object customObject)
        {
            // ToBinary keeps the DateTime's Kind along with its ticks, and FromBinary restores it.
            return BitConverter.GetBytes(((DateTime)customObject).ToBinary());
        }

        public static object DeserializeDateTime(byte[] data)
        {
            return DateTime.FromBinary(BitConverter.ToInt64(data, 0));
        }

        public static byte[] SerializeIntInt(object customObject)
        {
            var item = (IntIntItem)customObject;
            var ms = new MemoryStream();
            ms.Write(BitConverter.GetBytes(item.Id));
            ms.Write(BitConverter.GetBytes(item.V));
            return ms.ToArray();
        }

        public static object DeserializeIntInt(byte[] data)
        {
            // Id comes from bytes 0 to 3 and V from bytes 4 to 7, in the order SerializeIntInt
            // wrote them.
            return new IntIntItem { Id = BitConverter.ToInt32(data, 0), V = BitConverter.ToInt32(data, 4) };
        }
    }
}
