#!/usr/bin/env bash
# fix002.sh - fixed-point compile of 002_alviVia. Re-runnable; takes 10-40 seconds.
#
# Usage:  002_alviVia/tools/fix002.sh [--dry] [--copies] [REPO]        (REPO defaults to this repository)
#   Compiles together the first-commit .cs files of 002_alviVia/src at their current paths (every tracked .cs file
#   there but src/added/** and src/copies/**, as many as at the FIRST commit; minus the repeats listed in EXCLUDE
#   below) and under src/copies/** (the cross-namespace copies), which go in only if they compile, plus every
#   file now under 002_alviVia/src/added/** (classes the first commit uses but lacks), which must compile, with full diagnostics
#   (method bodies too). Every file with an error is dropped (all pieces of a partial type go in or out together),
#   and the compile is repeated until it is clean. Then:
#     - 002_alviVia/FirstCommitFiles.props gets the surviving first-commit files (imported by alviVia.csproj,
#       which adds src/added/**/*.cs by glob itself). --dry: leave the props and OUT_OF_BUILD.md untouched.
#     - 002_alviVia/OUT_OF_BUILD.md gets the files still out, grouped by reason, with the counts (--dry: not written).
#     - /tmp/fix002/summary.txt : counts, missing names ranked by how many out files wait for them, and the out
#       files grouped by their most-waited-for missing name (what each left-out file waits for).
#       /tmp/fix002/errors.txt : every error of every out file; in.txt / out.txt / out.tsv : the lists.
#   --copies: first (re)write src/copies/<sync|async>/<Name>.cs: every event-args class, handler delegate, enum,
#     exception or licence provider that one public namespace uses but lacks while the other declares it, copied
#     from that sibling (family names ewr<->Jqo, JaN<->w, Jai.o<->M.G, BSx.V/L<->Joz.Y/j translated). src/copies is rewritten
#     from scratch; a copy whose name is later written under src/added is skipped (re-run --copies to delete it).
#   Exit 1 if a file under src/added does not compile (the glob would break the real build): fix it first.
#   After it, check with: dotnet build 002_alviVia/alviVia.csproj -v q -nologo
# Keep REFS in step with the <Reference> items of alviVia.csproj (and the package line below with its PackageReferences).
set -euo pipefail
DRY=""; COPIES=""
while [ $# -gt 0 ]; do case "$1" in --dry) DRY=--dry; shift;; --copies) COPIES=--copies; shift;; *) break;; esac; done
REPO=${1:-$(cd "$(dirname "$0")/../.." && pwd)}
PROJ=$REPO/002_alviVia
OUT=${FIX002_OUT:-/tmp/fix002}
TOOL=$(cd "$(dirname "$0")" && pwd)/fix002
REFDIR=$(ls -d ~/.nuget/packages/microsoft.netframework.referenceassemblies.net48/1.0.3/build/.NETFramework/v4.8)
REFS="mscorlib System System.Core System.Xml System.Data System.Drawing System.Windows.Forms System.Security System.Web System.Design System.Runtime.Serialization System.IO.Compression System.Configuration System.Net.Http Microsoft.CSharp System.Numerics"
# Left out on purpose, never candidates: repeats of types built once elsewhere, and pieces that
# cannot be built beside the rest of their type. Each line: the file, a tab, the reason (printed in OUT_OF_BUILD.md).
EXCLUDE="src/nsoftware/IPWorksEDI/IPWorksEDICargotranslator.cs	repeats CargotranslatorErrorEventArgs.cs, CargotranslatorResolveSchemaEventArgs.cs, IPWorksEDICargotranslatorException.cs
src/nsoftware/IPWorksEDI/CargovalidatorEventArgs.cs	repeats CargovalidatorErrorEventArgs.cs, CargovalidatorResolveSchemaEventArgs.cs
src/nsoftware/async/SynoVel/Imap.cs	a piece of the async Imap under another namespace that repeats ten of its methods, FetchMessageInfo to MoveToMailbox, in the descriptive dialect; the async Imap pieces hold them all
src/alviVia/AsyncOftpSession.SessionLoop.cs	a first piece of the async OFTP session AsyncOftpSession whose session loop and packet handlers are written against about 80 members and nine enums that no file declares; they repeat, in another form, the session that the AsyncOftpSession.*.cs pieces and the pR*/pU* state machines implement, and its N and W overrides clash with AsyncOftpSession.Receiving.cs's packet reader and close handler. The constructor and settings it holds are built once in src/added/async-oftp/AsyncOftpSession.cs
src/alviVia/pRU.cs	the compiler state machine of AsyncOftpSession.Receiving.cs's w (the received file's decoding) with its fields only, no MoveNext: a repeat of a method built once in AsyncOftpSession.Receiving.cs
src/alviVia/JLa.cs	a piece of the async XML encryption engine whose main piece is not in the first commit (its fields jvc..jvi, G, d, e, h, w, B, D, H, W, J, f, its listener v, and its decryptor JLf are declared nowhere); as written it cannot compile in C# even beside one: it uses w both as a field (this.w = new Joe(), this.w.w()) and as its base JLx's method (this.w(), this.w(0, 100, 0, 0)), which only IL allows. Nothing creates JLa (neither tree has an XML encryption component; the AS4 messages are encrypted by JwP and BxM)"

# Public files still written in the descriptive dialect (the EDI reader/validator/translator/writer ones, and the
# ValidationErrorDetail/GISBElement/EDIElement wrappers, were pointed at their obfuscated siblings): grouped apart in
# OUT_OF_BUILD.md.
DIALECT="nsoftware/IPWorksEDI/Ftp.cs
alviVia/hi.PlatformHttp.cs
nsoftware/async/IPWorksEDI/As4client.cs
nsoftware/async/IPWorksEDI/DirEntry.cs
nsoftware/async/IPWorksEDI/DirEntryList.cs"
mkdir -p "$OUT"
if [ ! -f "$TOOL/bin/fix002.dll" ] || [ -n "$(find "$TOOL" -maxdepth 1 -name "*.cs" -newer "$TOOL/bin/fix002.dll")" ]; then
  dotnet build "$TOOL/fix002.csproj" -c Release -o "$TOOL/bin" -v q -nologo >&2
fi
# The first-commit files at their current paths (renamed or moved ones too): what git tracks under src, less the
# added classes and the copies; their number must stay that of the FIRST commit.
FIRST=$(git -C "$REPO" rev-list --max-parents=0 HEAD | tail -1)
git -C "$REPO" ls-files -- 002_alviVia/src | grep '\.cs$' | sed 's#^002_alviVia/##' | grep -v -e '^src/added/' -e '^src/copies/' \
  > "$OUT/first.txt"
nfirst=$(git -C "$REPO" ls-tree -r --name-only "$FIRST" -- 002_alviVia/src | grep -c '\.cs$')
if [ "$(wc -l < "$OUT/first.txt")" -ne "$nfirst" ]; then
  echo "fix002: $(wc -l < "$OUT/first.txt") .cs files under src outside src/added and src/copies, but the first commit has $nfirst: put new classes under src/added" >&2
  exit 1
fi
grep -vxF -f <(echo "$EXCLUDE" | cut -f1) "$OUT/first.txt" > "$OUT/candidates.txt"
args=(--proj "$PROJ" --list "$OUT/candidates.txt" --refdir "$REFDIR" --props "$PROJ/FirstCommitFiles.props" --out "$OUT"
      --define TRACE --define DEBUG --define NETFRAMEWORK --define NET48)
for r in $REFS; do args+=(--ref "$r"); done
# NuGet packages of alviVia.csproj (a path without ".dll": the tool adds it; an absolute path overrides --refdir)
args+=(--ref "$(ls -d ~/.nuget/packages/bouncycastle.cryptography/2.7.0/lib/net461)/BouncyCastle.Cryptography")
args+=(--ref "$(ls -d ~/.nuget/packages/sharpcompress/0.34.2/lib/net462)/SharpCompress" --ref "$(ls -d ~/.nuget/packages/system.memory/4.5.5/lib/net461)/System.Memory")
[ -n "$DRY" ] && args+=(--dry)
[ -n "$COPIES" ] && args+=(--copies)
[ -z "$DRY" ] && args+=(--md "$PROJ/OUT_OF_BUILD.md")
echo "$DIALECT" > "$OUT/dialect.txt"; args+=(--pubstyle "$OUT/dialect.txt")
echo "$EXCLUDE" > "$OUT/excluded.txt"; args+=(--excluded "$OUT/excluded.txt")
dotnet "$TOOL/bin/fix002.dll" "${args[@]}"
echo "left out on purpose: $(echo "$EXCLUDE" | wc -l); summary: $OUT/summary.txt"
