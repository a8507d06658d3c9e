/*
 * Asks a time server over UDP port 123 and turns the reply's timestamp fields at offsets 40 and 44
 * into milliseconds since 1 January 1900. NtpTime is static, waits one second, and on any
 * exception returns local seconds since that epoch times 1000. Awake prints its result. GetTimeNTP
 * uses instance buffers, waits three seconds and returns a local DateTime.
 */
using System.Net;
using System.Net.Sockets;

using UnityEngine;
using System;

public class time : MonoBehaviour {

	IPAddress[] address;
	IPEndPoint ipEnd;
	Socket socet;

	byte[] ntpData = new byte[48];
	string server = "time.windows.com";

	public static double NtpTime()
	{
		try{
			var ntpData = new byte[48];
			ntpData[0] = 0x1B;
				var addresses = Dns.GetHostEntry("pool.ntp.org").AddressList;


			var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			try{
			socket.Connect(new IPEndPoint(addresses[0], 123));
			socket.ReceiveTimeout = 1000;
			socket.Send(ntpData);
			socket.Receive(ntpData);
			}finally{
			socket.Close();
			}

			// Builds each 32-bit field from four bytes, most significant first.
			ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | (ulong)ntpData[43];
			ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | (ulong)ntpData[47];

			// The fraction is a share of 2^32, so 0x80000000 adds 500 ms; neither product
			// overflows a ulong.
			var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);
			return milliseconds;

		}

		catch ( Exception ex) {

			Debug.Log ("Could not get NTP time");
			Debug.Log (ex);
			print (LocalTime());

			return LocalTime () * 1000;
		}




	}

	public static double LocalTime()
	{
		return (System.DateTime.Now - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}




	public DateTime GetTimeNTP()
	{
		ntpData [0] = 0x1B;
		address = Dns.GetHostEntry (server).AddressList;
		ipEnd = new IPEndPoint (address [0], 123);
		socet = new Socket (AddressFamily.InterNetwork , SocketType.Dgram , ProtocolType.Udp);
		try {
		socet.Connect (ipEnd);
		socet.ReceiveTimeout = 3000;
		socet.Send (ntpData);
		socet.Receive (ntpData);
		} finally {
		socet.Close ();
		}

		ulong intPart = BitConverter.ToUInt32 (ntpData, 40);
		ulong fractPart = BitConverter.ToUInt32(ntpData, 44);
		intPart = SwapEndianness (intPart);
		fractPart = SwapEndianness (fractPart);
		ulong milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);
		var networkDateTime = new DateTime (1900,1,1,0,0,0,DateTimeKind.Utc).AddMilliseconds ((long)milliseconds);
		print (networkDateTime.ToLocalTime ());
		return networkDateTime.ToLocalTime ();
	}

	/// <summary>
	/// Reverses the four low bytes: 0x11223344 becomes 0x44332211, matching the byte-by-byte build
	/// in NtpTime.
	/// </summary>
	static uint SwapEndianness(ulong x)
	{
		return (uint)(((x & 0x000000ff) << 24) +
			((x & 0x0000ff00) << 8) +
			((x & 0x00ff0000) >> 8) +
			((x & 0xff000000) >> 24));
	}


	void Awake () {
	
		print (NtpTime ());

	}
}
