/*
 * Sample of the full red-point cycle. Init creates a parent point bound to an Image and a child
 * point with one matcher. OnValueChange sets newItemId on the shared event instance and emits it.
 * Because SampleRedPointEvent is listed in RedPointGameService.KeepEvents, that service then calls
 * InitRedPointData and passes the resulting pair to RedPointMgr. Release only removes the Image
 * binding.
 */
using System;
using UnityEngine.UI;
using Peldatia.Framework;
using Peldatia.FirmWare;
using System.Collections.Generic;

namespace Peldatia.Game
{
    public class RedPointSample
    {
        public static class EventCollection
        {
            /// <summary>
            /// This single instance is reused for every emit, so its fields must be set before each
            /// Emit call.
            /// </summary>
            public static SampleRedPointEvent SampleRedPointEvent { get; } = new SampleRedPointEvent();
        }

        public class RedPointID
        {
            public const string RedPointSampleParent = "RedPointSampleParent";
            public const string RedPointSampleSpecialPoint0 = "RedPointSampleSpecialPoint0";
        }

        public void Init(Image mRedPointImage)
        {
            RedPointMgr.Create(RedPointID.RedPointSampleParent);
            // Only the parent is bound to the Image, so the child's state is shown through the
            // parent.
            RedPointMgr.Bind(RedPointID.RedPointSampleParent, mRedPointImage);
            RedPointMgr.Create(RedPointID.RedPointSampleSpecialPoint0, RedPointID.RedPointSampleParent);
            // The child gets one matcher, comparing against RedPointItemType.Tutorial with
            // OpType.Equal.
            RedPointMgr.SetMatchers(RedPointID.RedPointSampleSpecialPoint0,
                new List<Matcher>
                {
                    new Matcher((uint)RedPointItemType.Tutorial, OpType.Equal),
                });
        }

        public void Release()
        {
            // Only the binding is removed; both points stay registered in RedPointMgr.
            RedPointMgr.CancelBind(RedPointID.RedPointSampleParent);
        }

        public void OnValueChange()
        {
            //修改红点相关参数
            EventCollection.SampleRedPointEvent.newItemId = 1234u;
            //发送红点变更通知
            EventEmitter.Emit(EventCollection.SampleRedPointEvent);
        }

        /// <summary>
        /// 新建一个Item后相关的红点状况会被修改，需要完成Item传输逻辑
        /// 一群红点暴露一个只包含newItem的一个事件
        /// 
        /// 这样每次有newItem的时候都会让保持监听的 不论顶层上层红点都能一次性的把自身的红点现状更新
        /// 
        /// 再进一步的需求，如果一个红点点阵树，会被多个不同，且不在游戏中相关的同时被实例化，根据工作区分，可能只需要使用顶层即可。
        /// 也可以把事件的注册外放到，也就是生命周期由其他方管控，反正逻辑简单，永远注册也没有大问题。
        /// </summary>
        public class SampleRedPointEvent : RedPointEvent
        {
            /// <summary>
            /// InitRedPointData reads this value, so it is set right before each emit.
            /// </summary>
            public uint newItemId;
            /// <summary>
            /// 路径数据
            /// </summary>
            public override void InitRedPointData()
            {
                //先清理原先的红点路径，更新，构建新组合
                CurrentMatcherPairs = new List<Tuple<List<Tuple<string, int, int>>, long>>();
                //直接根据事件发送时携带的参数得出变更后红点的值
                int itemMatcherIndex = GetItemMatcherIndex(newItemId);
                // Computed from the same newItemId as the index, so the pair's index and value
                // describe one item.
                int itemRedpointCurValue = GetItemRedpointCurValue(newItemId);
                //组合新的红点路径，客户端约定，IM附属的父标志的识别值统一为该IM对应的索引值
                List < Tuple<string, int, int> > matcherTuples = new List < Tuple<string, int, int> >();
                // Each tuple holds the point id, the matcher index and 0.
                matcherTuples.Add(new Tuple<string, int, int>(RedPointID.RedPointSampleSpecialPoint0, itemMatcherIndex, 0));
                // The tuple list is paired with the current value as a long, and the pair becomes
                // the one entry in CurrentMatcherPairs.
                CurrentMatcherPairs.Add(new Tuple<List<Tuple<string, int, int>>, long>(matcherTuples, itemRedpointCurValue));

                //目前点阵树为线性指向树 传一个也行 主要考虑后续可能存在树状指向树 好偷懒 而且无论如何树很小 初始化都级少
            }

            /// <summary>
            /// 获取Item的红点匹配索引
            /// 这应该是一个Item属性数值类api的功能接口，不应该是这里应该有的内容
            /// 但是实际工作中直接传过来就行，不用查，这里写死作为示例备用，这样不构建一套ID获取属性的记录器系统也行，
            /// </summary>
            /// <param name="itemID">itemID</param>
            /// <returns></returns>
            private int GetItemMatcherIndex(uint itemID)
            {
                // Returns 0 for every item, so the pair always targets the child's first matcher.
                return 0;
            }

            /// <summary>
            /// 获取Item的红点当前数据
            /// 这应该是一个Item属性数值类api的功能接口，不应该是这里应该有的内容
            /// 但是实际工作中直接传过来就行 不用查 这里写死作为示例备用 这样不构建一套ID获取属性的记录器系统也行
            /// </summary>
            /// <param name="itemId">item id</param>
            /// <returns></returns>
            private int GetItemRedpointCurValue(uint itemId)
            {
                int res = SRandom.Range(0, 10);
                // Logs the value drawn and the fixed 5 beside it, for comparison while testing.
                ULogger.Dbg<int, int>(0, "更新红点状态，当前值：{0}，目标值{1}", res, 5);
                return res;
            }
        }
    }
}
