/*
 * Static helpers shared by protocol code. They parse a '|'-separated list of equipment styles,
 * look up amounts by level, test parity and divisibility, and do week and day arithmetic on the
 * local clock. They also name a skill book from how its five active skill ids repeat, and pull a
 * delimited segment out of HTML once its markup is stripped. The methods keep no state; only
 * MidStrEx_New calls another member, running RemoveHTMLTags on its input first.
 */
using Hope.Common.Code;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Hope.Common.Protocol
{
    public static class CommonTools
    {
        /// <summary>
        /// Splits on '|' and keeps each piece that Enum.TryParse accepts as an EquipmentStyle;
        /// pieces that fail to parse are dropped, and a name given twice appears once in the set.
        /// </summary>
        public static HashSet<EquipmentStyle> ReadStyles(string str)
        {
            var result = new HashSet<EquipmentStyle>();
            var strs = str.Split('|');
            foreach (var s in strs)
            {
                if (Enum.TryParse(s, out EquipmentStyle s1))
                {
                    result.Add(s1);
                }
            }
            return result;
        }

        /// <summary>
        /// 开宝箱玉璧系数
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static int GetGemstoneAmountByLevel(int level)
        {
            // Level n maps to 2^n for levels 0 through 9, so level 3 gives 8; any other level,
            // including negatives, returns 0.
            var tempAmount = 0;
            if (level == 0)
                tempAmount = 1;
            if (level == 1)
                tempAmount = 2;
            if (level == 2)
                tempAmount = 4;
            if (level == 3)
                tempAmount = 8;
            if (level == 4)
                tempAmount = 16;
            if (level == 5)
                tempAmount = 32;
            if (level == 6)
                tempAmount = 64;
            if (level == 7)
                tempAmount = 128;
            if (level == 8)
                tempAmount = 256;
            if (level == 9)
                tempAmount = 512;
            return tempAmount;
        }

        public static long GetGemstoneSliverByLevel(int level)
        {
            // Levels 0–4 step by 1,000,000 from 1,000,000 and levels 5–9 step by 10,000,000 from
            // 10,000,000, so level 6 gives 20,000,000; any other level returns 0.
            long tempAmount = 0;
            if (level == 0)
                tempAmount = 1000000;
            if (level == 1)
                tempAmount = 2000000;
            if (level == 2)
                tempAmount = 3000000;
            if (level == 3)
                tempAmount = 4000000;
            if (level == 4)
                tempAmount = 5000000;
            if (level == 5)
                tempAmount = 10000000;
            if (level == 6)
                tempAmount = 20000000;
            if (level == 7)
                tempAmount = 30000000;
            if (level == 8)
                tempAmount = 40000000;
            if (level == 9)
                tempAmount = 50000000;
            return tempAmount;
        }

        public static bool IsOdd(int num)
        {
            // Tests the lowest bit, which also holds for negatives in two's complement: -3 & 1 is
            // 1.
            return (num & 1) == 1;
        }
        /// <summary>
        /// 是否能被N除尽
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static bool IsDivisble(int x, int n)
        {
            // Zero is reported as not divisible even though 0 % n is 0; for any other x the
            // remainder decides, so (9, 3) gives true.
            if (x == 0)
            {
                return false;
            }
            return x % n == 0;
        }
        public static int GetWeekOfYear()
        {
            var gc = new GregorianCalendar();

            var now = DateTime.Now;

            // With the FirstDay rule, week 1 is the week holding 1 January however few of its days
            // fall in the new year, and each Monday starts a new week.
            var weekOfYear = gc.GetWeekOfYear(now, CalendarWeekRule.FirstDay, DayOfWeek.Monday);

            return weekOfYear;

        }
        public static int 获取绝对天数差(DateTime t1, DateTime t2)
        {
            // Only calendar dates count, so 23:59 on one day and 00:01 the next differ by 1, and
            // argument order does not matter.
            return Math.Abs((t1.Date - t2.Date).Days);
        }

        public static DateTime WeekStartTime
        {
            get
            {
                var dt = DateTime.Now;
                // DayOfWeek numbers Sunday 0 through Saturday 6, so start + 1 is the offset back
                // to Monday: on a Wednesday (3) it is -2.
                var start = -((int)dt.Date.DayOfWeek);
                var end = dt.AddDays(start + 1);
                // For Sunday the offset +1 would land on the following Monday, so it steps back
                // seven days to the Monday six days earlier.
                if (start == 0)
                {
                    end = end.AddDays(-7);
                }
                // Date drops the time of day, so the week begins at local midnight.
                return end.Date;
            }
        }

        public static DateTime WeekEndTime
        {
            get
            {
                // Exclusive end: midnight of the next Monday.
                return WeekStartTime.AddDays(7);
            }
        }

        public static string GetAnimalSpellBookName(List<ByteItem> spellList)
        {
            string SpellBook = "武将技能书";
            var spellids = new List<int>();
            foreach (var spellid in spellList)
            {
                // Only entries with V of at least 1 count, each adding its Id once.
                if (spellid.V >= 1)
                {
                    spellids.Add((int)spellid.Id);
                }
            }

            // Exactly five counted entries are needed; any other count keeps the default label.
            if (spellids.Count == 5)
            {
                var count = new List<int>();
                var spellidCounts = spellids.GroupBy(p => p).ToList();
                foreach (var spellidCount in spellidCounts)
                {
                    count.Add(spellidCount.Count());
                }
                // Group sizes sorted largest first describe the repeat pattern: ids 3,3,3,7,7 give
                // [3,2] and the "3+2" label, while [2,1,1,1] or five distinct ids keep the
                // default.
                var cc = count.OrderByDescending(p => p).ToArray();
                if (cc.Length == 1)
                {
                    SpellBook = "5技能书";
                }
                else if (cc.Length >= 2)
                {
                    if (cc[0] == 3 && cc[1] == 2)
                    {
                        SpellBook = "3+2技能书";
                    }
                    else if (cc[0] == 3 && cc[1] == 1)
                    {
                        SpellBook = "3+1+1技能书";
                    }
                    else if (cc[0] == 4 && cc[1] == 1)
                    {
                        SpellBook = "4+1技能书";
                    }
                    // Stands apart from the chain above but cannot clash with it, since it needs a
                    // leading count of 2, as in [2,2,1].
                    if (cc[0] == 2 && cc[1] == 2)
                    {
                        SpellBook = "2+2技能书";
                    }
                }
            }
            return SpellBook;
        }

        public static string GetPlayerSpellBookName(List<ByteItem> spellList)
        {
            string SpellBook = "";
            // Any four-entry list returns here before V is looked at.
            if (spellList.Count == 4)
            {
                return "1转技能书";
            }
            var spellids = new List<int>();
            foreach (var spellid in spellList)
            {
                if (spellid.V >= 1)
                {
                    spellids.Add((int)spellid.Id);
                }
            }

            if (spellids.Count == 5)
            {
                var count = new List<int>();
                var spellidCounts = spellids.GroupBy(p => p).ToList();
                foreach (var spellidCount in spellidCounts)
                {
                    count.Add(spellidCount.Count());
                }
                var cc = count.OrderByDescending(p => p).ToArray();
                if (cc.Length == 1)
                {
                    SpellBook = "2转5技能书";
                }
                else if (cc.Length >= 2)
                {
                    if (cc[0] == 3 && cc[1] == 2)
                    {
                        SpellBook = "2转3技能书";
                    }
                    else if (cc[0] == 3 && cc[1] == 1)
                    {
                        // The 3+2 and 3+1+1 patterns share one label.
                        SpellBook = "2转3技能书";
                    }
                    else if (cc[0] == 4 && cc[1] == 1)
                    {
                        SpellBook = "2转4技能书";
                    }
                    // Matches any pattern led by a pair, both [2,2,1] and [2,1,1,1]; with five
                    // distinct ids the result stays empty.
                    if (cc[0] == 2)
                    {
                        SpellBook = "2转2技能书";
                    }
                }
            }
            return SpellBook;
        }

        public static void MidStrEx_New(string source, string startstr, string endstr, out string fullStr, out string linkStr)
        {
            // HTML is stripped first and then every space is deleted, so delimiters containing
            // spaces will not match.
            source = RemoveHTMLTags(source);
            source = source.Replace(" ", "");

            // Lookarounds keep the delimiters out of the match, the lazy quantifier stops at the
            // first end delimiter, and Singleline lets it span newlines; for "a[x]b" with "[" and
            // "]" it gives "x", and with no match linkStr is empty.
            string reg = "(?<=(" + Regex.Escape(startstr) + "))[.\\s\\S]*?(?=(" + Regex.Escape(endstr) + "))";

            Regex rg = new Regex(reg, RegexOptions.Multiline | RegexOptions.Singleline);
            linkStr = rg.Match(source).Value;


            // Removes every delimited segment that lies on a single line, ignoring case, then each
            // start delimiter; end delimiters stay, so "a[x]b" becomes "a]b".
            string pattern = "(?<=" + Regex.Escape(startstr) + ").*?(?=" + Regex.Escape(endstr) + ")";
            fullStr = Regex.Replace(source, pattern, "", RegexOptions.IgnoreCase);
            fullStr = fullStr.Replace(startstr, "");
        }

        public static string RemoveHTMLTags(string htmlStream)
        {
            // Null input throws rather than yielding an empty string.
            if (htmlStream == null)
            {
                throw new Exception("Your input html stream is null!");
            }

            // Script and style blocks go first, contents included, so their text does not survive
            // the tag removal below.
            htmlStream = Regex.Replace(htmlStream, @"(<script)[\s\S]*?(</script>)|(<style)[\s\S]*?(</style>)", " ", RegexOptions.IgnoreCase);
            // Tags and the listed entities each become a space rather than nothing, so words on
            // either side stay apart.
            htmlStream = Regex.Replace(htmlStream, @"<[^>]+>|&nbsp;|&amp;|&shy;|&#160;|&#173;|&bull;|&lt;|&gt;", " ", RegexOptions.IgnoreCase);
            // Runs of blank lines collapse to one line break; the '|' inside these character
            // classes is literal, so pipes are treated like whitespace here and in the next step.
            htmlStream = Regex.Replace(htmlStream, @"(\r\n[\r|\n|\t| ]*\r\n)|(\n[\r|\n|\t| ]*\n)", "\r\n");
            htmlStream = Regex.Replace(htmlStream, @"[\t| ]{1,}", " ");

            return htmlStream.Trim();
        }
    }
}
