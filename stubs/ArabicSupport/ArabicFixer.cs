// Stand-in for the ArabicSupport plug-in: shapes Arabic letters into presentation forms and orders them for left-to-right display.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupportInternal
{
    public static class ArabicFixer
    {
        // Letter, its isolated form in Presentation Forms-B, and its number of forms: 1 joins to
        // neither side, 2 joins only to the letter before (isolated, final), 4 joins to both
        // sides (isolated, final, initial, medial).
        private static readonly int[,] s_table =
        {
            { 0x0621, 0xFE80, 1 }, { 0x0622, 0xFE81, 2 }, { 0x0623, 0xFE83, 2 }, { 0x0624, 0xFE85, 2 },
            { 0x0625, 0xFE87, 2 }, { 0x0626, 0xFE89, 4 }, { 0x0627, 0xFE8D, 2 }, { 0x0628, 0xFE8F, 4 },
            { 0x0629, 0xFE93, 2 }, { 0x062A, 0xFE95, 4 }, { 0x062B, 0xFE99, 4 }, { 0x062C, 0xFE9D, 4 },
            { 0x062D, 0xFEA1, 4 }, { 0x062E, 0xFEA5, 4 }, { 0x062F, 0xFEA9, 2 }, { 0x0630, 0xFEAB, 2 },
            { 0x0631, 0xFEAD, 2 }, { 0x0632, 0xFEAF, 2 }, { 0x0633, 0xFEB1, 4 }, { 0x0634, 0xFEB5, 4 },
            { 0x0635, 0xFEB9, 4 }, { 0x0636, 0xFEBD, 4 }, { 0x0637, 0xFEC1, 4 }, { 0x0638, 0xFEC5, 4 },
            { 0x0639, 0xFEC9, 4 }, { 0x063A, 0xFECD, 4 }, { 0x0641, 0xFED1, 4 }, { 0x0642, 0xFED5, 4 },
            { 0x0643, 0xFED9, 4 }, { 0x0644, 0xFEDD, 4 }, { 0x0645, 0xFEE1, 4 }, { 0x0646, 0xFEE5, 4 },
            { 0x0647, 0xFEE9, 4 }, { 0x0648, 0xFEED, 2 }, { 0x0649, 0xFEEF, 2 }, { 0x064A, 0xFEF1, 4 },
            { 0x0640, 0x0640, 0 } // tatweel joins both sides and keeps its own code
        };

        private const char LAM = '\u0644';
        // Alef (madda, hamza above, hamza below, plain) and the isolated lam-alef it forms with lam.
        private const string LAM_ALEFS = "\u0622\u0623\u0625\u0627";
        private static readonly int[] s_lamAlefForms = { 0xFEF5, 0xFEF7, 0xFEF9, 0xFEFB };
        private const string MIRRORED = "()[]{}<>";

        private static readonly Dictionary<char, int> s_index = buildIndex();

        public static string Fix(string text, bool showTashkeel, bool useHinduNumbers)
        {
            if (string.IsNullOrEmpty(text) || !hasArabic(text))
            {
                return text;
            }
            if (text.IndexOf('\n') >= 0)
            {
                // Each line is laid out on its own.
                string[] lines = text.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    lines[i] = Fix(lines[i], showTashkeel, useHinduNumbers);
                }
                return string.Join("\n", lines);
            }
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (showTashkeel || c < '\u064B' || c > '\u0652')
                {
                    sb.Append(useHinduNumbers && c >= '0' && c <= '9' ? (char)(c - '0' + 0x0660) : c);
                }
            }
            string s = sb.ToString();

            // Shapes letters into clusters (a letter with its marks) in reading order.
            List<string> clusters = new List<string>();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (isMark(c) && clusters.Count > 0)
                {
                    clusters[clusters.Count - 1] += c;
                    continue;
                }
                if (!s_index.ContainsKey(c))
                {
                    clusters.Add(c.ToString());
                    continue;
                }
                int prev = neighbour(s, i, -1);
                bool joinsBefore = forms(c) != 1 && prev >= 0 && joinsAfter(s[prev]);
                int next = neighbour(s, i, 1);
                int alef = c == LAM && next >= 0 ? LAM_ALEFS.IndexOf(s[next]) : -1;
                if (alef >= 0)
                {
                    string marks = s.Substring(i + 1, next - i - 1);
                    clusters.Add((char)(s_lamAlefForms[alef] + (joinsBefore ? 1 : 0)) + marks);
                    i = next;
                    continue;
                }
                bool joinsNext = joinsAfter(c) && next >= 0 && s_index.ContainsKey(s[next]) && forms(s[next]) != 1;
                int b = s_table[s_index[c], 1];
                int form = forms(c) == 0 ? b : b + (joinsBefore ? 1 : 0) + (joinsNext ? 2 : 0);
                clusters.Add(((char)form).ToString());
            }
            return order(clusters);
        }

        // Lays the clusters out left to right: the paragraph takes the direction of its first strong
        // cluster; runs against that direction keep their reading order inside the reversed text.
        private static string order(List<string> clusters)
        {
            int n = clusters.Count;
            int[] dir = new int[n]; // 1 right-to-left, -1 left-to-right, 0 neutral
            int baseDir = 0;
            for (int i = 0; i < n; i++)
            {
                char c = clusters[i][0];
                dir[i] = isArabic(c) ? 1 : (char.IsLetterOrDigit(c) ? -1 : 0);
                if (baseDir == 0)
                {
                    baseDir = dir[i];
                }
            }
            // A neutral takes the direction of the strong clusters on both sides when they agree.
            for (int i = 0; i < n; i++)
            {
                if (dir[i] != 0)
                {
                    continue;
                }
                int j = i;
                while (j < n && dir[j] == 0)
                {
                    j++;
                }
                int before = i > 0 ? dir[i - 1] : baseDir;
                int after = j < n ? dir[j] : baseDir;
                int d = before == after ? before : baseDir;
                for (int k = i; k < j; k++)
                {
                    dir[k] = d;
                    int m = MIRRORED.IndexOf(clusters[k][0]);
                    if (d == 1 && m >= 0 && clusters[k].Length == 1)
                    {
                        clusters[k] = MIRRORED[m ^ 1].ToString();
                    }
                }
            }
            // Reverses the runs against the paragraph's direction, then the whole line when it reads
            // right to left: right-to-left runs end up reversed, left-to-right ones in reading order.
            for (int i = 0; i < n;)
            {
                int j = i;
                while (j < n && dir[j] == dir[i])
                {
                    j++;
                }
                if (dir[i] != baseDir)
                {
                    clusters.Reverse(i, j - i);
                }
                i = j;
            }
            if (baseDir == 1)
            {
                clusters.Reverse();
            }
            return string.Concat(clusters);
        }

        private static Dictionary<char, int> buildIndex()
        {
            Dictionary<char, int> index = new Dictionary<char, int>();
            for (int i = 0; i < s_table.GetLength(0); i++)
            {
                index[(char)s_table[i, 0]] = i;
            }
            return index;
        }

        private static int forms(char c)
        {
            return s_table[s_index[c], 2];
        }

        // Whether the letter links to the letter after it (dual-joining letters and tatweel).
        private static bool joinsAfter(char c)
        {
            return s_index.ContainsKey(c) && (forms(c) == 4 || forms(c) == 0);
        }

        // The index of the nearest character before (step -1) or after (step 1) that is not a mark, or -1.
        private static int neighbour(string s, int i, int step)
        {
            for (i += step; i >= 0 && i < s.Length; i += step)
            {
                if (!isMark(s[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        private static bool isMark(char c)
        {
            return (c >= '\u064B' && c <= '\u065F') || c == '\u0670' || (c >= '\u0610' && c <= '\u061A');
        }

        // Arabic script, apart from its digits, written right to left.
        private static bool isArabic(char c)
        {
            return (c >= '\u0600' && c <= '\u06FF' && !(c >= '\u0660' && c <= '\u0669') && !(c >= '\u06F0' && c <= '\u06F9'))
                || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
        }

        private static bool hasArabic(string text)
        {
            foreach (char c in text)
            {
                if (isArabic(c))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
