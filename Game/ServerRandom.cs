/*
 * Drives a server screen that counts down to a free play, shows a watch-video-ad button and pings
 * a list of server addresses. OnEnable and updateTime set endTime from ServerList.waitSeconds.
 * Update then redraws a minutes:seconds label until the time runs out, and after that shows the
 * "Play" text. CheckAvailable reschedules itself every 5 seconds to ask the ad adapter for a
 * video. InvokePinger starts one coroutine per stored address, and each coroutine keeps a reply
 * only if it beats the fastest time so far.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class ServerRandom : MonoBehaviour
{
	public int pingSpeed = 250;
	public ServerList servers;
	public UIButton watchAd;
	public string ip;
	public int zone;
	public SpriteText servername;
	public SpriteText waitingFor;
	public SpriteText waitingTime;
	private float endTime;
	public UIButton circle;
	private bool pServerDown;
	private string myip;
	
	private List<string> ips = new List<string>();
	
	public bool serverDown
	{
		get
		{
			return pServerDown;
		}
		set
		{
			pServerDown = value;
			// Reads the property back after storing it, so the circle is disabled while the server
			// is marked down and normal otherwise.
			circle.SetControlState(serverDown ? UIButton.CONTROL_STATE.DISABLED : UIButton.CONTROL_STATE.NORMAL);
		}
	}
		
	public void AddIp(string ip)
	{
		ips.Add(ip);
	}
	
	public String GetIp()
	{
		// Returns the first address added, or null when none are stored.
		if (ips.Count == 0)
		{
			return null;
		}
		
		return ips[0];
	}
	public void ClearIps()
	{
		ips.Clear();
	}
	void OnEnable()
	{
		circle.SetControlState(serverDown ? UIButton.CONTROL_STATE.DISABLED : UIButton.CONTROL_STATE.NORMAL);
		// CheckAvailable reschedules itself, so cancelling first keeps a single polling chain when
		// the object is enabled again.
		CancelInvoke("CheckAvailable");
		Invoke("CheckAvailable", 5);
		watchAd.Text = LanguageScript.Instance.getLanguage ("WatchVideoAd");
		watchAd.gameObject.SetActive(AdMobMyAndroidAdapter.Instance().IsVideoAvailable());
		// With no wait left, the "Play" text is shown at once; otherwise Update counts down to
		// endTime.
		if (ServerList.waitSeconds>0)
		{
			endTime = Time.time + ServerList.waitSeconds;
		}
		else
		{
			waitingFor.Text = LanguageScript.Instance.getLanguage("Play"); 
			waitingTime.Text = string.Empty;
		}
	}
	
	public void updateTime()
	{
		if (ServerList.waitSeconds>0)
		{
			endTime = Time.time + ServerList.waitSeconds;
		}
		else
		{
			endTime = Time.time + ServerList.waitSeconds;
			waitingFor.Text = LanguageScript.Instance.getLanguage("Play"); 
			waitingTime.Text = string.Empty;
		}
	}
	
	public void CheckAvailable()
	{
		Invoke("CheckAvailable", 5);
		AdMobMyAndroidAdapter.Instance().CheckVideoAvailable();
	}
	int prevValue = -1;
	// Update is called once per frame
	public void Update ()
	{
		// Truncates toward zero, so 125.7 seconds left gives 125.
		int timeLeft = (int)(endTime- Time.time);
		if (timeLeft <= 0)
		{
			waitingFor.Text = LanguageScript.Instance.getLanguage("Play"); 
			waitingTime.Text = string.Empty;
			return;
		}

		
		// The seconds part drives the redraw, so the label is rebuilt once per second rather than
		// every frame.
		int value = timeLeft % 60;
		if (value!=prevValue)
		{
			prevValue = value;
			if (AdMobMyAndroidAdapter.Instance().IsVideoAvailable())
			{
				waitingFor.Text = LanguageScript.Instance.getLanguage("WaitingForFreeVideo");
			}
			else
			{
				waitingFor.Text = LanguageScript.Instance.getLanguage("WaitingForFree"); 	
			}
			// For example, 125 seconds gives 125/60 = 2 and value 5, which is shown as "2:05".
			waitingTime.Text = string.Empty + (timeLeft/60) + (value<10 ? ":0" + value : ":" + value);
		}
	}
	
	public void SelectServer()
	{
		servers.ConnectTo("1", false);
	}
	
	public void InvokePinger()
	{
		for (int i = 0; i < ips.Count; i++)
		{
			StartCoroutine(pinger(ips[i]));	
		}
	}
	
	IEnumerator pinger(string myip)
	{
		if (!serverDown && !String.IsNullOrEmpty(myip))
		{
			int time = 10000;
			Ping p = new Ping(myip);
			// Waits one frame at a time until the ping finishes.
			while(!p.isDone)
			{
				yield return null;	
			}
			time = p.time;
			// pingSpeed holds the best time so far and a negative time is ignored. A start of 250
			// and a reply of 80 lowers it to 80, and later replies must then beat 80.
			if (time >= 0 && time < pingSpeed)
			{
				pingSpeed = time;
				this.myip = myip;
			}
		}
	}
}
