/*
 * Serializable description of one operation: its OpType, plus a parameter list created once and
 * filled by callers through the getter.
 */
using System;
using System.Collections.Generic;

namespace DLibCommon
{
    [Serializable]
    public class DBaseOperation
    {
        private List<object> parameters = new List<object>();

        public List<object> Parameters
        {
            get { return parameters; }
        }

        public DBaseOperationType OpType { get; set; }
    }
}
