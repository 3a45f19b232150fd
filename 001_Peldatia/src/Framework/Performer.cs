/*
 * Pairs an observer callback with the red-point ids it watches. RedPointMgr calls Caller with the
 * statuses of only those ids, and drops entries whose Caller is null.
 */
using System;
using System.Collections.Generic;

namespace Peldatia.Framework
{
    public class Performer
    {
        private Action<Dictionary<string, bool>> _caller;
        private List<string> _keepRedpointIds;

        public Action<Dictionary<string, bool>> Caller
        {
            get { return _caller; }
            set { _caller = value; }
        }

        public List<string> KeepRedpointIds
        {
            get { return _keepRedpointIds; }
            set { _keepRedpointIds = value; }
        }
    }
}
