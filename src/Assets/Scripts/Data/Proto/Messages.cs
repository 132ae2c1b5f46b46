/*
 * Protocol Buffers contracts for buff, anqi and level tables; a level holds waves. Each
 * ProtoMember number is the field's wire tag, so renumbering changes how existing bytes are read.
 * Lists start empty, so a repeated field missing from the bytes reads as an empty list.
 */
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Assets.Scripts.Data.Proto
{
    [ProtoContract]
    public class AllBuffData
    {
        [ProtoMember(1)]
        public List<BuffData> BuffDataList { get; set; } = new List<BuffData>();
    }

    [ProtoContract]
    public class BuffData
    {
        [ProtoMember(1)]
        public List<float> DurationList { get; set; } = new List<float>();

        [ProtoMember(2)]
        public List<float> Num0List { get; set; } = new List<float>();
    }

    [ProtoContract]
    public class AllAnqiData
    {
        [ProtoMember(1)]
        public List<AnqiData> AnqiDataList { get; set; } = new List<AnqiData>();
    }

    [ProtoContract]
    public class AnqiData
    {
        [ProtoMember(1)]
        public List<float> NonLevelNumList { get; set; } = new List<float>();

        [ProtoMember(2)]
        public int LevelCount { get; set; }

        [ProtoMember(3)]
        public List<float> LevelNum0List { get; set; } = new List<float>();
    }

    [ProtoContract]
    public class AllLevelData
    {
        [ProtoMember(1)]
        public List<LevelData> LevelDataList { get; set; } = new List<LevelData>();

        /// <summary>
        /// Fills this instance from the serialized bytes.
        /// </summary>
        public void ParseFrom(byte[] bytes)
        {
            using (var stream = new MemoryStream(bytes))
            {
                // Merge adds to what the instance already holds: parsing the same bytes twice
                // leaves every level in LevelDataList twice.
                Serializer.Merge(stream, this);
            }
        }
    }

    [ProtoContract]
    public class LevelData
    {
        [ProtoMember(1)]
        public List<WaveData> WaveDataList { get; set; } = new List<WaveData>();
    }

    [ProtoContract]
    public class WaveData
    {
        [ProtoMember(1)]
        public int EnemyNumberThisTeam { get; set; }

        [ProtoMember(2)]
        public List<int> EnemyTypeThisTeamList { get; set; } = new List<int>();

        [ProtoMember(3)]
        public List<int> ItemTypeThisTeamList { get; set; } = new List<int>();

        [ProtoMember(4)]
        public List<float> ItemOddsThisTeamList { get; set; } = new List<float>();

        [ProtoMember(5)]
        public float EnemyTeamColdTime { get; set; }

        [ProtoMember(6)]
        public bool Boss { get; set; }

        [ProtoMember(7)]
        public List<int> BossEnemyTypeList { get; set; } = new List<int>();

        [ProtoMember(8)]
        public List<int> BossEnemyCountList { get; set; } = new List<int>();

        [ProtoMember(9)]
        public bool ShowBossCome { get; set; }
    }
}
