/*
 * The whole wrapping world: worldWidth by worldHeight WorldNodes. A new world is generated with
 * greyscale ground, scenery objects and critter spots, and the fire, red, yellow and blue pickups
 * buried at their points. It is kept in the game's store, its colours as a PNG texture in text and
 * its objects as plain text, saved at most once a frame after SetNodeAt asks for it.
 */
using UnityEngine;
using System;
using System.Text;

public class WorldMap : MonoBehaviour {
	
	/// <summary>
	/// Links a pickup colour to its buried object's dictionary id and score; SetScore also stores
	/// the score as a statistic named by the colour.
	/// </summary>
	[Serializable]
	public class PickupScoreMappings {
		public PickupType pickupType;
		public int objectID;
		public int score;
		
		public void SetScore(int score){
			this.score = score;
			PlayerStatistics.GetInstance().SetValue(pickupType.ToString(), score);
		}
	}
	
	const string colorKey = "WM_C";
	const string objectKey = "WM_O";
	
	public int worldWidth = 64;
	public int worldHeight = 64;
	
	public Vector2 yellowPoint;
	public Vector2 bluePoint;
	public Vector2 redPoint;
	public Vector2 firePoint;
	
	public PickupScoreMappings[] pickupMappings;
	
	public int[] sceneryIDs;
	public float sceneryChance = 0.08f;
	public float critterChance = 0.02f;
	/// <summary>
	/// Generate seeds its random numbers with this, so the same seed and settings give the same
	/// world.
	/// </summary>
	public int seed;
	
	WorldNode[] nodes;
	/// <summary>
	/// Set by SetNodeAt and cleared in Update, so many changes in one frame lead to one Save.
	/// </summary>
	bool saveRequested;
	
	static WorldMap instance;
	
	public static WorldMap GetInstance(){
		if(instance == null){
			instance = FindObjectOfType(typeof(WorldMap)) as WorldMap;
		}
		return instance;
	}
	
	public static void ClearInstance(){
		instance = null;
	}
	
	public void Initialize(bool createNew){
		// With createNew, or with no stored world, a new world is generated and saved at once.
		if(createNew || !Load()){
			Generate();
			Save();
		}
	}
	
	void Update(){
		if(saveRequested){
			saveRequested = false;
			Save();
		}
	}
	
	/// <summary>
	/// Nodes are stored row by row at y * worldWidth + x, taken after MapUtilities.WrapNumber: in a
	/// 64-wide world the node (3, 2) sits at 2 * 64 + 3 = 131.
	/// </summary>
	int Index(int x, int y){
		return MapUtilities.WrapNumber(y, worldHeight) * worldWidth + MapUtilities.WrapNumber(x, worldWidth);
	}
	
	public WorldNode GetNodeAt(int x, int y){
		return nodes[Index(x, y)];
	}
	
	public void SetNodeAt(int x, int y, WorldNode node, bool save){
		nodes[Index(x, y)] = node;
		// The OR keeps a pending request: a later call with save false in that frame doesn't
		// cancel it.
		saveRequested |= save;
	}
	
	public PickupScoreMappings GetMappingForType(PickupType type){
		return Array.Find(pickupMappings, m => m.pickupType == type);
	}
	
	// A node read back from a save may name objects the dictionary no longer has.
	public void BandaidNode(WorldNode node){
		WorldDictionary dictionary = WorldDictionary.GetInstance();
		// Unknown ids are reset to -1, the value HasSpawnableObject and HasBuriedObject read as
		// none.
		if(node.boundObjectIndex != -1 && dictionary.GetEntryFor(node.boundObjectIndex) == null){
			node.boundObjectIndex = -1;
		}
		if(node.buriedObject != -1 && dictionary.GetEntryFor(node.buriedObject) == null){
			node.buriedObject = -1;
		}
	}
	
	void Generate(){
		System.Random random = new System.Random(seed);
		nodes = new WorldNode[worldWidth * worldHeight];
		for(int y = 0; y < worldHeight; y++){
			for(int x = 0; x < worldWidth; x++){
				// Ground grey lies between 0.45 and 0.55: a draw of 0.3 gives 0.48.
				float grey = 0.45f + (float)random.NextDouble() * 0.1f;
				WorldNode node = new WorldNode(x, y, new Color(grey, grey, grey, 1f));
				// With the default chances, one draw below 0.08 gives scenery, 0.08 up to 0.10 a
				// critter spot, otherwise nothing.
				double roll = random.NextDouble();
				if(roll < sceneryChance){
					node.boundObjectIndex = sceneryIDs[random.Next(sceneryIDs.Length)];
				}else if(roll < sceneryChance + critterChance){
					node.canSpawnCritter = true;
				}
				nodes[Index(x, y)] = node;
			}
		}
		// The player starts at (0, 0).
		GetNodeAt(0, 0).boundObjectIndex = -1;
		// Burying after the scenery pass clears any object placed on a pickup's point.
		Bury(PickupType.Fire, firePoint);
		Bury(PickupType.Red, redPoint);
		Bury(PickupType.Yellow, yellowPoint);
		Bury(PickupType.Blue, bluePoint);
	}
	
	void Bury(PickupType type, Vector2 point){
		WorldNode node = GetNodeAt((int)point.x, (int)point.y);
		node.boundObjectIndex = -1;
		node.buriedObject = GetMappingForType(type).objectID;
	}
	
	void Save(){
		Texture2D texture = TextureUtilities.GetNewTexture(worldWidth, worldHeight);
		StringBuilder objects = new StringBuilder();
		foreach(WorldNode node in nodes){
			texture.SetPixel(node.x, node.y, node.color);
			// Only nodes with an object, buried object or critter spot are written, as
			// x,y,bound,buried,critter; "5,9,-1,12,0;" is a node holding only buried object 12.
			if(node.boundObjectIndex != -1 || node.buriedObject != -1 || node.canSpawnCritter){
				objects.Append(node.x).Append(',').Append(node.y).Append(',').Append(node.boundObjectIndex).Append(',')
					.Append(node.buriedObject).Append(',').Append(MapUtilities.BoolToInt(node.canSpawnCritter)).Append(';');
			}
		}
		PreviewLabs.PlayerPrefs.SetString(colorKey, TextureUtilities.TextureToString(texture));
		PreviewLabs.PlayerPrefs.SetString(objectKey, objects.ToString());
	}
	
	bool Load(){
		if(!PreviewLabs.PlayerPrefs.HasKey(colorKey)){
			return false;
		}
		Texture2D texture = TextureUtilities.StringToTexture(PreviewLabs.PlayerPrefs.GetString(colorKey));
		// Every node is first rebuilt from the texture, so nodes the object entry does not name
		// keep -1 and no critter spot.
		nodes = new WorldNode[worldWidth * worldHeight];
		for(int y = 0; y < worldHeight; y++){
			for(int x = 0; x < worldWidth; x++){
				nodes[Index(x, y)] = new WorldNode(x, y, texture.GetPixel(x, y));
			}
		}
		// RemoveEmptyEntries skips the empty piece after the final ';' that Save writes.
		foreach(string entry in PreviewLabs.PlayerPrefs.GetString(objectKey).Split(';', StringSplitOptions.RemoveEmptyEntries)){
			int[] values = Array.ConvertAll(entry.Split(','), int.Parse);
			WorldNode node = GetNodeAt(values[0], values[1]);
			node.boundObjectIndex = values[2];
			node.buriedObject = values[3];
			node.canSpawnCritter = MapUtilities.IntToBool(values[4]);
		}
		return true;
	}
}
