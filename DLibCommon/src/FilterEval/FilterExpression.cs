/*
 * Base class for filter tree nodes, where LineLinkOp is the operator joining a node to the next
 * one. Evaluate passes every row by default. LineLinkOp routes to virtual get and set methods that
 * derived classes must override, because the base versions throw NotImplementedException.
 * NegateResult is virtual so derived nodes can invert their own result.
 */
using System;
using System.Collections.Generic;
using Filtering;
using DLibCommon.Row;

namespace DLibCommon.FilterEval
{
    public class FilterExpression
    {
        public FilterEvaluator Evaluator { get; set; }        

        public LineLinkOperator LineLinkOp { get { return GetLineLinkOperator(); } set { SetLineLinkOperator(value); } }
        public virtual Boolean NegateResult { get; set; }

        public virtual bool Evaluate(DataRow row) { return true; }
        public virtual List<FilterLine> GetFilterLines() { throw new NotImplementedException("Implement this in derived classes"); }

        public virtual LineLinkOperator GetLineLinkOperator() { throw new NotImplementedException("Implement this in derived classes!"); }
        public virtual bool IsCompoundExpression() { return false; }
        public virtual void SetLineLinkOperator(LineLinkOperator lineLinkOp) { throw new NotImplementedException("Implement this in derived classes"); }
    }
}
