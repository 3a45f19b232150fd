/*
 * Builds the global red-point tree at startup through RedPointMgr. Create takes a point id and,
 * optionally, a parent id, and leaves get their matchers through SetMatchers. Each init method
 * creates a parent before any child that names it, and Initial runs the home-page setup first
 * because the patient-type points hang under StaffManagerViewRedPoint, which that setup creates.
 * Ids come from RedPointID, some built from an index, except one literal string.
 */
using Peldatia.FirmWare;
using System.Collections.Generic;
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    /// <summary>
    /// 全局红点管理类
    /// </summary>
    public static class RedPointManager
    {
        /// <summary>全局红点初始化方法</summary>
        /// <remarks>
        /// 尽量以预定义表内尽量简洁的支持代成必须的变量传参拼出id来创建
        /// 考虑到未来可能重新加载表和红点树，所以尽量不使用常量创建红点id，而使用拼id的方式
        /// </remarks>
        public static void Initial()
        {
            // This order matters, since InitPatientTypeListRedPoint attaches under a point that
            // InitHomePageRedPoint creates.
            InitHomePageRedPoint();
            InitPatientTypeListRedPoint();
        }

        /// <summary>首页主页面红点初始化</summary>
        private static void InitHomePageRedPoint()
        {
            // These three points have no parent and serve as roots for the sub-trees created by
            // the calls below.
            RedPointMgr.Create(RedPointID.HomepagePatientsRedPoint);
            RedPointMgr.Create(RedPointID.StaffManagerViewRedPoint);
            RedPointMgr.Create(RedPointID.HomePageIncomeRedPoint);
            InitStaffRedPoint();
            InitShopRedPoint();
            InitPatientsRedPoint();
            InitDailyReportRedPoint();
            InitSignRedPoint();

        }

        /// <summary>
        /// 初始化员工红点
        /// </summary>
        private static void InitStaffRedPoint()
        {
            // The staff leaf sits under StaffManagerViewRedPoint, which was created a few lines
            // earlier in InitHomePageRedPoint.
            RedPointMgr.Create(RedPointID.StaffManagerStaffRedPoint, RedPointID.StaffManagerViewRedPoint);
            RedPointMgr.SetMatchers(RedPointID.StaffManagerStaffRedPoint,
                new List<Matcher>
                {
                    new Matcher(0, OpType.NotEqual),
                });
        }

        /// <summary>
        /// 初始化商店红点
        /// </summary>
        private static void InitShopRedPoint()
        {
            // The shop root has no parent; every shop tab point hangs under it.
            RedPointMgr.Create(RedPointID.HomePageShopRedPoint);
            // One tab point is made per tShopTag row. A table with 5 rows gives ShopTabRedPoint(0)
            // through ShopTabRedPoint(4).
            for (int i = 0; i < Table<tShopTag>.Count; i++)
            {
                RedPointMgr.Create(RedPointID.ShopTabRedPoint(i), RedPointID.HomePageShopRedPoint);
                RedPointMgr.SetMatchers(RedPointID.ShopTabRedPoint(i), new List<Matcher>()
                {
                    new Matcher(0, OpType.NotEqual)
                });
            }

        }

        private static void InitPatientsRedPoint()
        {
            RedPointMgr.Create(RedPointID.PatientsViewSpRedDot, RedPointID.HomepagePatientsRedPoint);
            RedPointMgr.SetMatchers(RedPointID.PatientsViewSpRedDot, new List<Matcher>()
            {
                new Matcher(0, OpType.NotEqual)
            });
        }

        /// <summary>初始化病种列表红点显示</summary>
        private static void InitPatientTypeListRedPoint()
        {
            // StaffManagerPatientRedPoint shares its parent with the staff leaf, so both feed
            // StaffManagerViewRedPoint.
            RedPointMgr.Create(RedPointID.StaffManagerPatientRedPoint, RedPointID.StaffManagerViewRedPoint);
            RedPointMgr.Create(RedPointID.PatientListRedDot, RedPointID.StaffManagerPatientRedPoint);
            // The count of 4 is fixed rather than read from a table, giving
            // PatientTypeListRedDot(0) through (3).
            for(int i = 0; i < 4; i++)
            {
                RedPointMgr.Create(RedPointID.PatientTypeListRedDot(i), RedPointID.PatientListRedDot);
                RedPointMgr.SetMatchers(RedPointID.PatientTypeListRedDot(i), new List<Matcher>()
                {
                    new Matcher(0, OpType.NotEqual)
                });
            }
        }

        private static void InitDailyReportRedPoint()
        {
            // This id is a string literal, so any other code that refers to this point must use
            // exactly "DailyReportRedDot".
            RedPointMgr.Create("DailyReportRedDot", RedPointID.HomePageIncomeRedPoint);
            RedPointMgr.SetMatchers("DailyReportRedDot", new List<Matcher>()
            {
                new Matcher(0, OpType.NotEqual)
            });
        }

        private static void InitSignRedPoint()
        {
            // The sign point is created with no parent, so it stands alone rather than under
            // another home-page point.
            RedPointMgr.Create(RedPointID.HomePageBtnSignRePoint);
            RedPointMgr.SetMatchers(RedPointID.HomePageBtnSignRePoint, new List<Matcher>()
            {
                new Matcher(0, OpType.NotEqual)
            });
        }
    }
}
