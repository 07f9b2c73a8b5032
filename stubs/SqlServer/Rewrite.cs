// Stand-in for SQL Server: turns a T-SQL batch into SQLite statements by a few textual rewrites: (nolock) hints
// dropped, top N -> limit N, alias = expr -> expr as alias, isnull -> ifnull, N'..' -> '..', sys.x -> the sys_x views.
// Nothing inside string literals, quoted names or comments is touched; no query text is recognised or answered here.
using System.Text;
using System.Text.RegularExpressions;

static class Rewrite
{
    const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    static readonly Regex Select = new(@"\bselect\b", Options), Scope = new(@"[()]|\b(from|union|except|intersect|where|group|order|having|limit)\b", Options);
    static readonly (string, string)[] Simple = [(@"(\bwith\s*)?\(\s*nolock\s*\)", ""), (@"\bisnull(?=\s*\()", "ifnull"), (@"\bsys\s*\.\s*(\w+)", "sys_$1"), (@"(?<![\w@#$])N(?=')", "")];

    public static List<string> ToSqlite(string sql)
    {
        foreach (var (pattern, replacement) in Simple)
        {
            var sb = new StringBuilder();
            int last = 0;
            foreach (Match m in Regex.Matches(Mask(sql), pattern, Options))
            {
                sb.Append(sql, last, m.Index - last).Append(m.Result(replacement));
                last = m.Index + m.Length;
            }
            sql = sb.Append(sql, last, sql.Length - last).ToString();
        }
        return Split(sql).Select(Selects).Where(s => Mask(s).Trim().Length > 0).ToList();
    }

    // Same-length copy of s in which the insides of '..', "..", [..] read 'x' and comments are spaces.
    static string Mask(string s)
    {
        var m = s.ToCharArray();
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i], next = i + 1 < s.Length ? s[i + 1] : '\0';
            if ((c == '-' && next == '-') || (c == '/' && next == '*'))
            {
                int end = c == '-' ? s.IndexOf('\n', i) : s.IndexOf("*/", i + 2);
                end = end < 0 ? s.Length : c == '-' ? end : end + 2;
                Array.Fill(m, ' ', i, end - i);
                i = end - 1;
            }
            else if (c is '\'' or '"' or '[')
            {
                char close = c == '[' ? ']' : c;
                int j = i + 1;
                for (; j < s.Length; j++)
                    if (s[j] == close) { if (j + 1 < s.Length && s[j + 1] == close) j++; else break; }
                Array.Fill(m, 'x', i + 1, Math.Min(j, s.Length) - i - 1);
                i = j;
            }
        }
        return new string(m);
    }

    // Statements end at a top-level ';' or where a top-level statement keyword starts (T-SQL needs no ';').
    static IEnumerable<string> Split(string s)
    {
        int depth = 0, start = 0;
        string first = null, prev = null;
        foreach (Match t in Regex.Matches(Mask(s), @"\w+|[();]"))
        {
            var w = t.Value.ToLowerInvariant();
            depth += w == "(" ? 1 : w == ")" ? -1 : 0;
            if (depth == 0 && w == ";") { yield return s[start..t.Index]; start = t.Index + 1; first = prev = null; continue; }
            if (depth == 0 && first != null && prev != "do" && (w is "insert" or "update" or "delete" or "create" or "drop" or "alter"
                || (w == "select" && first is not ("insert" or "with" or "explain") && prev is not ("union" or "all" or "except" or "intersect" or "as"))))
            {
                yield return s[start..t.Index];
                (start, first) = (t.Index, null);
            }
            first ??= w;
            prev = w;
        }
        yield return s[start..];
    }

    // End of the select whose keyword ends at q: the ')' closing its subquery, else the end of the statement;
    // for its select list (list = true) also a top-level from, where, union, ...
    static int End(string m, int q, bool list)
    {
        int depth = 0;
        for (var t = Scope.Match(m, q); t.Success; t = t.NextMatch())
            if (t.Value == "(") depth++;
            else if (t.Value == ")") { if (depth-- == 0) return t.Index; }
            else if (list && depth == 0) return t.Index;
        return m.Length;
    }

    // top N and alias = expr of every select, the last (innermost) first so that earlier positions stay valid.
    static string Selects(string s)
    {
        for (int k = Select.Matches(Mask(s)).Count - 1; k >= 0; k--)
        {
            var m = Mask(s);
            int q = Select.Matches(m)[k].Index + 6;
            var top = Regex.Match(m[q..], @"^(\s+(?:distinct|all))?\s+top\s*(?:\(\s*([^()]+?)\s*\)|(\d+))", Options);
            if (top.Success)
            {
                int p = End(m, q, false);
                while (p > q && char.IsWhiteSpace(m[p - 1])) p--;
                s = s[..p] + " limit " + top.Groups[2].Value + top.Groups[3].Value + s[p..];
                s = s[..q] + top.Groups[1].Value + s[(q + top.Length)..];
                m = Mask(s);
            }
            var items = new List<(int, int)>();
            int end = End(m, q, true), depth = 0, a = q;
            for (int i = q; i < end; i++)
                if (m[i] == ',' && depth == 0) { items.Add((a, i)); a = i + 1; }
                else depth += m[i] == '(' ? 1 : m[i] == ')' ? -1 : 0;
            items.Add((a, end));
            items.Reverse();
            foreach (var (x, y) in items)
            {
                var alias = Regex.Match(m[x..y], @"^(\s*(?:(?:distinct|all)\s+)?)(\[[^\]]*\]|[a-z_]\w*)\s*=(?![=<>])\s*(.*?)(\s*)$", Options);
                string Original(int g) => s.Substring(x + alias.Groups[g].Index, alias.Groups[g].Length);
                if (alias.Success) s = s[..x] + Original(1) + Original(3) + " as " + Original(2) + Original(4) + s[y..];
            }
        }
        return s;
    }
}
