/*
 * Mirrors log messages as UDP broadcasts on the local subnet, tagged with the device name and log
 * type. Awake and OnEnable hook LogCallback into Unity's log stream, while the static Log methods
 * write to the Unity console only when the android flag is set and then send over UDP themselves,
 * using logToggle to drop the echo that LogCallback would otherwise send a second time. Sending
 * runs on the thread pool, and only while udpBroadcast is true.
 */
using UnityEngine;
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class Logger : MonoBehaviour
{
	public bool editor = true;
	public bool standalone = true;
	public bool android;
	public bool ios;
	public bool webplayer;
	public bool udpBroadcast;
	public bool releaseMode;
	
	public const int udpPort = 11245;
	
	private static Logger mInstance = null;
	
	private bool[] toggleValues;
	private static string device;
	
	private void Awake()
	{
		mInstance = this;
		
		// Removing before adding keeps the callback from being registered twice when Awake and
		// OnEnable both run.
		Application.logMessageReceived -= LogCallback;
		Application.logMessageReceived += LogCallback;
		
		device = SystemInfo.deviceName;
		
		// if (null) device name then use device model instead
		if (string.IsNullOrEmpty(device) || device == "<unknown>")
		{
			device = SystemInfo.deviceModel;
		}
		
		// Snapshot of the inspector flags, needed because OnDisable clears them and OnEnable
		// restores from this array.
		toggleValues = new bool[] { editor, standalone, android, ios, webplayer, udpBroadcast, releaseMode };
	}
	
	private void OnEnable()
	{
		Application.logMessageReceived -= LogCallback;
		Application.logMessageReceived += LogCallback;
		
		editor = toggleValues[0];
		standalone = toggleValues[1];
		android = toggleValues[2];
		ios = toggleValues[3];
		webplayer = toggleValues[4];
		udpBroadcast = toggleValues[5];
		releaseMode = toggleValues[6];

		if (!releaseMode)
		{
			enabled = false;
		}
	}
	
	private void OnDisable()
	{
		Application.logMessageReceived -= LogCallback;
		editor = false;
		standalone = false;
		android = false;
		ios = false;
		webplayer = false;
		udpBroadcast = false;
	}
	
	private static string LocalIPAddress()
	{
		IPHostEntry host;
		string localIP = string.Empty;
		host = Dns.GetHostEntry(Dns.GetHostName());
		
		foreach (IPAddress ip in host.AddressList)
		{
			// Takes the first IPv4 address; with none, an empty string is returned.
			if (ip.AddressFamily == AddressFamily.InterNetwork)
			{
				localIP = ip.ToString();
				break;
			}
		}
		
		return localIP;
	}
	
	private static bool logToggle;
	
	// called from the unity logger
	private void LogCallback(string condition, string stackTrace, LogType type)
	{
		// Set just before a Log method calls Debug, so the message Unity reports back here is
		// skipped once; the static flag is then cleared.
		if (logToggle)
		{
			logToggle = false;
			return;
		}
		
		if (type == LogType.Exception || type == LogType.Error)
		{
			LogUDP(condition + "\n" + stackTrace, type);
		}
		else
		{
			LogUDP (condition, type);
		}
	}

	public static void Log(object log, UnityEngine.Object context = null)
	{
		if (mInstance == null)
		{
			mInstance = new GameObject("Logger").AddComponent<Logger>();
		}
		
		if (mInstance.android)
		{
			logToggle = true;
			Debug.Log (log, context);
		}
		
		LogUDP(log, LogType.Log);
	}
	
	public static void LogWarning(object log, UnityEngine.Object context = null)
	{
		if (mInstance == null)
		{
			mInstance = new GameObject("Logger").AddComponent<Logger>();
		}
		
		if (mInstance.android)
		{
			logToggle = true;
			Debug.LogWarning (log, context);
		}
		
		LogUDP(log, LogType.Warning);
	}
	
	public static void LogError(object log, UnityEngine.Object context = null)
	{
		if (mInstance == null)
		{
			mInstance = new GameObject("Logger").AddComponent<Logger>();
		}
		
		if (mInstance.android)
		{
			logToggle = true;
			Debug.LogError (log, context);
		}
		
		LogUDP(log, LogType.Error);
	}
	
	// send UDP message to same IP scope
	public static void LogUDP(object log, LogType type = LogType.Log)
	{
		if (mInstance.udpBroadcast)
		{
			ThreadPool.QueueUserWorkItem(new WaitCallback(
				delegate (object state)
				{
				try
				{
					Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
					sock.EnableBroadcast = true;
					
					// ASCII encoding turns any non-ASCII character into '?'.
					byte[] sendBuffer = Encoding.ASCII.GetBytes(device + ": " + type + ": " + log);
					
					// set destination as the local IP over the broadcast port
					string destination = LocalIPAddress();
					
					// Keeps the first three octets and appends 255, so a.b.c.d becomes a.b.c.255.
					// Any exception while building the address or sending, such as a malformed
					// address, is swallowed by the empty catch.
					string[] ipsplit = destination.Split('.');
					// change the last section of the address to 255 for broadcast
					destination = string.Empty;
					for (int i = 0; i < 3; i++)
					{
						destination += ipsplit[i] + ".";
					}
					destination += "255";
					
					// send the actual packet
					IPAddress send = IPAddress.Parse(destination);
					IPEndPoint sendEp = new IPEndPoint(send, udpPort);
					sock.SendTo(sendBuffer, sendEp);
				} catch { }
			}));
		}
	}
}
