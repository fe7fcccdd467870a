/*
 * Holds the persisted entity base, whose ObjectId Id carries network code 0, along with small
 * serializable id/value pairs and a map position record.
 */
using Hope.Common.Protocol;
using MongoDB.Bson;
using System;

namespace Hope.Common.Code
{
    public class EntityBase
    {
        [NetworkDataMember(Code = 0)]
        public ObjectId Id { get; set; }
    }

    [Serializable]
    public class IntItem
    {
        /// <summary>
        /// Id is a byte here but an int in IntIntItem.
        /// </summary>
        public byte Id;
        public int V;
    }

    [Serializable]
    public class ByteItem
    {
        public byte Id;
        public byte V;
    }

    [Serializable]
    public class IntIntItem
    {
        public int Id;
        public int V;
    }

    public class PlayerPosition
    {
        public byte MapId;
        public float X;
        public float Y;
    }
}
