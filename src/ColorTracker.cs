/*
 * Keeps count of the ground colours now on screen and tells what share of the world's nodes has
 * been coloured.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A lazily created singleton that is a plain class, not a component.
/// </summary>
public class ColorTracker {
	static ColorTracker instance;
	public static ColorTracker Instance {
		get {
			if(instance == null){
				instance = new ColorTracker();
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Count of on-screen uses for each exact colour; a colour is a key only while its count is at
	/// least one.
	/// </summary>
	Dictionary<Color, int> onScreen = new Dictionary<Color, int>();
	
	public void Reset(){
		onScreen.Clear();
	}
	
	public void AddOnScreenColor(Color c){
		int count;
		// For a colour not yet counted, TryGetValue leaves count at 0, so the first add stores 1.
		onScreen.TryGetValue(c, out count);
		onScreen[c] = count + 1;
	}
	
	public void RemoveOnScreenColor(Color c){
		int count;
		if(!onScreen.TryGetValue(c, out count)){
			return;
		}
		// When the last use goes, the key is removed rather than kept at zero.
		if(count <= 1){
			onScreen.Remove(c);
		}else{
			onScreen[c] = count - 1;
		}
	}
	
	public float GetTotalWorldColored(){
		WorldMap world = WorldMap.GetInstance();
		int colored = 0;
		for(int x = 0; x < world.worldWidth; x++){
			for(int y = 0; y < world.worldHeight; y++){
				if(!ColorUtilities.IsGreyscale(world.GetNodeAt(x, y).color)){
					colored++;
				}
			}
		}
		// The share of world nodes that are not grey; for example, 1024 coloured nodes in a 64 by
		// 64 world give 0.25.
		return (float)colored / (world.worldWidth * world.worldHeight);
	}
}
