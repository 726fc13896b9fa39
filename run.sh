#!/bin/bash
cd /tmp/b022-pedidos2
python3 - <<'PY'
s=open('template.csproj').read()
ex=[l.strip() for l in open('excl.txt') if l.strip()]
s=s.replace('@EXCL@',';'.join('/tmp/probe/src/'+e for e in ex))
open('Consumer.Services.csproj','w').write(s)
PY
dotnet build Consumer.Services.csproj -p:BuildProjectReferences=false 2>&1 | grep -E " error " | sed 's|/tmp/probe/src/||; s| \[/tmp.*||' | sort -u > errors.txt
wc -l < errors.txt
