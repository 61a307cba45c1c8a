// Fixed-point compile of 002_alviVia: parse every candidate file once, compile them together (full diagnostics,
// method bodies included), drop every file with an error (a partial type's pieces go in or out together),
// repeat until clean. Writes the surviving first-commit files into the project's .props file and a report.
// Usage: see ../fix002.sh.
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

static class P
{
    static int Main(string[] a)
    {
        string proj = null, list = null, refdir = null, props = null, outdir = null; var refs = new List<string>();
        var defines = new List<string>(); bool write = true, copies = false; string md = null; HashSet<string> pub = new HashSet<string>(); string[] excluded = new string[0];
        for (int i = 0; i < a.Length; i++)
            switch (a[i])
            {
                case "--proj": proj = a[++i]; break;        // 002_alviVia folder
                case "--list": list = a[++i]; break;        // candidate first-commit files (relative to proj)
                case "--refdir": refdir = a[++i]; break;
                case "--ref": refs.Add(a[++i]); break;
                case "--define": defines.Add(a[++i]); break;
                case "--props": props = a[++i]; break;
                case "--out": outdir = a[++i]; break;
                case "--dry": write = false; break;
                case "--copies": copies = true; break;
                case "--md": md = a[++i]; break;
                case "--excluded": excluded = File.ReadAllLines(a[++i]).Where(l => l.Trim() != "").ToArray(); break;
                case "--pubstyle": pub = new HashSet<string>(File.ReadAllLines(a[++i]).Where(l => l.Trim() != "").Select(l => "src/" + l.Split(' ')[0])); break;
            }
        var sw = System.Diagnostics.Stopwatch.StartNew();
        var first = File.ReadAllLines(list).Where(l => l.Trim() != "").Select(l => l.Trim()).ToList();
        if (copies) { Copies.Make(proj, first, defines, refdir, refs); }
        var copyDir = Path.Combine(proj, "src", "copies");
        if (Directory.Exists(copyDir))
            first.AddRange(Directory.GetFiles(copyDir, "*.cs", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(proj, f)).OrderBy(f => f, StringComparer.Ordinal));
        var addedDir0 = Path.Combine(proj, "src", "added");
        if (Directory.Exists(addedDir0) && Directory.Exists(copyDir))
        {   // a copy gives way to a class written later under src/added for the same namespace and name
            var addedTypes = new HashSet<string>(Directory.GetFiles(addedDir0, "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => Copies.Declared(CSharpSyntaxTree.ParseText(File.ReadAllText(f), new CSharpParseOptions(LanguageVersion.Latest, preprocessorSymbols: defines)))));
            foreach (var c in first.Where(f => f.StartsWith("src/copies/")).ToList())
            {
                var names = Copies.Declared(CSharpSyntaxTree.ParseText(File.ReadAllText(Path.Combine(proj, c)))).ToList();
                if (names.Any(addedTypes.Contains)) { first.Remove(c); Console.Error.WriteLine("copy superseded by src/added (delete it or re-run with --copies): " + c); }
            }
        }
        var addedDir = Path.Combine(proj, "src", "added");
        var added = Directory.Exists(addedDir)
            ? Directory.GetFiles(addedDir, "*.cs", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(proj, f)).OrderBy(f => f, StringComparer.Ordinal).ToList()
            : new List<string>();
        var popt = new CSharpParseOptions(LanguageVersion.Latest, preprocessorSymbols: defines);
        var trees = new Dictionary<string, SyntaxTree>();
        foreach (var f in first.Concat(added))
        {
            var path = Path.Combine(proj, f);
            if (!File.Exists(path)) { Console.Error.WriteLine("missing file (skipped): " + f); continue; }
            trees[f] = CSharpSyntaxTree.ParseText(File.ReadAllText(path), popt, f, Encoding.UTF8);
        }
        var mrefs = refs.Select(r => (MetadataReference)MetadataReference.CreateFromFile(Path.Combine(refdir, r + ".dll"))).ToList();
        var copt = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, allowUnsafe: true, concurrentBuild: true,
            generalDiagnosticOption: ReportDiagnostic.Default);
        var comp = CSharpCompilation.Create("alviVia", trees.Values, mrefs, copt);

        // partial groups: files that declare pieces of one type (nested types included)
        var parent = trees.Keys.ToDictionary(k => k, k => k);
        string Find(string x) { while (parent[x] != x) x = parent[x] = parent[parent[x]]; return x; }
        void Walk(INamespaceOrTypeSymbol ns)
        {
            foreach (var m in ns.GetMembers())
            {
                if (m is INamedTypeSymbol t)
                {
                    var files = t.DeclaringSyntaxReferences.Select(r => r.SyntaxTree.FilePath).Distinct().ToList();
                    for (int i = 1; i < files.Count; i++) parent[Find(files[i])] = Find(files[0]);
                }
                if (m is INamespaceOrTypeSymbol n) Walk(n);
            }
        }
        Walk(comp.Assembly.GlobalNamespace);
        var group = trees.Keys.GroupBy(Find).ToDictionary(g => g.Key, g => g.ToList());

        var live = new HashSet<string>(trees.Keys);
        var why = new Dictionary<string, List<Diagnostic>>();   // dropped file -> its errors in the round it was dropped
        var byCascade = new Dictionary<string, string>();        // dropped only because a partial sibling failed
        var dropRound = new Dictionary<string, int>();
        int round = 0;
        while (true)
        {
            round++;
            var c = comp.RemoveAllSyntaxTrees().AddSyntaxTrees(live.Select(f => trees[f]));
            var errs = c.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error).ToList();
            var nowhere = errs.Where(d => !d.Location.IsInSource).ToList();
            if (nowhere.Count > 0)
            {
                foreach (var d in nowhere.Take(20)) Console.Error.WriteLine("error without a file: " + d);
                return 2;
            }
            var bad = errs.GroupBy(d => d.Location.SourceTree.FilePath).ToDictionary(g => g.Key, g => g.ToList());
            Console.Error.WriteLine($"round {round}: {live.Count} files, {errs.Count} errors in {bad.Count} files ({sw.Elapsed.TotalSeconds:F0}s)");
            if (bad.Count == 0) break;
            foreach (var (f, ds) in bad)
            {
                foreach (var g in group[Find(f)])
                {
                    if (!live.Remove(g)) continue;
                    dropRound[g] = round;
                    if (g == f || !bad.ContainsKey(g)) { if (g != f) byCascade[g] = f; }
                    why[g] = bad.TryGetValue(g, out var own) ? own : new List<Diagnostic>();
                }
            }
        }

        var firstSet = new HashSet<string>(first);
        var inFirst = first.Where(live.Contains).ToList();
        var outFirst = first.Where(f => !live.Contains(f)).ToList();
        var brokenAdded = added.Where(f => !live.Contains(f)).ToList();
        Directory.CreateDirectory(outdir);

        // names each out file waits for: names quoted in its errors that no live file declares
        var liveComp = comp.RemoveAllSyntaxTrees().AddSyntaxTrees(live.Select(f => trees[f]));
        var declaredLive = new HashSet<string>(); var declaredOut = new Dictionary<string, string>();
        void Names(INamespaceOrTypeSymbol ns, bool isLive)
        {
            foreach (var m in ns.GetMembers())
                if (m is INamedTypeSymbol t) { if (isLive) declaredLive.Add(t.Name); Names(t, isLive); }
                else if (m is INamespaceSymbol n) Names(n, isLive);
        }
        Names(liveComp.Assembly.GlobalNamespace, true);
        foreach (var f in trees.Keys.Where(f => !live.Contains(f)))
            foreach (var t in trees[f].GetRoot().DescendantNodes().OfType<Microsoft.CodeAnalysis.CSharp.Syntax.BaseTypeDeclarationSyntax>())
                if (!declaredLive.Contains(t.Identifier.Text)) declaredOut.TryAdd(t.Identifier.Text, f);
        var q = new Regex("'([^']+)'");
        var typeCodes = new HashSet<string> { "CS0246", "CS0234", "CS0103", "CS0426", "CS0400", "CS0012" };
        var waits = new Dictionary<string, SortedSet<string>>();
        var members = new Dictionary<string, SortedSet<string>>();
        foreach (var f in why.Keys)
        {
            var w = waits[f] = new SortedSet<string>(StringComparer.Ordinal);
            var mm = members[f] = new SortedSet<string>(StringComparer.Ordinal);
            foreach (var d in why[f])
            {
                var msg = d.GetMessage();
                var ms = q.Matches(msg).Select(m => m.Groups[1].Value).ToList();
                bool methodName = false;
                if (d.Id == "CS0103")
                {   // a bare name not used as X.member (E(1), E=3) is an inherited member of a missing base, not a class
                    var node = d.Location.SourceTree.GetRoot().FindNode(d.Location.SourceSpan, getInnermostNodeForTie: true);
                    methodName = !(node.Parent is Microsoft.CodeAnalysis.CSharp.Syntax.MemberAccessExpressionSyntax ma && ma.Expression == node);
                }
                if (methodName) mm.Add(ms.Count > 0 ? ms[0] + " (inherited?)" : "?");
                else if (typeCodes.Contains(d.Id) && ms.Count > 0)
                {
                    var n = ms[0]; if (d.Id == "CS0234" && ms.Count > 1) n = ms[1] + "." + n;
                    if (d.Id == "CS0426" && ms.Count > 1) n = ms[1] + "." + n;
                    w.Add(n);
                }
                else if ((d.Id == "CS1061" || d.Id == "CS0117") && ms.Count > 1) mm.Add(ms[0] + "." + ms[1]);
                else mm.Add(d.Id + " " + (ms.Count > 0 ? ms[0] : ""));
            }
        }
        // rank the missing names by the number of out files that wait for them
        var rank = waits.Values.SelectMany(s => s).GroupBy(s => s).ToDictionary(g => g.Key, g => g.Count());
        string Key(string f)
        {
            if (byCascade.TryGetValue(f, out var s)) return "piece of a partial type whose other piece is out (" + Path.GetFileName(s) + ")";
            var w = waits[f];
            if (w.Count == 0) return "no missing type; member or other errors";
            return w.OrderByDescending(n => rank[n]).ThenBy(n => n, StringComparer.Ordinal).First();
        }
        var sb = new StringBuilder();
        int ci = inFirst.Count(f => f.StartsWith("src/copies/")), ca = first.Count(f => f.StartsWith("src/copies/"));
        sb.AppendLine($"in: {inFirst.Count - ci} first-commit files + {ci} copies (+{added.Count - brokenAdded.Count} added), out: {outFirst.Count - (ca - ci)} of {first.Count - ca} first-commit files, {ca - ci} of {ca} copies");
        if (brokenAdded.Count > 0) sb.AppendLine("BROKEN ADDED FILES (the build will fail until they compile): " + string.Join(" ", brokenAdded));
        sb.AppendLine();
        sb.AppendLine("== missing names by the number of out files waiting for them (name [declared in an out file]) ==");
        foreach (var kv in rank.OrderByDescending(k => k.Value).ThenBy(k => k.Key, StringComparer.Ordinal))
            sb.AppendLine($"{kv.Value,5} {kv.Key}" + (declaredOut.TryGetValue(kv.Key.Split('.').Last(), out var df) ? "  [out: " + df + "]" : ""));
        sb.AppendLine();
        sb.AppendLine("== out files grouped by their most-waited-for missing name ==");
        foreach (var g in why.Keys.GroupBy(Key).OrderByDescending(g => g.Count()).ThenBy(g => g.Key, StringComparer.Ordinal))
        {
            sb.AppendLine($"-- {g.Key} ({g.Count()})");
            foreach (var f in g.OrderBy(x => x, StringComparer.Ordinal))
                sb.AppendLine($"   {f}: waits for {string.Join(" ", waits[f].Take(12))}{(waits[f].Count > 12 ? $" (+{waits[f].Count - 12})" : "")}"
                    + (members[f].Count > 0 ? $"; other: {string.Join(" ", members[f].Take(6))}{(members[f].Count > 6 ? $" (+{members[f].Count - 6})" : "")}" : ""));
        }
        File.WriteAllText(Path.Combine(outdir, "summary.txt"), sb.ToString());
        if (md != null) WriteMd(md, inFirst, outFirst, first, why, waits, members, byCascade, declaredOut, pub, excluded);
        var full = new StringBuilder();
        foreach (var f in why.Keys.OrderBy(x => x, StringComparer.Ordinal))
        {
            full.AppendLine($"## {f} (round {dropRound[f]}){(byCascade.TryGetValue(f, out var s2) ? " with its partial piece " + s2 : "")}");
            foreach (var d in why[f]) full.AppendLine("  " + d.ToString());
        }
        File.WriteAllText(Path.Combine(outdir, "errors.txt"), full.ToString());
        File.WriteAllLines(Path.Combine(outdir, "in.txt"), inFirst);
        File.WriteAllLines(Path.Combine(outdir, "out.txt"), outFirst);
        // machine-readable: out file \t group key \t waits
        File.WriteAllLines(Path.Combine(outdir, "out.tsv"), why.Keys.OrderBy(x => x, StringComparer.Ordinal)
            .Select(f => f + "\t" + Key(f) + "\t" + string.Join(" ", waits[f])));

        if (write && props != null)
        {
            var p = new StringBuilder();
            p.AppendLine("<Project>");
            p.AppendLine("  <!-- The first-commit files of 002 (and the src/copies files) that compile: written by 002_alviVia/tools/fix002.sh (fixed-point compile). Re-run it; do not edit by hand. -->");
            p.AppendLine("  <ItemGroup>");
            foreach (var f in inFirst) p.AppendLine($"    <Compile Include=\"{f.Replace('/', '\\')}\" />");
            p.AppendLine("  </ItemGroup>");
            p.AppendLine("</Project>");
            File.WriteAllText(props, p.ToString());
        }
        int cIn = inFirst.Count(f => f.StartsWith("src/copies/")), cAll = first.Count(f => f.StartsWith("src/copies/"));
        Console.WriteLine($"first-commit files: {first.Count - cAll} candidates, {inFirst.Count - cIn} in, {outFirst.Count - (cAll - cIn)} out; copies (src/copies): {cIn} in, {cAll - cIn} out; added files: {added.Count} ({brokenAdded.Count} broken); rounds {round}; {sw.Elapsed.TotalSeconds:F0}s");
        if (brokenAdded.Count > 0) { Console.WriteLine("BROKEN ADDED FILES: " + string.Join(" ", brokenAdded)); return 1; }
        return 0;
    }

    static readonly Dictionary<string, string> CodeText = new Dictionary<string, string> {
        ["CS0101"] = "a type declared twice", ["CS0102"] = "a field and a method of the class share a name",
        ["CS0111"] = "two methods differ only by return type", ["CS0121"] = "a call is ambiguous between such methods",
        ["CS0138"] = "a using directive names a class", ["CS0505"] = "overrides a method whose name the base class uses for a field",
        ["CS0506"] = "overrides a same-name non-virtual method of another return type", ["CS0534"] = "a licence provider without a GetLicense override",
        ["CS0229"] = "ambiguous member" };
    static readonly HashSet<string> Structural = new HashSet<string> { "CS0101", "CS0102", "CS0111", "CS0121", "CS0138", "CS0505", "CS0506", "CS0534", "CS0229" };

    static void WriteMd(string path, List<string> inFirst, List<string> outFirst, List<string> cands, Dictionary<string, List<Diagnostic>> why,
        Dictionary<string, SortedSet<string>> waits, Dictionary<string, SortedSet<string>> members, Dictionary<string, string> byCascade, Dictionary<string, string> declaredOut, HashSet<string> pub, string[] excluded)
    {
        bool IsCopy(string f) => f.StartsWith("src/copies/");
        string Short(string n) => n.Split('.').Last();
        var outs = why.Keys.Where(f => !f.StartsWith("src/added/")).OrderBy(f => f, StringComparer.Ordinal).ToList();
        var truly = outs.ToDictionary(f => f, f => waits[f].Where(n => !declaredOut.ContainsKey(Short(n))).Select(Short).Distinct().ToList());
        var rank = truly.Values.SelectMany(x => x).GroupBy(x => x).ToDictionary(g => g.Key, g => g.Count());
        (string cat, string key) Reason(string f)
        {
            var codes = why[f].Select(d => d.Id).Where(Structural.Contains).Distinct().ToList();
            if (codes.Count > 0) return ("1. Cannot compile as written", string.Join(",", codes));
            if (byCascade.TryGetValue(f, out var s)) return ("2. Pieces of a partial type whose other piece is out", Path.GetFileName(s));
            if (pub.Contains(f)) return ("3. Written in the descriptive dialect: invented engine, helper and member names with no same-family obfuscated sibling to take the calls from", "");
            var t = truly[f];
            if (t.Count > 0) return ("4. Waiting for missing classes (grouped by the most-waited-for one)", t.OrderByDescending(n => rank[n]).ThenBy(n => n, StringComparer.Ordinal).First());
            return ("5. Waiting only for classes declared in files that are themselves out", "");
        }
        var sb = new StringBuilder();
        int fc = cands.Count(f => !IsCopy(f)), fin = inFirst.Count(f => !IsCopy(f)), cc = cands.Count(IsCopy), cin = inFirst.Count(IsCopy);
        sb.AppendLine("# 002: files out of the build");
        sb.AppendLine();
        sb.AppendLine("Written by 002_alviVia/tools/fix002.sh (fixed-point compile; re-run it after adding classes). Do not edit by hand.");
        sb.AppendLine();
        sb.AppendLine($"- First-commit .cs files: {fc + excluded.Length} in all; {excluded.Length} left out on purpose; of the other {fc}: **{fin} in the build, {fc - fin} out**.");
        sb.AppendLine($"- Copies written from the other public namespace (src/copies): {cin} in, {cc - cin} out. Files under src/added (new classes): all in.");
        sb.AppendLine("- Left out on purpose (never candidates; the list and reasons are fix002.sh's EXCLUDE):");
        foreach (var e in excluded) sb.AppendLine("  - " + e.Split('\t')[0] + (e.Contains('\t') ? ": " + e.Substring(e.IndexOf('\t') + 1) : ""));
        sb.AppendLine();
        sb.AppendLine("Each out file is listed once, under its first reason; \"waits for\" names the missing types it uses (names declared nowhere in the build or in out files).");
        foreach (var cat in outs.GroupBy(f => Reason(f).cat).OrderBy(g => g.Key, StringComparer.Ordinal))
        {
            sb.AppendLine();
            sb.AppendLine($"## {cat.Key} ({cat.Count()} files)");
            foreach (var g in cat.GroupBy(f => Reason(f).key).OrderByDescending(g => g.Count()).ThenBy(g => g.Key, StringComparer.Ordinal))
            {
                sb.AppendLine();
                if (g.Key != "") sb.AppendLine($"### {g.Key} ({g.Count()})" + string.Concat(g.Key.Split(',').Where(CodeText.ContainsKey).Select(c => " " + c + ": " + CodeText[c] + ".")));
                foreach (var f in g)
                {
                    var t = truly[f]; var o = waits[f].Select(Short).Where(n => declaredOut.ContainsKey(n)).Distinct().ToList();
                    var extra = new List<string>();
                    if (t.Count > 0) extra.Add("waits for " + string.Join(" ", t.Take(15)) + (t.Count > 15 ? $" (+{t.Count - 15})" : ""));
                    if (o.Count > 0) extra.Add("uses out types " + string.Join(" ", o.Take(8)) + (o.Count > 8 ? $" (+{o.Count - 8})" : ""));
                    if (t.Count == 0 && o.Count == 0 && members[f].Count > 0) extra.Add("missing members " + string.Join(" ", members[f].Take(8)) + (members[f].Count > 8 ? $" (+{members[f].Count - 8})" : ""));
                    sb.AppendLine($"- {f}" + (extra.Count > 0 ? ": " + string.Join("; ", extra) : ""));
                }
            }
        }
        File.WriteAllText(path, sb.ToString());
    }
}
