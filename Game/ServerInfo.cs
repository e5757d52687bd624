/*
 * Shows one server entry: it keeps a pool of IP addresses, pings a random one to grade the speed
 * gauge, and counts down a shared wait time before showing the capacity and speed gauges. While
 * ServerList.waitSeconds is positive, OnEnable and updateTime set endTime and show the waiting
 * label instead of the gauges; Update then ticks the label each frame and swaps back when time
 * runs out. The serverDown property keeps the circle button and both gauges in step.
 */
using UnityEngine;
using System.Collections;

public class ServerInfo : MonoBehaviour {
	public ServerList servers;
	public CapacityScript capacity;
	public CapacityScript speed;
	public string ip;
	public int zone;
	public SpriteText servername;
	public SpriteText waitingFor;
	private float endTime;
	public UIButton circle;
	private bool pServerDown;
	public bool pingEnabled = true;

	private System.Collections.Generic.List<string> ips = new System.Collections.Generic.List<string>();
	
	private static int DEFAULTPING = 250;
	/// <summary>
	/// True once a ping result has moved serverPingSpeed off its 250 default, or always when
	/// pinging is disabled.
	/// </summary>
	public bool pingedOnce { get {return !pingEnabled || serverPingSpeed != DEFAULTPING; } }
	
	public int serverPingSpeed = DEFAULTPING;
	/// <summary>
	/// Setting this also disables or re-enables the circle button, and setting true empties both
	/// gauges.
	/// </summary>
	public bool serverDown { get { return pServerDown;}
		set {
			pServerDown = value;
			circle.SetControlState(serverDown ? UIButton.CONTROL_STATE.DISABLED :UIButton.CONTROL_STATE.NORMAL);
			if (serverDown) {
				capacity.Capacity = CapacityScript.CapacityEnum.Empty;
				speed.Capacity = CapacityScript.CapacityEnum.Empty;
			}
		}
	}

	/// <summary>
	/// Until a first ping result arrives, adding or clearing IPs marks the server down.
	/// </summary>
	public void AddIp(string ip) {
		if (!pingedOnce) {
			serverDown = true;
		}
		ips.Add (ip);
	}

	public string GetIp() {
		if (ips.Count == 0) {
			return null;
		}
		// Random.Range with int arguments excludes the upper bound, so any stored IP can be
		// picked.
		return ips[Random.Range(0, ips.Count)];
	}

	public void ClearIps() {
		if (!pingedOnce) {
			serverDown = true;
		}
		ips.Clear ();
	}

	private void OnEnable() {
		// Keeps the inspector ip in the pool without adding it twice on each enable.
		if (!ips.Contains (ip)) ips.Add (ip);
		if (!pingedOnce) {
			serverDown = true;
		} else {
			circle.SetControlState(serverDown ? UIButton.CONTROL_STATE.DISABLED :UIButton.CONTROL_STATE.NORMAL);
		}
		if (serverDown) {
			capacity.Capacity = CapacityScript.CapacityEnum.Empty;
			speed.Capacity = CapacityScript.CapacityEnum.Empty;
		}
		if (ServerList.waitSeconds > 0) {
			endTime = Time.time + ServerList.waitSeconds;
			capacity.gameObject.SetActive (false);
			speed.gameObject.SetActive (false);
			waitingFor.gameObject.SetActive (true);
		}
	}

	public void updateTime ()
	{
		if (ServerList.waitSeconds > 0) {
			endTime = Time.time + ServerList.waitSeconds;
			capacity.gameObject.SetActive (false);
			speed.gameObject.SetActive (false);
			waitingFor.gameObject.SetActive (true);
		} else {
			// With no wait, endTime becomes now, so Update sees time <= 0 and restores the gauges.
			endTime = Time.time + ServerList.waitSeconds;
		}
	}

	private int prevValue = -1;
	public void Update() {
		int time = (int)(endTime - Time.time);
		if (time <= 0) {
			if (waitingFor.gameObject.activeSelf) {
				capacity.gameObject.SetActive (true);
				speed.gameObject.SetActive (true);
				waitingFor.gameObject.SetActive (false);
				// Gives each gauge its own Capacity again, running its setter now that the gauges
				// are active.
				capacity.Capacity = capacity.Capacity;
				speed.Capacity = speed.Capacity;
			}
		} else {
			if (!waitingFor.gameObject.activeSelf) {
				capacity.gameObject.SetActive (false);
				speed.gameObject.SetActive (false);
				waitingFor.gameObject.SetActive (true);
			}
			// Example: time 125 gives remainder 5, shown as 2:05; the label is only rebuilt when
			// the seconds change.
			int remainder = time % 60;
			if (remainder != prevValue) {
				prevValue = remainder;
				waitingFor.Text = LanguageScript.Instance.getLanguage("WaitingForFree") + (time / 60) + (remainder < 10 ? ":0" + remainder : ":" + remainder);
			}
		}
	}
	
	public void OnDisable() {
		CancelInvoke ("InvokePinger");
	}

	public void SelectServer() {
		servers.ConnectTo ("1", false);
	}
	
	public void InvokePinger() {
		CancelInvoke ("InvokePinger");
		StartCoroutine (pinger ());
	}
	
	IEnumerator pinger() {
		string myip = GetIp ();
		if (!serverDown && !string.IsNullOrEmpty (myip)) {
			Ping p = new Ping (myip);
			while (!p.isDone) {
				yield return null;
			}
			// A negative Ping time is stored as int.MaxValue so it grades as Full; 150 ms grades
			// as Half.
			serverPingSpeed = p.time < 0 ? int.MaxValue : p.time;
			if (serverPingSpeed < 100) {
				speed.Capacity = CapacityScript.CapacityEnum.Little;
			} else if (serverPingSpeed < 300) {
				speed.Capacity = CapacityScript.CapacityEnum.Half;
			} else {
				speed.Capacity = CapacityScript.CapacityEnum.Full;
			}
		}
	}
}
