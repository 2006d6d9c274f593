/*
 * Holds process-wide hooks for filter evaluation: three replaceable date parsers, a factory for
 * FilterEvaluator, and a case-insensitive wildcard matcher. In that matcher '*' matches any run of
 * characters, including none, and '?' matches exactly one.
 */
using System;
using System.Collections.Generic;
using Filtering;

namespace DLibCommon.FilterEval
{
    public static class FilterApi
    {
        /// <summary>
        /// Parsarea propriu-zisa e overridata la inceput pentru a parsa sintactic corect ce scriem noi
        /// </summary>
        public delegate DateTime DDateParser(String str);       
        /// <summary>
        /// These use DateTime.Parse with the current culture until InitParsing replaces all three.
        /// Because they are static, a replacement affects every evaluator.
        /// </summary>
        public static DDateParser ParseDate= str =>DateTime.Parse(str);
        public static DDateParser ParseTime = str => DateTime.Parse(str);
        public static DDateParser ParseTimeStamp = str => DateTime.Parse(str);

        public static void InitParsing(DDateParser parseDate, DDateParser parseTime, DDateParser parseTimeStamp)
        {
            ParseDate = parseDate;
            ParseTime = parseTime;
            ParseTimeStamp = parseTimeStamp;
        }

        public static FilterEvaluator InitFilterEvaluator(List<FilterLine> lines, DLibCommon.Interfaces.IDTable table)
        {
            FilterEvaluator evaluator = new FilterEvaluator(table);
            // The evaluator gets the result of Filter.CloneLines, not the caller's list.
            evaluator.Initialize(Filter.CloneLines(lines));
            return evaluator;
        }
        #region Functii de gasire
        private const char anySequence='*';
        private const char anyChar='?';

        public static bool Like(String text,String pattern)
        {
            text = text.ToLowerInvariant();
            pattern = pattern.ToLowerInvariant();
            int anySequenceCount = 0;
            for (int i = 0; i < pattern.Length; i++)
                if (anySequence == pattern[i])
                    anySequenceCount++;

            // Counts the pattern characters that each consume exactly one text character. LikeR
            // uses this count to stop trying '*' positions once too little text remains.
            int patternFixedCount = pattern.Length - anySequenceCount;
            int crtTextIndex = 0;
            int crtPatternIndex = 0;
            return LikeR(ref text,ref pattern,crtTextIndex,crtPatternIndex,patternFixedCount);
        }

        /// <summary>
        /// Matches literal and '?' characters up to the next '*', then tries every start position
        /// for the rest of the pattern. Like("Hello", "h*l?o") has a fixed count of 4. 'h' matches
        /// and the '*' is skipped. Start 1 fails on 'l' against 'e'. Start 2 matches "llo", the
        /// count reaches 0 at the end of both strings, and the result is true.
        /// </summary>
        private static bool LikeR(ref String text,ref String pattern,int crtTextIndex, int crtPatternIndex, int patternFixedCount)
        {
            while (crtTextIndex < text.Length && crtPatternIndex < pattern.Length && pattern[crtPatternIndex] != anySequence)
            {
                if (pattern[crtPatternIndex] == anyChar || pattern[crtPatternIndex] == text[crtTextIndex])
                {
                    crtPatternIndex++;
                    crtTextIndex++;
                    patternFixedCount--;
                    continue;
                }
                return false;
            }
            if (crtPatternIndex < pattern.Length)
            {
                // Text is used up while pattern remains: only a pattern tail of '*' characters
                // alone, leaving no fixed characters, can still match.
                if (crtTextIndex == text.Length)
                    return 0 == patternFixedCount;

                crtPatternIndex++;
                while (patternFixedCount <= text.Length - crtTextIndex)
                {
                    if (LikeR(ref text, ref pattern, crtTextIndex++, crtPatternIndex, patternFixedCount))
                        return true;
                }
                return false;
            }
            return crtTextIndex == text.Length;
        }

        #endregion
    }
}
