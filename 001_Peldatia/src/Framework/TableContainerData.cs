using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using UnityEngine;

namespace Peldatia.Framework
{
    /// <summary>
    /// One table waiting to be parsed: the BSON bytes of its asset, read into dataType by Parse,
    /// which may run on a worker thread.
    /// </summary>
    public class TableContainerData
    {
        static int _nextContainerID;

        readonly byte[] _bytes;
        readonly Type _dataType;

        public int ContainerID { get; }

        /// <summary>
        /// The cost of parsing, counted in bytes; TableParser balances its workers by it.
        /// </summary>
        public int ParseTickCount => _bytes.Length;

        /// <summary>
        /// The parsed table, null until Parse has run.
        /// </summary>
        public object Data { get; private set; }

        TableContainerData(TextAsset asset, Type dataType)
        {
            ContainerID = Interlocked.Increment(ref _nextContainerID) - 1;
            _bytes = asset.bytes;
            _dataType = dataType;
        }

        public static TableContainerData CreateTableContainerData(Type itemType, TextAsset asset, Type dataType)
        {
            return new TableContainerData(asset, dataType);
        }

        public void Parse()
        {
            using (var reader = new BsonReader(new MemoryStream(_bytes)))
            {
                Data = new JsonSerializer().Deserialize(reader, _dataType);
            }
        }

        /// <summary>
        /// Keeps the calling thread busy for the given seconds.
        /// </summary>
        public static void TimeCostTick(float seconds)
        {
            Thread.Sleep((int)(seconds * 1000));
        }
    }
}
