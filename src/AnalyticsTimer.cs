/*
 * Measures wall-clock seconds for the app session, the current pack and the current content, and
 * logs each span as a "timing" event with a location and elapsed_time. Each Start method stamps
 * DateTime.Now into its own field and the matching Stop method subtracts it, so the three timers
 * run independently. Pausing closes the app span and resuming reopens it, and Paused keeps quit
 * from logging a span that pause already closed.
 */
using UnityEngine;
using Disney.DMOAnalytics;
using System.Collections.Generic;

public class AnalyticsTimer : AppMonoSingleton<AnalyticsTimer> {
	private System.DateTime AppStartTime;
	private System.DateTime PackStartTime;
	private System.DateTime ContentStartTime;
	private bool Paused;
	
	protected override void Awake(){
		base.Awake();
	}
	
	public void StartTimePack(){
		PackStartTime = System.DateTime.Now;
	}
	
	public void StopTimePack(){
		// Example: started at 10:00:00 and stopped at 10:05:30 gives an elapsed_time of 330.
		double time = ((System.DateTime.Now - PackStartTime).TotalSeconds);
		// The location is read when timing stops, so it names whichever pack is current at that
		// moment, not when timing began.
		string location = ChildManager.CurrentChild.CurrentPack.DMOAnalyticsId;
		
		Dictionary<string, object> Data = new Dictionary<string, object>();
		Data.Add("location", location);
		Data.Add("elapsed_time", time);
		
		Disney.DMOAnalytics.DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("timing", Data);
	}
	
	public void StartTimeContent(){
		ContentStartTime = System.DateTime.Now;
	}
	
	public void StopTimeContent(){
		double time = ((System.DateTime.Now - ContentStartTime).TotalSeconds);
		string location = ChildManager.CurrentChild.CurrentContent.DMOAnalyticsId;
		
		Dictionary<string, object> Data = new Dictionary<string, object>();
		Data.Add("location", location);
		Data.Add("elapsed_time", time);
		
		Disney.DMOAnalytics.DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("timing", Data);
	}
	
	public void StartTimeApp(){
		AppStartTime = System.DateTime.Now;
	}
	
	public void StopTimeApp(){
		double time = ((System.DateTime.Now - AppStartTime).TotalSeconds);
		string location = "app";
		
		Dictionary<string, object> Data = new Dictionary<string, object>();
		Data.Add("location", location);
		Data.Add("elapsed_time", time);
		
		Disney.DMOAnalytics.DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("timing", Data);
	}
	
	private void OnApplicationPause(bool paused){
		Paused = paused;
		if (paused) {
			StopTimeApp ();
		} else {
			StartTimeApp ();
		}
	}
	
	private void OnApplicationQuit() {
		if (!Paused) {
			StopTimeApp ();
		}
	}
}
