// --copies: a public event-args class (and its handler delegate), enum, exception or licence provider that one public
// namespace of 002 uses but lacks, while the other public namespace declares it, is written for it from that sibling
// into src/copies/<sync|async>/<Name>.cs (family names translated: ewr<->Jqo, JaN<->w, Jai.o<->M.G, BSx.V/L<->Joz.Y/j).
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

/// <summary>
/// Copies type declarations that one public namespace uses but lacks from the other public
/// namespace. Make parses the candidate files together with src/added and src/copies, compiles
/// them, and collects each CS0246 error raised inside the sync or async namespace. When the sibling
/// namespace declares that name and Eligible accepts it, Make writes a translated copy to
/// src/copies/sync or src/copies/async. A new copy can name further missing types, so Make repeats
/// for up to five passes and stops early once a pass finds nothing to write. Declared lets the
/// caller find which types a file declares.
/// </summary>
static class Copies
{
    /// <summary>
    /// Make compares diagnostic namespaces against exactly these two strings, so a type in any
    /// other namespace is never copied.
    /// </summary>
    const string S = "nsoftware.IPWorksEDI", A = "nsoftware.async.IPWorksEDI";

    static string Ns(SyntaxNode n)
    {
        var parts = n.AncestorsAndSelf().OfType<BaseNamespaceDeclarationSyntax>().Reverse().Select(d => d.Name.ToString().Replace("@", ""));
        return string.Join(".", parts);
    }

    /// <summary>
    /// Enums and delegates always qualify. A class qualifies only through the last dotted segment
    /// of its first base-list entry; later entries are ignored.
    /// </summary>
    static bool Eligible(MemberDeclarationSyntax d)
    {
        if (d is EnumDeclarationSyntax || d is DelegateDeclarationSyntax) return true;
        if (d is ClassDeclarationSyntax c && c.BaseList != null && c.BaseList.Types.Count > 0)
        {
            var b = c.BaseList.Types[0].Type.ToString().Split('.').Last();
            if (b == "LicenseProvider" && !c.Members.OfType<MethodDeclarationSyntax>().Any(m => m.Identifier.Text == "GetLicense" && m.Modifiers.Any(t => t.Text == "override")))
                return false;   // a provider with no GetLicense override (async Rnifreceiver's) cannot serve as a model
            return b.EndsWith("EventArgs") || b.EndsWith("Exception") || b == "LicenseProvider";
        }
        return false;
    }

    /// <summary>
    /// Returns null for members that are neither types nor delegates, so Declared and Make skip
    /// them.
    /// </summary>
    static string Name(MemberDeclarationSyntax d) => d switch
    {
        BaseTypeDeclarationSyntax t => t.Identifier.Text,
        DelegateDeclarationSyntax g => g.Identifier.Text,
        _ => null
    };

    /// <summary>
    /// Runs the exception accessor renames first and then the family renames. Each regex is
    /// anchored with \b or a trailing "(", so only whole identifiers or call sites change.
    /// </summary>
    static string Translate(string text, bool toAsync, bool exception)
    {
        if (exception && toAsync)
        {   // ewr.E()/P()/F() = code/message/help link; Jqo.n()/S() = code/message; Jqo is internal
            text = Regex.Replace(text, @"\.P\(\)", ".S()");
            text = Regex.Replace(text, @"\.E\(\)", ".n()");
            text = Regex.Replace(text, @"\.F\(\)", ".HelpLink");
            // The pattern matches both ewr and Jqo because the family rename runs afterwards. For
            // example, "public ewr X(" becomes "internal ewr X(" and then "internal Jqo X(".
            text = Regex.Replace(text, @"\bpublic(\s+\w+\s*\(\s*(alviVia\.)?(ewr|Jqo)\b)", "internal$1");
        }
        else if (exception)
        {
            text = Regex.Replace(text, @"\.S\(\)", ".P()");
            text = Regex.Replace(text, @"\.n\(\)", ".E()");
            text = Regex.Replace(text, @"\.bB\b", ".E()");
        }
        if (toAsync)
        {
            text = Regex.Replace(text, @"\bewr\b", "Jqo");
            text = Regex.Replace(text, @"(alviVia\.)?\bJai\.o\(", "alviVia.M.G(");
            text = Regex.Replace(text, @"(alviVia\.)?\bJaN\b", "alviVia.w");
            text = Regex.Replace(text, @"(alviVia\.)?\bBSx\.V\(", "alviVia.Joz.Y(");
            text = Regex.Replace(text, @"(alviVia\.)?\bBSx\.L\(", "alviVia.Joz.j(");
        }
        else
        {
            text = Regex.Replace(text, @"\bJqo\b", "ewr");
            text = Regex.Replace(text, @"(alviVia\.)?\bM\.G\(", "alviVia.Jai.o(");
            // Only the qualified alviVia.w is matched here, and the next line adds bare "new w("
            // constructor calls. A plain \bw\b match would rename every identifier called w.
            text = Regex.Replace(text, @"alviVia\.w\b", "alviVia.JaN");
            text = Regex.Replace(text, @"\bnew w\(", "new alviVia.JaN(");
            text = Regex.Replace(text, @"(alviVia\.)?\bJoz\.Y\(", "alviVia.BSx.V(");
            text = Regex.Replace(text, @"(alviVia\.)?\bJoz\.j\(", "alviVia.BSx.L(");
        }
        return text;
    }

    /// <summary>Namespace-qualified names of the types a file declares directly in a namespace.</summary>
    public static IEnumerable<string> Declared(SyntaxTree t) =>
        t.GetRoot().DescendantNodes().OfType<MemberDeclarationSyntax>()
         .Where(d => d.Parent is BaseNamespaceDeclarationSyntax && Name(d) != null).Select(d => Ns(d) + "." + Name(d));

    public static void Make(string proj, List<string> first, List<string> defines, string refdir, List<string> refs)
    {
        var popt = new CSharpParseOptions(LanguageVersion.Latest, preprocessorSymbols: defines);
        var mrefs = refs.Select(r => (MetadataReference)MetadataReference.CreateFromFile(Path.Combine(refdir, r + ".dll"))).ToList();
        var outDir = Path.Combine(proj, "src", "copies");
        // Copies from an earlier run would otherwise be reparsed and counted as declarations.
        if (Directory.Exists(outDir)) Directory.Delete(outDir, true);   // rewritten from scratch each time
        IEnumerable<string> Existing(string sub) => Directory.Exists(sub) ? Directory.GetFiles(sub, "*.cs", SearchOption.AllDirectories) : Array.Empty<string>();
        for (int pass = 1; pass < 6; pass++)
        {
            // Distinct prevents a file from being parsed twice when a first-list entry also lies
            // under src/added or src/copies.
            var files = first.Select(f => Path.Combine(proj, f))
                .Concat(Existing(Path.Combine(proj, "src", "added"))).Concat(Existing(outDir)).Distinct().ToList();
            var trees = files.Select(f => CSharpSyntaxTree.ParseText(File.ReadAllText(f), popt, Path.GetRelativePath(proj, f), Encoding.UTF8)).ToList();
            // declarations by (namespace, name)
            var decl = new Dictionary<(string, string), (MemberDeclarationSyntax, SyntaxTree)>();
            // Files are visited in ordinal path order and added with TryAdd, so when a (namespace,
            // name) pair is declared twice, the file with the lowest path wins.
            foreach (var t in trees.OrderBy(t => t.FilePath, StringComparer.Ordinal))
                foreach (var d in t.GetRoot().DescendantNodes().OfType<MemberDeclarationSyntax>())
                {
                    if (!(d.Parent is BaseNamespaceDeclarationSyntax)) continue;
                    var n = Name(d); if (n == null) continue;
                    decl.TryAdd((Ns(d), n), (d, t));
                }
            var comp = CSharpCompilation.Create("x", trees, mrefs, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, allowUnsafe: true));
            var want = new SortedSet<(string, string)>();
            // CS0246 is the "type or namespace name could not be found" error; only errors located
            // in source can be traced back to a namespace.
            foreach (var d in comp.GetDiagnostics().Where(d => d.Id == "CS0246" && d.Location.IsInSource))
            {
                var node = d.Location.SourceTree.GetRoot().FindNode(d.Location.SourceSpan);
                var ns = Ns(node);
                if (ns != S && ns != A) continue;
                // Takes the first quoted name in the message, for example
                // TradacomsreaderErrorEventArgs from "'TradacomsreaderErrorEventArgs' could not be
                // found".
                var name = Regex.Match(d.GetMessage(), "'([^']+)'").Groups[1].Value;
                // A name that is already declared in this namespace fails for some other reason,
                // and a copy would duplicate it.
                if (decl.ContainsKey((ns, name))) continue;
                var other = ns == S ? A : S;
                if (decl.TryGetValue((other, name), out var src) && Eligible(src.Item1)) want.Add((ns, name));
            }
            Console.Error.WriteLine($"copies pass {pass}: {want.Count} to write");
            if (want.Count == 0) break;
            foreach (var (ns, name) in want)
            {
                bool toAsync = ns == A;
                // The source always comes from the opposite namespace, the one that want was
                // checked against.
                var (d, t) = decl[(toAsync ? S : A, name)];
                var sb = new StringBuilder();
                sb.AppendLine($"// Copied from {t.FilePath.Replace('\\', '/')}: the {(toAsync ? "async" : "sync")} public namespace uses {name} but lacked it.");
                // Leaving out usings of either public namespace, in both spellings, keeps the copy
                // from importing itself or its sibling.
                var skip = new HashSet<string> { S, A, "nsoftware.@async.IPWorksEDI" };
                foreach (var u in t.GetCompilationUnitRoot().Usings.Where(u => !skip.Contains(u.Name?.ToString() ?? "")))
                    sb.AppendLine(u.ToString().Trim());
                sb.AppendLine(toAsync ? "namespace nsoftware.@async.IPWorksEDI {" : "namespace nsoftware.IPWorksEDI {");
                foreach (var u in ((BaseNamespaceDeclarationSyntax)d.Parent).Usings.Where(u => !skip.Contains(u.Name?.ToString() ?? "")))
                    sb.AppendLine("  " + u.ToString().Trim());
                // Exception renames apply only to classes whose first base name ends in Exception.
                // Region directive lines are removed.
                sb.AppendLine(Regex.Replace(Translate(d.ToFullString().TrimEnd(), toAsync, d is ClassDeclarationSyntax cd && cd.BaseList.Types[0].Type.ToString().EndsWith("Exception")), @"(?m)^[ \t]*#(region|endregion)\b.*\r?\n?", ""));
                sb.AppendLine("}");
                var dir = Path.Combine(outDir, toAsync ? "async" : "sync");
                Directory.CreateDirectory(dir);
                // The file is named after the type, so a second type with the same name in the
                // same direction overwrites it.
                File.WriteAllText(Path.Combine(dir, name + ".cs"), sb.ToString());
            }
        }
    }
}
