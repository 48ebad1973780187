using UnityEngine;
using System;

//class is used to animate timing and gift objects in the limited purchase menu
public class LimitedPurchaseAnimate : MonoBehaviour {
	private const int SECONDS_PER_DAY = 172800; //it denotes amount of seconds the limited offer lasts
	private const int SECONDS_PER_MINUTE = 60; //it denotes amount of seconds per minute
	private const int MINUTES_PER_HOUR = 60; //it denotes amount of minutes per hour
	
	public GUIText countTiming; //this is the timing text that is above timer images
	public GUIText countTimingInLimitedMenu; //the timing text that is used in limited purchase menu
	private bool inShowUp; //determines whether the object is in show up
	private float scaleSpeed = 2.0f; //denotes the speed when it is in show up
	private float startTime; //the start time of the animation
	private int hours; //the time per hours
	private int minutes; //the time per minute
	private int seconds; //the time per seonds
		
	private void Update () {
		//if it is in first show up version
		if(this.inShowUp) {
			//we move the scale towards zero
		    this.gameObject.transform.localScale = Vector3.Lerp(this.gameObject.transform.localScale, Vector3.zero, Mathf.Clamp01( (Time.time - startTime) * scaleSpeed ) );
			//if the local scale has come close to zero, we can say that animation has completed
		    if(this.gameObject.transform.localScale.x > -0.005f) { 
				this.gameObject.transform.localScale = Vector3.zero; //we reset the scale
				this.inShowUp = false; //inshowup is false
				this.countTiming.enabled = true; //we make the countTiming enabled
				this.ChangeTime(); //we change the time on every refresh
			}
		}else{ 
			//otherwise we update the time and animate the scale of the item
			this.ChangeTime();
			this.gameObject.transform.localScale = (Mathf.PingPong(Time.time * 2, 1.2f) - 0.6f) * new Vector3(0.02f, 0.02f, 0); //ping-ponged to simulate rise and down effect
		}		
	}
	
	//method is used to reset the guitexture scale to its default values
	public void Init() {
		this.gameObject.transform.localScale -= new Vector3(this.guiTexture.pixelInset.width / Screen.width, this.guiTexture.pixelInset.height / Screen.height, 0); //this mostly used to scale things to smaller in size
	}
	
	//this method is directly called to show the object
	public void ShowUp() {
		this.guiTexture.enabled = true; //we set the gui texture enabled to true
		this.startTime = Time.time; //we save the initial start time of the anim
		this.inShowUp = true; //we set the show up to true, since we will use another animation
		this.enabled = true; //we make the current object enabled
	}
	
	//method that works like showup, with exception that nothing from show up animation is added
	public void Show(){
		this.guiTexture.enabled = true;
		this.startTime = Time.time;
		this.enabled = true;
		this.gameObject.transform.localScale = Vector3.zero;
		this.countTiming.enabled = true;
	}
	
	//method that is used to disapper the gui texture
	public void Disapper() {
		this.guiTexture.enabled = false; //we make the guitexture disabled
		this.countTiming.enabled = false; //we make the count timing disabled
		this.enabled = false; //we make this script disabled, so that we won't invoke the update method
	}
	
	//method that is used to simulate the timing
	private void ChangeTime() {
		int difference = SECONDS_PER_DAY; //first we obtain the difference
		int remainingSeconds, currentSecond, currentMinute, currentHour; //temporary variables that will be used to calculate the amount of time per hours/minutes
		//we obtain the time span between the limited date and current date is in seconds
		TimeSpan timeSpan = DateTime.Now - GlobalManager.limitedStartTime;
		remainingSeconds = difference - (int)timeSpan.TotalSeconds; //this will be actual time
		if(remainingSeconds < 0){ //if remaining seconds turns out to be negative
		   UIController.GetInstance().DisableLimited(); //limited can't be used anymore
		   this.countTimingInLimitedMenu.text = "TIME OVER"; //we write time over instead of timings
		   return; //return nothing
		}
		currentSecond = remainingSeconds % SECONDS_PER_MINUTE; //we calculate the seconds
		currentMinute = (remainingSeconds / SECONDS_PER_MINUTE) % MINUTES_PER_HOUR; //we calculate the minutes
		currentHour = (remainingSeconds / SECONDS_PER_MINUTE) / MINUTES_PER_HOUR; //we calculate the hours
		//if any of them differs from the current ones
		if(this.hours != currentHour || this.minutes != currentMinute || this.seconds != currentSecond) {
			this.hours = currentHour; //we update the hours
		    this.minutes = currentMinute; //we update the minutes
		    this.seconds = currentSecond; //we update the seconds
			//we update texts only when it is necessary
			string timeString = this.hours.ToString("D2") + ":" + this.minutes.ToString("D2") + ":" + this.seconds.ToString("D2");
			this.countTiming.text = timeString; //we save string in the count timing
			this.countTimingInLimitedMenu.text = timeString; //we save string in count timing in limited menu
		}		
	}
}
