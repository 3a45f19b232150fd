/*
 * Collects the string keys for red-dot markers, grouped by screen, plus two helpers that build
 * keys with a numeric suffix. SignRedPointEvent registers the home-page sign-in key together with
 * its count. Its InitRedPointData fills CurrentMatcherPairs with (key list, count) pairs; here one
 * pair holding a single key tuple.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Peldatia.Game
{
    public class RedPointID
    {
        #region 首页
        public const string HomepagePatientsRedPoint = "HomepagePatientsRedPoint";// 首页病人按钮红点
        public const string StaffManagerViewRedPoint = "StaffManagerViewRedPoint";// 首页员工按钮红点
        public const string HomePageShopRedPoint = "HomePageShopRedPoint";// 首页商店按钮红点
        public const string HomePageIncomeRedPoint = "HomePageIncomeRedPoint";// 首页收入按钮红点
        public const string HomePageBtnSignRePoint = "HomePageBtnSignRePoint";// 首页签到按钮红点
        #endregion

        #region 病人界面
        public const string PatientsViewSpRedDot = "PatientsViewSpRedDot"; //病人按钮红点
        #endregion

        #region 员工管理界面
        public const string StaffManagerStaffRedPoint = "StaffManagerStaffRedPoint";//员工管理->员工功能红点
        public const string StaffManagerPatientRedPoint = "StaffManagerPatientRedPoint";//员工管理->病人功能红点
        #endregion

        #region 病人列表界面
        public const string PatientListRedDot = "PatientListRedDot"; //病人按钮红点
        /// <summary>
        /// Appends the index straight to the prefix: ShopTabRedPoint(2) gives "ShopTabRedPoint2".
        /// </summary>
        public static string ShopTabRedPoint(int index)
        {
            return "ShopTabRedPoint" + index;
        }

        /// <summary>
        /// Same scheme through string.Format: type 3 gives "PatientTypeListRedDot3".
        /// </summary>
        public static string PatientTypeListRedDot(int type)
        {
            return string.Format("PatientTypeListRedDot{0}",type);
        }

        public const string DailyReportRedDot = "DailyReportRedDot";
        #endregion
    }

    public class SignRedPointEvent : RedPointEvent
    {
        /// <summary>
        /// Copied into the pair when InitRedPointData runs, so it must be set before that call; a
        /// later change does not reach the pair already built.
        /// </summary>
        public long count;
        public override void InitRedPointData()
        {
            // A fresh list replaces the old one on each call, so re-running drops any earlier
            // pairs.
            CurrentMatcherPairs = new List<System.Tuple<List<System.Tuple<string, int, int>>, long>>();
            var list = new List<System.Tuple<string, int, int>>() {
                new System.Tuple<string, int, int>(RedPointID.HomePageBtnSignRePoint,0,0),
            };
            CurrentMatcherPairs.Add(new System.Tuple<List<System.Tuple<string, int, int>>, long>(list, count));
        }
    }
}
