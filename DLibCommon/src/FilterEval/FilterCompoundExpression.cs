/*
 * Builds a tree of filter expressions from a flat list of FilterLines and evaluates it against a
 * DataRow. Each line's link operator joins it to the next line, and its opened and closed bracket
 * counts mark groups. Initialize turns each bracketed group into a nested FilterCompoundExpression
 * and each plain line into a FilterSimpleExpression. AdjustExpression then regroups AND-linked
 * runs so they bind tighter than OR. Evaluate folds the sub-expressions left to right, and the
 * compound reports its last sub-expression's link operator as its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLibCommon.Row;
using DLibCommon.Interfaces;
using Filtering;

namespace DLibCommon.FilterEval
{
    //Din conventie la evaluare expresia OR are prioritate mai mica decat cea AND
    public class FilterCompoundExpression:FilterExpression
    {
        #region constructor
        List<FilterExpression> m_subExpressions = new List<FilterExpression>();          // sub expresiile din paranteza
        private List<FilterLine> m_filterLines = new List<FilterLine>();

        public FilterCompoundExpression(FilterEvaluator evaluator)
        {
            this.Evaluator = evaluator;
        }

        /// <summary>
        /// Creaza sub expresii cu ajutorul acestui expression
        /// pune fiecare bracket acolo unde trebuie
        /// in cazul in care exista brackets
        /// </summary>        
        public void Initialize(List<FilterLine> lines)
        {
            try
            {
                // Works on a copy because the bracket counts are decremented below. m_filterLines
                // is copied before any change, so GetFilterLines returns the counts as given.
                lines = Filter.CloneLines(lines);
                m_filterLines = Filter.CloneLines(lines);
                for (int i = 0; i < lines.Count; i++)
                {
                    // daca nu incepe o paranteza => e A or B or C
                    if (lines[i].OpenedBracketsCount == 0)
                    {
                        FilterSimpleExpression expr = new FilterSimpleExpression(Evaluator);
                        expr.Initialize(lines[i]);
                        m_subExpressions.Add(expr);
                    }
                    else
                    {
                        // Collects lines until opened minus closed brackets returns to zero. A
                        // line with one open bracket, a plain line and a line with one closing
                        // bracket give diff 1, 1, 0, so all three form the group.
                        List<FilterLine> res = new List<FilterLine>();
                        res.Add(lines[i]);
                        
                        // Alg: incrementam cu cat deschidem, scadem cat inchidem
                        int diff = lines[i].OpenedBracketsCount - lines[i].ClosedBracketsCount;
                        while (diff > 0)
                        {
                            i++;
                            diff += lines[i].OpenedBracketsCount - lines[i].ClosedBracketsCount;
                            res.Add(lines[i]);                            
                        }
                        // Strips the outer bracket pair from the group's first and last lines, so
                        // the nested Initialize treats them as plain lines and does not group them
                        // again. A line that both opens and closes its own brackets is both first
                        // and last, and loses one of each.
                        res[0].OpenedBracketsCount--;
                        res[res.Count - 1].ClosedBracketsCount--;
                        FilterCompoundExpression expr = new FilterCompoundExpression(Evaluator);
                        expr.Initialize(res);
                        m_subExpressions.Add(expr);                        
                    }                    
                }                
                AdjustExpression();
            }
            catch (Exception ex)
            {
                // Unbalanced brackets run i past the end of the list and throw. After logging,
                // both lists are emptied, and an empty compound evaluates to true, or false when
                // negated.
                LANDETROLog.LogError("Error initializing filter expression.");
                LANDETROLog.LogException(ex);
                m_subExpressions.Clear();
                m_filterLines.Clear();
            }
        }

        private static void RemoveBrackets(List<FilterLine> lines)
        {
            bool linesMonoOperator = true;
            foreach (FilterLine line in lines)
            {
                linesMonoOperator = linesMonoOperator && (line.LineLinkOperator == LineLinkOperator.AND);
                if (!linesMonoOperator)
                    break;
            }

            if (linesMonoOperator)
            {
                foreach (FilterLine line in lines)
                    line.OpenedBracketsCount = line.ClosedBracketsCount = 0;
            }
        }

        private bool IsAnd(LineLinkOperator llop)
        {
            return llop == LineLinkOperator.AND || llop == LineLinkOperator.AND_NOT;
        }

        private bool IsOr(LineLinkOperator llop)
        {
            return llop == LineLinkOperator.OR || llop == LineLinkOperator.OR_NOT;
        }

        /// <summary>
        /// Gives AND precedence over OR. When any link between sub-expressions is OR or OR_NOT,
        /// each run of AND or AND_NOT links is replaced by one compound holding the run and the
        /// expression that ends it. A AND B OR C becomes [(A AND B), C]. The new compound takes B's
        /// OR link as its own, so the outer fold computes (A AND B) OR C.
        /// </summary>
        private void AdjustExpression()
        {
            bool hasOr = false;
            for (int i = 1; i < m_subExpressions.Count; i++)
            {
                if (IsOr(m_subExpressions[i - 1].LineLinkOp))
                {
                    hasOr = true;
                    break;
                }
            }
            if (hasOr)
            {
                for (int i = 0; i < m_subExpressions.Count - 1; i++)
                {
                    if (IsAnd(m_subExpressions[i].LineLinkOp))
                    {
                        List<FilterExpression> andList = new List<FilterExpression>();
                        while (IsAnd(m_subExpressions[i].LineLinkOp))
                        {
                            andList.Add(m_subExpressions[i]);
                            m_subExpressions.RemoveAt(i);
                            // Covers a run that reaches the end of the list, which happens when
                            // the last expression also carries an AND link.
                            if (i >= m_subExpressions.Count)
                                break;
                        }
                        if (i < m_subExpressions.Count)
                        {
                            andList.Add(m_subExpressions[i]);
                            m_subExpressions.RemoveAt(i);
                        }
                        
                        FilterCompoundExpression fce = new FilterCompoundExpression(Evaluator);
                        
                        fce.InitFromSubExpressions(andList);
                        m_subExpressions.Insert(i, fce);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the given list itself, not a copy, and leaves m_filterLines empty.
        /// </summary>
        public void InitFromSubExpressions(List<FilterExpression> subExpressions)
        {
            m_subExpressions = subExpressions;
        }

        #endregion

        #region Functii FilterExpression
        /// <summary>
        /// Evaluam. Last sub expression can be looked at as an operator
        /// </summary>        
        public override bool Evaluate(DataRow row)
        {   
            // in general ao fi 3-4 expr => vom lucra cu un vector.
            bool res = true;
            // With no sub-expressions the result stays true.
            if (m_subExpressions.Count >= 1)
            {
                res = m_subExpressions[0].Evaluate(row);
            }
            // The link of sub-expression i - 1 joins it to sub-expression i. A true result before
            // an OR, or a false one before an AND, cannot change, so sub-expression i is not
            // evaluated. The NOT variants reach the switch, where && and || short-circuit the same
            // way.
            for (int i = 1; i < m_subExpressions.Count; i++ )
            {                
                if (res && m_subExpressions[i - 1].LineLinkOp == LineLinkOperator.OR)                
                    continue;
                                
                if (!res && m_subExpressions[i-1].LineLinkOp==LineLinkOperator.AND)
                    continue;
               
                switch(m_subExpressions[i-1].LineLinkOp)
                {                    
                    case LineLinkOperator.AND:
                        res = res && m_subExpressions[i].Evaluate(row);
                        break;
                    case LineLinkOperator.OR:
                        res = res || m_subExpressions[i].Evaluate(row);
                        break;
                    case LineLinkOperator.AND_NOT:
                        res = res && !m_subExpressions[i].Evaluate(row);
                        break;
                    case LineLinkOperator.OR_NOT:
                        res = res || !m_subExpressions[i].Evaluate(row);
                        break;
                    default:
                        LANDETROLog.LogError("Unsuported line link operator");
                        break;
                }                
            }
            // Negation applies to the whole compound, after the fold.
            if (NegateResult)
                res = !res;
            return res;
        }

        public override LineLinkOperator GetLineLinkOperator()
        {
            // Needs at least one sub-expression; the compound's link is the one carried by its
            // last part.
            return m_subExpressions[m_subExpressions.Count - 1].GetLineLinkOperator();
        }

        public override void SetLineLinkOperator(LineLinkOperator lineLinkOp)
        {
            // Writes the link to both the last sub-expression and the last stored line, so
            // GetFilterLines reports the new link.
            m_subExpressions[m_subExpressions.Count - 1].SetLineLinkOperator(lineLinkOp);
            m_filterLines[m_filterLines.Count - 1].LineLinkOperator = lineLinkOp;
        }

        public override List<FilterLine> GetFilterLines()
        {
            return m_filterLines;
        }

        public override bool IsCompoundExpression()
        {
            return true;
        }
        #endregion

        #region Getters and Setters
        public List<FilterExpression> SubExpressions
        {
            get { return m_subExpressions; }
        }       
        #endregion
    }
}
