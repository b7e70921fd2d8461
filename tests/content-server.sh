#!/usr/bin/env bash
# Serves the files of the folder $1 at 10.231.0.2:18600, in a network namespace of its own, so
# that the worker, which reads content of its own host (any loopback address) from its disk,
# fetches it over HTTP. A path under /slow/ answers after 1.5 s, an unknown name 404. Needs root.
set -e
ns=quavezo-content
if ! ip netns list | grep -qw "$ns"; then
    ip netns add "$ns"
    ip link add qvz0 type veth peer name qvz1 netns "$ns"
    ip addr add 10.231.0.1/24 dev qvz0
    ip link set qvz0 up
    ip netns exec "$ns" ip addr add 10.231.0.2/24 dev qvz1
    ip netns exec "$ns" ip link set qvz1 up
fi
# A server that an earlier run left behind still holds the port.
for pid in $(ip netns pids "$ns"); do
    kill "$pid" && tail --pid="$pid" -f /dev/null || true
done
exec ip netns exec "$ns" python3 - "$1" <<'PY'
import http.server, os, sys, time

class Content(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        if self.path.startswith("/slow/"):
            time.sleep(1.5)
        file = os.path.join(sys.argv[1], os.path.basename(self.path))
        found = os.path.isfile(file)
        content = open(file, "rb").read() if found else b""
        self.send_response(200 if found else 404)
        self.send_header("Content-Length", str(len(content)))
        self.end_headers()
        self.wfile.write(content)

    def log_message(self, *args):
        pass

server = http.server.HTTPServer(("10.231.0.2", 18600), Content)
print("ready", flush=True)
server.serve_forever()
PY
