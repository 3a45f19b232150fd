/*
 * Save data for prisoners in a scene, written by protobuf-net through the ProtoMember tags.
 * PrisonsData holds scene-wide counters and timers plus lists of PrisonData keyed by a uint. Each
 * PrisonData records one prisoner's table ids, placement and status flags.
 */
using System;
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using ProtoBuf;
namespace Peldatia.Game;

[ProtoContract]
public class PrisonsData : DataTableBase
{
    [ProtoMember(1)]
    public uint sceneId;
    /// <summary>
    /// Starts with capacity for 4 keys; more keys still fit.
    /// </summary>
    [ProtoMember(2)]
    public Dictionary<uint, List<PrisonData>> prisonDatas = new Dictionary<uint, List<PrisonData>>(4);
    [ProtoMember(3)]
    public uint createdPrisonCount;
    [ProtoMember(4)]
    public uint graduatePatientCount;
    [ProtoMember(5)]
    public bool inNotice = true;
    [ProtoMember(6)]
    public uint nextTimePatients;
    [ProtoMember(7)]
    public Dictionary<uint, uint> creatPatientTimes = new Dictionary<uint, uint>();
    [ProtoMember(8)]
    public long instanceCount;
    [ProtoMember(9)]
    public long patientSavingTime;
    [ProtoMember(10)]
    public Dictionary<uint, long> specialPatientCheckInTimes = new Dictionary<uint, long>();
    /// <summary>
    /// Tag 11 is unused. Existing tags must keep their numbers, or saved data will be read into the
    /// wrong fields.
    /// </summary>
    [ProtoMember(12)]
    public Dictionary<eAlarmType, long> alarmTimes = new Dictionary<eAlarmType, long>();
    [ProtoMember(13)]
    public long riotTime;
    [ProtoMember(14)]
    public long lastGameTimeAlarm;
    [ProtoMember(15)]
    public Dictionary<ERankLevel, long> patientCheckInTimes = new Dictionary<ERankLevel, long>();
}

[ProtoContract]
public class PrisonData
{
    [ProtoMember(1)]
    public uint uid;
    [ProtoMember(2)]
    public uint tPatientId;
    [ProtoMember(3)]
    public uint tPrefabId;
    [ProtoMember(4)]
    public bool checkIn;
    [ProtoMember(5)]
    public bool checkOut;
    [ProtoMember(6)]
    public uint regionId;
    [ProtoMember(7)]
    public uint minRegionId;
    [ProtoMember(8)]
    public uint roomId;
    [ProtoMember(9)]
    public int positionIndex;
    [ProtoMember(10)]
    public uint sleepDays;
    [ProtoMember(11)]
    public bool blackHouse;
    [ProtoMember(12)]
    public uint nameId;
    [ProtoMember(13)]
    public uint descId;
    [ProtoMember(14)]
    public bool inQueue;
    /// <summary>
    /// Not written to the save: lowPatient and profitBuff are runtime state, and profitBuff starts
    /// at 1 again after loading.
    /// </summary>
    [NonSerialized]
    public bool lowPatient;
    [NonSerialized]
    public float profitBuff = 1f;

    /// <summary>
    /// Parameterless constructor used when the serializer creates instances.
    /// </summary>
    public PrisonData()
    {
    }

    public PrisonData(uint id, uint tPatientId, uint tPrefabId, uint regionId)
    {
        uid             = id;
        this.tPatientId = tPatientId;
        this.tPrefabId  = tPrefabId;
        this.regionId   = regionId;
    }

    public void SetNameId(uint nameId, uint descId)
    {
        this.nameId = nameId;
        this.descId = descId;
    }

    public void SetLowPatient(bool isLow)
    {
        lowPatient = isLow;
    }
}
