/// <summary>
/// Which IP versions answered IPv6Detection's pings.
/// </summary>
public enum IPv6SupportType {
	None,
	IPv4,
	IPv6,
	IPv4and6
}
