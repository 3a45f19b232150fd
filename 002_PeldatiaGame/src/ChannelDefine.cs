/*
 * Picks this install's A/B test channel once and caches it in a static field, storing a randomly
 * assigned channel through DBLiteMgr so later launches reuse it. Call InitChannel before
 * GetChannel, GetABChannelName or GetTableDir; until then they see the enum's default value.
 */
using System;
using System.Collections.Generic;
using Peldatia;
using Peldatia.Base;
using Peldatia.FirmWare;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Peldatia.Game
{
    
    public class ChannelDefine
    {
        private const string _dataKey = "ChannelDefine";

        
        private static Dictionary<ABTestChannel, string> TableDir = new()
        {
            { ABTestChannel.Release, "table" },
            { ABTestChannel.Atest, "table" },
        };

        private static ABTestChannel _localChannel;

        public static ABTestChannel GetChannel()
        {
            return _localChannel;
        }
        public static string GetABChannelName()
        {
            return _localChannel.ToString();
        }
        public static void InitChannel()
        {
            // A Release package setting always wins, and storage is neither read nor written.
            if (PackageSetting.Instance.ABTestChannel == ABTestChannel.Release)
            {
                _localChannel = ABTestChannel.Release;
                return;
            }
            if (DBLiteMgr.HasValue(_dataKey))
            {
                // If the stored text does not parse, TryParse leaves the enum's zero value.
                Enum.TryParse<ABTestChannel>(DBLiteMgr.GetString(_dataKey),out _localChannel);
                return;
            }
            // The int overload of Random.Range excludes its upper bound, so this always yields
            // value 1.
            _localChannel = (ABTestChannel)UnityEngine.Random.Range(1, 2);
            DBLiteMgr.SetString(_dataKey, _localChannel.ToString());
        }

        public static string GetTableDir()
        {
            // Both mapped channels share "table"; any other channel logs an error and gets null.
            if (!TableDir.ContainsKey(_localChannel))
            {
                ULogger.Error(0, $"渠道{_localChannel}没有配置对应的读表路径");
                return null;
            }
            return TableDir[_localChannel];
        }
        
    }
}
