# Starts the stand-in for the Google and Microsoft cloud services (CloudStandIn.exe, built by the solution build)
# in the background on 127.0.0.1. Source it (". stubs/CloudStandIn/start.sh") so its variables reach the programs:
#   CLOUD_STANDIN_PORT, CLOUD_STANDIN_DIR (certificate, log server.log, pid, service-account key),
#   CLOUD_STANDIN_PID, CLOUD_STANDIN_DRIVE_ROOT (id of the drive's root folder),
#   GOOGLE_SERVICE_ACCOUNT_JSON (a service-account file made here: own key, token_uri at the stand-in),
#   https_proxy/http_proxy (and upper case), no_proxy, XDG_CONFIG_HOME (where Mono trusts the certificate).
# Needs openssl, mono and cert-sync (mono-complete). Stop it with: kill $CLOUD_STANDIN_PID
cloud_standin_start() {
    local here exe port dir i
    here=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
    exe=$(ls -t "$here"/bin/*/net48/CloudStandIn.exe 2>/dev/null | head -1)
    [ -n "$exe" ] || { echo "CloudStandIn.exe is not built: build Program.sln first" >&2; return 1; }

    # The first free port from 18443.
    port=${CLOUD_STANDIN_PORT:-18443}
    while (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do port=$((port + 1)); done
    dir=$(mktemp -d /tmp/cloud-standin.XXXXXX)

    # A certificate for the cloud host names, trusted by Mono through the user store under $dir/config.
    openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj "/CN=Cloud stand-in" \
        -addext "subjectAltName=DNS:www.googleapis.com,DNS:oauth2.googleapis.com,DNS:gmail.googleapis.com,DNS:login.microsoftonline.com,DNS:graph.microsoft.com,DNS:localhost,IP:127.0.0.1" \
        -addext "basicConstraints=critical,CA:TRUE" \
        -keyout "$dir/key.pem" -out "$dir/cert.pem" 2>/dev/null &&
    openssl pkcs12 -export -legacy -in "$dir/cert.pem" -inkey "$dir/key.pem" -out "$dir/cert.pfx" -passout pass:standin &&
    XDG_CONFIG_HOME="$dir/config" cert-sync --user "$dir/cert.pem" >/dev/null || { echo "certificate setup failed" >&2; return 1; }

    # A Google service account with its own key; its token_uri is the stand-in's plain-HTTP token route.
    openssl genpkey -algorithm RSA -pkeyopt rsa_keygen_bits:2048 -out "$dir/sa-key.pem" 2>/dev/null || return 1
    printf '{"type": "service_account", "project_id": "standin", "private_key_id": "standin-key",\n "private_key": "%s",\n "client_email": "client@standin.iam.gserviceaccount.com", "client_id": "100000000000000000001",\n "token_uri": "http://127.0.0.1:%s/token"}\n' \
        "$(awk '{printf "%s\\n", $0}' "$dir/sa-key.pem")" "$port" >"$dir/service-account.json"

    export CLOUD_STANDIN_PORT=$port CLOUD_STANDIN_DIR=$dir CLOUD_STANDIN_DRIVE_ROOT=standin-drive-root
    export GOOGLE_SERVICE_ACCOUNT_JSON=$dir/service-account.json XDG_CONFIG_HOME=$dir/config
    export https_proxy=http://127.0.0.1:$port http_proxy=http://127.0.0.1:$port no_proxy=127.0.0.1,localhost
    export HTTPS_PROXY=$https_proxy HTTP_PROXY=$http_proxy NO_PROXY=$no_proxy
    nohup mono "$exe" >"$dir/server.log" 2>&1 &
    export CLOUD_STANDIN_PID=$!
    echo $CLOUD_STANDIN_PID >"$dir/pid"
    for i in $(seq 100); do
        (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && { echo "cloud stand-in listening on 127.0.0.1:$port ($dir)"; return 0; }
        kill -0 $CLOUD_STANDIN_PID 2>/dev/null || break
        sleep 0.2
    done
    echo "cloud stand-in did not start; see $dir/server.log" >&2
    return 1
}
cloud_standin_start
