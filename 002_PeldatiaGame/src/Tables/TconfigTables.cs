/*
 * Gathers the table wrappers into one ScriptableObject asset, with one serialized field per table.
 * Every wrapper derives from ScTable, so each one carries its Indexs string alongside its own
 * items array.
 */
using UnityEngine;
using System;

namespace Peldatia.Game.Tables
{
    /// <summary>
    /// CreateAssetMenu adds an entry at Lan/Creat2 in Unity's Create menu, and the new asset
    /// defaults to the file name Language.
    /// </summary>
    [Serializable]
    [CreateAssetMenu(fileName = "Language", menuName = "Lan/Creat2")]
    public class tTableRoot : ScriptableObject
    {
        /// <summary>
        /// Each field's type is the wrapper for one table. Unity serializes the wrappers inline in
        /// the asset because they are marked Serializable.
        /// </summary>
        public tAudioResSc tAudioRes;
        public tDropGroupSc tDropGroup;
        public tEffectResSc tEffectRes;
        public tGlobalSc tGlobal;
        public tGuideGroupSc tGuideGroup;
        public tGuideLogicSc tGuideLogic;
        public tItemSc tItem;
        public tRoleSc tRole;
        public tRoomListSc tRoomList;
        public tRoomSc tRoom;
        public tFurnitureTypeSc tFurnitureType;
        public tFurnitureSc tFurniture;
        public tFurniturePrefabSc tFurniturePrefab;
        public tSceneSc tScene;
        public tRegionSc tRegion;
        public tTaskSc tTask;
        public tTaskJumpSc tTaskJump;
        public tCharacterTypeSc tCharacterType;
        public tTimeBehaviorSc tTimeBehavior;
        public tEventSc tEvent;
        public tStaffSc tStaff;
        public tPatientSc tPatient;
        public tPatientPrefabSc tPatientPrefab;
        public tEventStepSc tEventStep;
        public tAttributeSc tAttribute;
        public tActionPropSc tActionProp;
        public tSkillSc tSkill;
        public tADSc tAD;
        public tFurnitureAnimationSc tFurnitureAnimation;
        public tMapStatusSc tMapStatus;
        public tSenceDayNightSc tSenceDayNight;
        public tSpItemSc tSpItem;
        public tSignSc tSign;
        public tShopPriceSc tShopPrice;
        public tShopFrameSc tShopFrame;
        public tShopItemSc tShopItem;
        public tShopTagSc tShopTag;
        public tShopEmployeeSc tShopEmployee;
        public tEnumSc tEnum;
        public tStatisticsSc tStatistics;
        public tAnimationSc tAnimation;
        public tAnimationGroupSc tAnimationGroup;
        public tAdPushSc tAdPush;
        public tAlarmSc tAlarm;
        public tSelectConditionSc tSelectCondition;
        public tBuffSc tBuff;
        public tKeywordsSc tKeywords;
        public tEventsSc tEvents;
        public tMailboxSc tMailbox;
        public tAniSelecterSc tAniSelecter;
        public tAlarmEventSc tAlarmEvent;
        public tBuffLogicSc tBuffLogic;
    }
	
    /// <summary>
    /// Base of every table wrapper; it holds only the Indexs string, and each subclass adds its own
    /// typed items array.
    /// </summary>
    [Serializable]
	public class ScTable
	{
		/// <summary>
		/// Inherited by every wrapper listed in tTableRoot.
		/// </summary>
		public string Indexs;
    }
}
