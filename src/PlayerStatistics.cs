/*
 * The player's named statistics (scores, story flags such as the covenant) as floats, 0 when
 * unset, kept in the game's store.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class PlayerStatistics {
	/// <summary>
	/// All statistics share this store entry as key=value pairs joined by ';', written in invariant
	/// culture.
	/// </summary>
	const string storeKey = "PS";
	
	static PlayerStatistics instance;
	
	Dictionary<string, float> values = new Dictionary<string, float>();
	
	public static PlayerStatistics GetInstance(){
		if(instance == null){
			instance = new PlayerStatistics();
		}
		return instance;
	}
	
	public static void ClearInstance(){
		instance = null;
	}
	
	/// <summary>
	/// Held values are replaced by the stored ones; with nothing stored every GetValue answers 0.
	/// </summary>
	public void Initialize(){
		values.Clear();
		string saved = PreviewLabs.PlayerPrefs.GetString(storeKey);
		if(string.IsNullOrEmpty(saved)){
			return;
		}
		foreach(string entry in saved.Split(';')){
			string[] pair = entry.Split('=');
			values[pair[0]] = float.Parse(pair[1], CultureInfo.InvariantCulture);
		}
	}
	
	public float GetValue(string key){
		float value;
		// A missing key leaves value at its default, 0.
		values.TryGetValue(key, out value);
		return value;
	}
	
	public void SetValue(string key, float value){
		values[key] = value;
		// Each set rewrites the whole entry from the held values, so Initialize must run first or
		// earlier stored statistics are replaced by only those set since.
		PreviewLabs.PlayerPrefs.SetString(storeKey, string.Join(";", values.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture))));
	}
}
