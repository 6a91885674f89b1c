/*
 * Probes at load time whether the connection reaches an IPv6 host and an IPv4 host. It pings both
 * and polls each frame until both finish or three seconds pass. Result starts at None, and
 * IsComplete becomes true on every path, including timeout and exceptions, so callers should wait
 * for IsComplete before reading Result.
 */
using UnityEngine;

public static class IPv6Detection {

    /// <summary>
    /// The hosts pinged for each IP version; settings, so a run can point them elsewhere.
    /// </summary>
    public static string ipv6Host = "2001:4860:4860::8888";
    public static string ipv4Host = "8.8.8.8";

    public static IPv6SupportType Result {
        get; set;
    }

    public static bool IsComplete {
        get; set;
    }

    [RuntimeInitializeOnLoadMethod]
    public static void GetCurrentIpVersion() {
        Result = IPv6SupportType.None;

        try {
            var ipv6Ping = new Ping(ipv6Host);
            var ipv4Ping = new Ping(ipv4Host);

            // The deadline uses Time.time, so the three seconds are scaled game time.
            var deadline = Time.time + 3f;

            try {
                ThreadedDelegate.ExecuteUpdateLoop(
                    () => {
                        // Returning true keeps polling while either ping is still running and the
                        // deadline hasn't passed.
                        if(!ipv4Ping.isDone || !ipv6Ping.isDone) {
                            if(Time.time < deadline) {
                                return true;
                            }
                        }
                        // Once past the deadline, this reports a timeout even if both pings have
                        // just finished.
                        if(Time.time > deadline) {
                            Debug.Log("IPv6Detection timed out");
                            Result = IPv6SupportType.None;
                            IsComplete = true;
                            return false;
                        }
                        Debug.LogFormat("IPv4 time {0}ms", ipv4Ping.time);
                        Debug.LogFormat("IPv6 time {0}ms", ipv6Ping.time);

                        // If both times are above 3 ms, the result is IPv4and6. If only one is
                        // above 3 ms, the result is that version, e.g. IPv4 at 20 ms and IPv6 at 2
                        // ms gives IPv4. If neither is, the result is None.
                        if(ipv6Ping.time > 3 && ipv4Ping.time > 3) {
                            Result = IPv6SupportType.IPv4and6;
                        } else if(ipv6Ping.time > 3 && ipv4Ping.time <= 3) {
                            Result = IPv6SupportType.IPv6;
                            Debug.Log("IPv4 test failed");
                        } else if(ipv4Ping.time > 3 && ipv6Ping.time <= 3) {
                            Result = IPv6SupportType.IPv4;
                            Debug.Log("IPv6 test failed");
                        } else {
                            Result = IPv6SupportType.None;
                        }
                        Debug.Log(string.Format("Connection supports: {0}", Result));

                        IsComplete = true;
                        return false;
                    });
            } catch {
                Result = IPv6SupportType.None;
                IsComplete = true;
            }
        } catch {
            Result = IPv6SupportType.None;
            IsComplete = true;
        }
    }
}
