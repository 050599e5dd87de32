/*
 * The time of day from the clock (Morning from 5, Day from 11, Evening from 17, Twilight from 21
 * o'clock), shifted by hourOffset; when it changes, the map is told.
 */
using UnityEngine;

public class TimeSystem : MonoBehaviour {
	public float hourOffset;
	
	TimeOfDay currentTimeOfDay;
	
	static TimeSystem instance;
	
	public static TimeSystem GetInstance(){
		if(instance == null){
			instance = FindObjectOfType(typeof(TimeSystem)) as TimeSystem;
		}
		return instance;
	}
	
	public static void ClearInstance(){
		instance = null;
	}
	
	public void Initialize(){
		currentTimeOfDay = GetTimeOfDay();
	}
	
	public TimeOfDay GetTimeOfDay(){
		int hour = System.DateTime.Now.AddHours(hourOffset).Hour;
		if(hour >= 5 && hour < 11){
			return TimeOfDay.Morning;
		}
		if(hour >= 11 && hour < 17){
			return TimeOfDay.Day;
		}
		if(hour >= 17 && hour < 21){
			return TimeOfDay.Evening;
		}
		return TimeOfDay.Twilight;
	}
	
	void Update(){
		TimeOfDay timeOfDay = GetTimeOfDay();
		if(timeOfDay == currentTimeOfDay){
			return;
		}
		currentTimeOfDay = timeOfDay;
		GameMap.GetInstance().HandleTimeOfDayChange(timeOfDay);
	}
}
