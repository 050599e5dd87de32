using UnityEngine;
using System;
using System.Collections.Generic;
using DopplerInteractive.TidyTileMapper.Utilities.Pathing;

/// <summary>
/// The game map dimensions are determined by the world dimensions and the tiles size. 
/// Note that tiles in the world size must be an odd number, so that the focus point
/// can lie exactly in the middle.
/// </summary>
/// 
//**** MODIFICATION
//• Changed to no longer instantiate a cube prefab and instead generate a cube mesh
//• Generate texture based on current screen dimensions
//**** END MODIFICATION
public class GameMap : VariableQualityObject, IPathMap, ISaveable {

    private static GameMap instance = null;

    public string COVENANT_KEY = "CV";
    /// <summary>
    /// World-space mapping information
    /// </summary>
    public int world_x;
    public int world_y;

    public int centre_x;
    public int centre_y;
    public int mapWidth;
    public int mapHeight;
    public float tileSize;

    //Map is a 2d array - width x height
    private IndexedMultiArray<GameTile> map;


    //Prefab objects
    public Camera gameCamera;

    public float lowQuality_worldDepth;
    public float highQuality_worldDepth;
    private float worldDepth;

    public int lowQuality_widthBuffer;
    public int highQuality_widthBuffer;

    public int lowQuality_heightBuffer;
    public int highQuality_heightBuffer;

    private int widthBuffer;
    private int heightBuffer;

    //Screen mapping information for game indices
    private Vector3 upperLeft;
    private Vector3 lowerRight;
    private Vector3 upperRight;
    private Vector3 lowerLeft;
    private Vector3 centre;

    public int plantID = 16;
    public float timeforPlantToGrow = 5f;

    //Mesh data
    private Texture2D groundTexture;
    private Mesh mesh;
    private MeshFilter meshFilter;
    private MeshRenderer meshRenderer;
    private GameObject meshObject;
    private Transform meshTransform;

    //Materials
    public Material highQuality_material;
    public Material lowQuality_material;

    public Material material;

    //This is just the convenience reference to the WorldMap, not the raw data (though it contains the raw data)
    private WorldMap worldMap;
    private CaS_AudioManager audioManager;

    //The game map has a reference to the player so it can be focused
    private PlayerObject player;

    //Weather system hack
    private WeatherController weatherSystem;

    public AnimationCurve colorCurve;

    //==========
    //Misc Performance Variables
    //==========

    private Color[] _newColors;
    bool isNewMap = true;
    int lastRetrieval = -1;
    private Color[] newColors {
        get {
            if (_newColors == null) {
                lastRetrieval = Time.frameCount;
                _newColors = groundTexture.GetPixels(0, 0, groundTexture.width, groundTexture.height);
            }
            return _newColors;
        }
        set {
            _newColors = value;
        }
    }

    private Vector2 movementDirection;

    public bool hasFire;
    public bool hasRed;
    public bool hasBlue;
    public bool hasYellow;

    //This is a compressed version of the world that we store locally, only for nodes we've encountered
    private Dictionary<Vector2, WorldNode> worldNodes = new Dictionary<Vector2, WorldNode>(new StorageMap.Vector2Comparer());

    public float treeBrightenIntensity = .15f;

    public float differenceThreshold = 0.4f;
    public int MAX_FILL_RATE = 2000;

    public Vector3 GetCentrePosition() {
        return centre;
    }
    /// <summary>
    /// Gets the player.
    /// </summary>
    /// <returns>The player.</returns>
    public PlayerObject GetPlayer() {
        return player;
    }
    public bool IsNewMap() {
        return isNewMap;
    }
    public void Initialize(WorldMap worldMap) {
        //The audiomanager needs to be initialized (touched) in order to be used
        audioManager = AudioManager.GetInstance() as CaS_AudioManager;
        InitializeToQuality();
        this.worldMap = worldMap;


        if (gameCamera == null) {
            gameCamera = Camera.main;
        }

        InitializeMapDimensions();

        centre_x = (int)(map.width * 0.5f);
        centre_y = (int)(map.height * 0.5f);

        weatherSystem = FindObjectOfType(typeof(WeatherController)) as WeatherController;

        //Get the basic coordinates based on where we want to focus the map (eventually to come from save data)
        GenerateMap();
        AdjustTilePositions();
        InitializeMapFromSave();
    }

    /// <summary>
    /// Note that this is called in the first frame update after Initialize
    /// This is necessary since the player gameobject is initialized after the GameMap's initialize is called
    /// So we need player to exist before we can attach the camera to player
    /// </summary>
    public void PlaceCamera() {

        Vector3 forward = gameCamera.transform.forward;
        Vector3 position = gameCamera.transform.position;

        position.y = worldDepth + centre.y;
        position.x = 0f;

        float distance = Vector3.Distance(Vector3.zero, position);

        GameObject cameraRoot = new GameObject("CameraRoot");
        cameraRoot.transform.parent = player.transform;
        cameraRoot.transform.localPosition = Vector3.zero;
        cameraRoot.transform.localRotation = Quaternion.identity;

        gameCamera.transform.parent = cameraRoot.transform;
        gameCamera.transform.position = cameraRoot.transform.position + (-forward * (distance));

        Vector3 cameraRotation = gameCamera.transform.eulerAngles;
        cameraRotation.z = 0f;
        cameraRotation.y = 0f;
        gameCamera.transform.eulerAngles = cameraRotation;

        GameObject cameraBind = new GameObject("CameraAnimBind");
        cameraRoot.transform.parent = null;
        cameraBind.transform.position = gameCamera.transform.position;
        cameraBind.transform.rotation = gameCamera.transform.rotation;
        cameraBind.transform.parent = cameraRoot.transform;

        gameCamera.transform.parent = cameraBind.transform;
    }

    //**** MODIFICATION
    //• Generate mesh cubes
    private void AdjustTilePositions() {
        WorldSpindle spindle = WorldSpindle.GetInstance();

        if (spindle == null) {
            return;
        }

        spindle.Initialize();

        for (int x = 0; x < map.width; x++) {
            for (int y = 0; y < map.height; y++) {
                GameTile gt = GetTileAt(x, y);
                Vector3 normal;
                gt.position = spindle.GetAdjustedPosition(gt.position, out normal);
                gt.normal = normal;
            }
        }
    }
    //**** END MODIFICATION

    public bool CovenantHasBeenMade() {
        if (PlayerStatistics.GetInstance().GetValue(COVENANT_KEY) == 1f) {
            return true;
        }
        return false;
    }

    public Texture2D GetGroundTexture() {
        return groundTexture;
    }

    /// <summary>
    /// Loads the state of the game map from stored data
    /// </summary>
    public void InitializeMapFromSave() {
        if (StorageMap.HasEntryFor(this)) {
            string saveString = StorageMap.GetEntryFor(this);
            FromSaveString(saveString);
            isNewMap = false;
        }
        else {
            SetCurrentFocalPoint(0, 0);
            isNewMap = true;
            StorageMap.SaveEntryFor(this);
        }
    }

    public float GetColorCurveValue(float n) {
        return colorCurve.Evaluate(n);
    }

    public void SaveNode(GameTile tile) {
        int world_x, world_y;
        MapToWorldCoordinates(tile.x, tile.y, out world_x, out world_y);
        WorldNode node = worldMap.GetNodeAt(world_x, world_y);
        worldMap.SetNodeAt(world_x, world_y, node, true);
    }
    public bool ContainsNode(WorldNode node) {
        return worldNodes.ContainsKey(new Vector2(node.x, node.y));
    }

    //**** MODIFICATION
    //• BUG FIX Using coordinates instead of int indexing
    //**** END MODIFICATION
    public Color GetWorldColorAt(int x, int y) {
        WorldNode node = worldMap.GetNodeAt(x, y);
        if (node != null) {
            return node.color;
        }
        return Color.white;
        
    }

    public Color GetGameColorAt(int x, int y) {
        WorldNode node = GetNodeForGameCoord(x, y);
        if (node != null) {
            return node.color;
        }
        return groundTexture.GetPixel(x, y);
    }

    //**** MODIFICATION
    //• AddSceneryAt now accepts ints as the type of tile bound object to translate
    //• AddSceneryAt now passes its own world_x and world_y coordinates
    //**** END MODIFICATION
    public TileBoundObject AddSceneryAt(int x, int y, int sceneryID) {
		TileBoundObject obj = WorldDictionary.GetInstance().GetObjectForID(sceneryID);
        if (obj == null) {
            return null;
        }

        GameTile tile = GetTileAt(x, y);
        if (tile == null) {
            return null;
        }

        int world_x, world_y;
        MapToWorldCoordinates(x, y, out world_x, out world_y);
        obj.AddToWorld(this, worldMap, sceneryID, world_x, world_y);
        tile.AddScenery(obj);
        return obj;
    }

    public int SetColorAt(Color c, int g_x, int g_y, int radius, bool updateTexture) {
        return SetColorAt(c, g_x, g_y, radius, updateTexture, true, false, false);
    }

    public int SetColorAt(Color c, int g_x, int g_y, int radius, bool updateTexture, bool brightenAutomatically, bool allowSceneryColoring, bool colorPlants) {
        return SetColorAt(c, g_x, g_y, radius, updateTexture, brightenAutomatically, allowSceneryColoring, colorPlants, false);
    }
    //**** MODIFICATION
    //• SetColorAt shouldn't return the world coordinates, it should return the number of nodes that it colored
    //• Added allowSceneryColoring parameter
    //**** END MODIFICATION
    public int SetColorAt(Color c, int g_x, int g_y, int radius, bool updateTexture, bool brightenAutomatically, bool allowSceneryColoring, bool colorPlants, bool forceTexture) {

        Vector3 tileCentreGameMapCoord = new Vector3(g_x, g_y, 0f);
        bool colorIsGreyscale = ColorUtilities.IsGreyscale(c);
        int nChanged = 0;

        int y_bottom = g_y - radius;
        int y_top = g_y + radius;
        int x_left = g_x - radius;
        int x_right = g_x + radius;
        for (int yc = y_bottom; yc <= y_top; yc++) {
            for (int xc = x_left; xc <= x_right; xc++) {
                float t;
                if (MapUtilities.IsWithinRadius(tileCentreGameMapCoord, new Vector3(xc, yc, 0f), radius, out t)) {
                    GameTile tile = GetTileAt(xc, yc);
                    Plant plantTest = null;
                    if (tile != null) {
                        plantTest = tile.GetScenery(typeof(Plant)) as Plant;
                        if (plantTest != null && !colorPlants) {
                            continue;
                        }
                    }
                    int world_x, world_y;
                    MapToWorldCoordinates(xc, yc, out world_x, out world_y);
                    WorldNode node = worldMap.GetNodeAt(world_x, world_y);
                    Color initialColor = node.color;
                    Color newColor = c;
                    if (!colorIsGreyscale || (colorIsGreyscale && !ColorUtilities.IsGreyscale(initialColor))) {
                        if (brightenAutomatically) {
                            newColor = ColorUtilities.VaryColor(Color.Lerp(initialColor, c, t), 0.05f, true);
                        }
                        node.color = newColor;
                        if (!ColorUtilities.IsGreyscale(newColor)) {
                            nChanged++;
                            
                        }
                        worldMap.SetNodeAt(world_x, world_y, node, true);
                        if (updateTexture) {
                            int xIdx = MapUtilities.WrapNumber(xc, groundTexture.width);
                            int yIdx = MapUtilities.WrapNumber(yc, groundTexture.height);
                            int true_idx = yIdx * groundTexture.width + xIdx;
                            newColors[true_idx] = newColor;
                        }
                        if (node.HasBuriedObject() && !colorIsGreyscale && tile != null) {
                            bool spawnItem = true;
                            if (tile.HasBoundObject()) {
                                TileBoundObject tbo = tile.GetBoundObject();
                                if (tbo is SceneryObject) {
                                    spawnItem = false;
                                }
                            }
                            if (spawnItem) {
                                int cachedID = node.buriedObject;
                                node.RemoveBuriedObject();
                                Debug.LogWarning("Spawning buried object - " + cachedID + ": " + xc + "," + yc);
                                SpawnPickupObject(cachedID, xc, yc);
                            }
                        }
                    }

                    if (tile != null) {
                        //**** MODIFICATION
                        //• Update onscreen color information here
                        ColorTracker.Instance.RemoveOnScreenColor(initialColor);
                        tile.worldColor = newColor;
                        ColorTracker.Instance.AddOnScreenColor(newColor);


                        if (colorPlants && plantTest != null) {
                            plantTest.ColorObject(new Color[] { newColor }, false, true);
                        }
                        if (!tile.HasScenery(typeof(Plant)) && !tile.HasScenery(typeof(DiamondNode))) {
                            if (CanPlaceSceneryAt(node)) {
                                AddSceneryAt(xc, yc, plantID);
                            }
                        }

                        if (tile.HasBoundObject()) {
                            if (!colorIsGreyscale || allowSceneryColoring) {
                                SceneryObject obj = tile.GetBoundObject() as SceneryObject;
                                if (obj != null) {
                                    if (!obj.IsColored()) {
                                        Color[] colors = new Color[4];
                                        for (int i = 0; i < 4; i++) {
                                            colors[i] = ColorUtilities.BrightenColor(ColorUtilities.VaryColor(newColor, 0.25f, true), treeBrightenIntensity);

                                            if (i == 0) {
                                                colors[i].r = 1 - colors[i].r;
                                                colors[i].g = 1 - colors[i].g;
                                                colors[i].b = 1 - colors[i].b;
                                            }
                                        }
                                        obj.ColorObject(colors, true, true);
                                    }
                                }
                            }

                        }
                    }
                    
                    
                    
                }
            }
        }

        groundTexture.SetPixels(0, 0, groundTexture.width, groundTexture.height, newColors);

        if (nChanged != 0) {
            WorldMap.PickupScoreMappings mapping = worldMap.GetMappingForType(PickupType.World_Color);
            float percentagePainted = ColorTracker.Instance.GetTotalWorldColored();
            int pickupScore = (int)(worldMap.worldWidth * worldMap.worldHeight * percentagePainted);
            mapping.SetScore(pickupScore);
        }
        if (updateTexture) {
            groundTexture.Apply();
        }
        
        
        return nChanged;
    }

    public void HandleTimeOfDayChange(TimeOfDay timeOfDay) {
        for (int x = 0; x < mapWidth; x++) {
            for (int y = 0; y < mapHeight; y++) {
                GameTile tile = GetTileAt(x, y);
                if (tile.HasBoundObject()) {
                    TileBoundObject obj = tile.GetBoundObject();
                    obj.HandleTimeOfDayChange(timeOfDay);
                }
            }
        }
        Color currentGroundColor = GetWorldColorAt(world_x, world_y);
        audioManager.ProcessGroundColor(currentGroundColor, timeOfDay);
    }
    
    public TileBoundObject SpawnPickupObject(int objectID, int g_x, int g_y) {
        return SpawnPickupObject(objectID, g_x, g_y, true);
    }

    /// <summary>
    /// This is the coordinate in game space, not world space
    /// </summary>
    /// <param name="objectID">Object ID.</param>
    /// <param name="g_x">The x coordinate.</param>
    /// <param name="g_y">The y coordinate.</param>
    public TileBoundObject SpawnPickupObject(int objectID, int g_x, int g_y, bool getNearest) {
        return SpawnPickupObject(objectID, g_x, g_y, getNearest, false);
    }

    public TileBoundObject SpawnPickupObject(int objectID, int g_x, int g_y, bool getNearest, bool destroyExisting) {
        GameTile targetTile = GetTileAt(g_x, g_y);
        if (targetTile.IsOccupied()) {
            //If we're returning the tile centred on the player, exclude that from the potential free tile
            if ((targetTile.x == centre_x && targetTile.y == centre_y) || getNearest) {
                targetTile = GetFreeTileNear(g_x, g_y, Vector2.zero);
            }
            if (destroyExisting && targetTile != null) {
				targetTile.RemoveObjectFromWorld ();
            }
        }

        if (targetTile == null) {
            return null;
        }

        if (targetTile.IsOccupied()) {
            return null;
        }

        TileBoundObject obj = WorldDictionary.GetInstance().GetObjectForID(objectID);
        int world_x, world_y;

        MapToWorldCoordinates(targetTile.x, targetTile.y, out world_x, out world_y);
        //**** MODIFICATION
        //• Added additional worldmap parameter
        obj.AddToWorld(this, worldMap, objectID, world_x, world_y);
        //**** END MODIFICATION
        SetBoundObjectAt(targetTile.x, targetTile.y, obj);

        return obj;
    }

    public void SpawnCritterAt(int x, int y) {
		GameTile targetTile = GetFreeTileNear (x, y, Vector2.zero);
		if (targetTile == null) { return; }
		TileBoundObject critterSpawn = WorldDictionary.GetInstance().GetSpawnForType(WorldDictionary.EntryType.Critter, 0f);
		if (critterSpawn == null) { return; }
		int critterID = critterSpawn.objectID;
		TileBoundObject obj = WorldDictionary.GetInstance().GetObjectForID(critterID);
        Critter c = obj as Critter;

        Vector2 direction = CoordinatesToDirection(x, y, targetTile.x, targetTile.y);
        int world_x, world_y;
        MapToWorldCoordinates(targetTile.x, targetTile.y, out world_x, out world_y);
        obj.AddToWorld(this, worldMap, obj.objectID, world_x, world_y);
        SetBoundObjectAt(targetTile.x, targetTile.y, c);

        c.FaceDirection(direction);
    }

	private void BindTransformToMap(int x, int y, Transform t) {
		GameTile gt = map.GetItemAt (x, y);
        
        t.position = gt.position;
    }

    public bool CanPlaceSceneryAt(WorldNode node) {
        return ColorUtilities.IsStrong(node.color, differenceThreshold) || ColorUtilities.IsBlack(node.color);
    }

    public void UpdateMap(float deltaTime) {

        for (int x = 0; x < mapWidth; x++) {
            for (int y = 0; y < mapHeight; y++) {
                GameTile tile = map.GetItemAt(x, y);
                tile.UpdateTile(deltaTime);
            }
        }
    }

    public WorldNode GetNodeForGameCoord(int x, int y) {
        int world_x, world_y;
        MapToWorldCoordinates(x, y, out world_x, out world_y);
        return worldMap.GetNodeAt(world_x, world_y);
    }

    public GameTile GetNearestFreetile(int tx, int ty) {
        GameTile nearest = null;
        float minDistance = float.MaxValue;
        Vector2 cPosition = new Vector2(tx, ty);
        Vector2 tPosition = Vector2.zero;
        for (int x = 0; x < mapWidth; x++) {
            for (int y = 0; y < mapHeight; y++) {
                if (x == tx && y == ty) {
                    continue;
                }
                if (!IsTileOccupied(x, y)) {
                    tPosition.x = x;
                    tPosition.y = y;
                    float d = Vector2.Distance(cPosition, tPosition);
                    if (d < minDistance) {
                        nearest = GetTileAt(x, y);
                        minDistance = d;
                    }
                }
            }
        }
        return nearest;
    }

    public GameTile GetFreeTileNear(int x, int y, Vector2 bias) {

        int x_start, x_end, y_start, y_end;
        int x_inc, y_inc;

        //Get the ranges of x values to check based on our bias direction
        if (bias.x <= 0) {
            x_start = x + 2;
            x_end = x - 1;
            x_inc = 1;
        }
        else {
            x_start = x - 2;
            x_end = x + 1;
            x_inc = -1;
        }

        //Get the ranges of y values to check based on our bias direction
        if (bias.y <= 0) {
            y_start = y + 2;
            y_end = y - 1;
            y_inc = 1;
        }
        else {
            y_start = y - 2;
            y_end = y + 1;
            y_inc = -1;
        }

        //Begin searching through our appropriate grid
        //First we iterate over the x's in case we're biased more in the y direction
        //That way we'll check all the tiles above or below us before checking to our left or right

        //However if we are biased to a direction, iterate over the y's first so that we check
        //To our left or right before we check above us

        if (bias.x != 0) {
            for (int v = x_end; v != x_start; v += x_inc) {
                for (int w = y_end; w != y_start; w += y_inc) {
                    //Don't include our check position in the search
                    if (v == x && w == y) {
                        continue;
                    }

                    //Don't include the centre or any positions that would place something on the centre
                    if ((v == centre_x && w == centre_y)) {
                        continue;
                    }

                    if (!IsTileOccupied(v, w)) {
                        return GetTileAt(v, w);
                    }
                }
            }
        }
        else {
            for (int w = y_end; w != y_start; w += y_inc) {
                for (int v = x_end; v != x_start; v += x_inc) {
                    //Don't include our check position in the search
                    if (v == x && w == y) {
                        continue;
                    }

                    if (!IsTileOccupied(v, w)) {
                        return GetTileAt(v, w);
                    }
                }
            }
        }

        return null;
    }

    //**** MODIFICATION
    //• Added accessors for world coords
    public WorldNode GetWorldNodeAt(int g_x, int g_y) {
        int world_x, world_y;
        MapToWorldCoordinates(g_x, g_y, out world_x, out world_y);
        return worldMap.GetNodeAt(world_x, world_y);
    }
    //**** END MODIFICATION

    private GameTile GetTargetTile(int x, int y, Vector2 movementDirection) {
        int targetX = x;
        int targetY = y;

        if (movementDirection.x > 0) {
            targetX = targetX - 1;
        }
        else if (movementDirection.x < 0) {
            targetX = targetX + 1;
        }
        else if (movementDirection.y > 0) {
            targetY = targetY - 1;
        }
        else if (movementDirection.y < 0) {
            targetY = targetY + 1;
        }
        else {
            //This movement direction doesn't make sense
            return null;
        }

        //Check we're not at y edges
        if (!GameCoordinatesAreValid(targetX, targetY)) {
            return null;
        }

        return map.GetItemAt(targetX, targetY);
    }

    public void BeginMovement(Vector2 movementDirection, float movementSpeed) {
        for (int x = 0; x < map.width; x++) {
            int x_lookup = x + (int)movementDirection.x;

            for (int y = 0; y < map.height; y++) {
                GameTile gt = map.GetItemAt(x, y);
                int y_lookup = y + (int)movementDirection.y;

                gt.BeginTransit(x_lookup, y_lookup);
            }
        }
    }

    public void GetCentreCoordinates(out int x, out int y) {
        x = centre_x;
        y = centre_y;
    }

    public Vector2 CoordinatesToDirection(int x1, int y1, int x2, int y2) {
        Vector2 dir = new Vector2(x2 - x1, y2 - y1);

        
        return dir;
    }


    //**** MODIFICATION
    //• Added normals to positions
    //**** END MODIFICATION

    public void DirectionToGameCoordinates(Vector2 movementDirection, int tile_x, int tile_y, out int game_x, out int game_y) {
        game_x = tile_x + (int)movementDirection.x;
        game_y = tile_y + (int)movementDirection.y;
    }

    public Vector3 DirectionToGamePosition(Vector2 movementDirection, Vector3 position) {
        float x = position.x + movementDirection.x;
        float z = position.z + movementDirection.y;

        Vector3 newPosition = new Vector3(x * tileSize, position.y, z * tileSize);
        return newPosition;
    }

    public Vector3 DirectionToGamePosition(Vector2 movementDirection, Vector3 position, Vector3 normal) {
        float x = position.x + movementDirection.x;
        float z = position.z + movementDirection.y;

        //**** MODIFICATION
        //• Added the normal as a 3rd parameter
        //**** END MODIFICATION
        float y = position.y - 2.5f;

        Vector3 newPosition = new Vector3(x * tileSize, y, z * tileSize);
        return newPosition;
    }

    public Vector2 GetMovementDirection() {
        return movementDirection;
    }

    public float GetMovementSpeed() {
        return player.walkSpeed;
    }

    public void UpdateMovement(Vector2 movementDirection, float n) {
        this.movementDirection = movementDirection;
        for (int x = 0; x < map.width; x++) {
            for (int y = 0; y < map.height; y++) {
                GameTile gt = map.GetItemAt(x, y);
                int xt, yt;
                DirectionToGameCoordinates(-movementDirection, x, y, out xt, out yt);
                GameTile target = map.GetItemAt(xt, yt);
                Vector3 newPos;
                Vector3 newNormal;
                if (target == null) {
                    newPos = Vector3.Lerp(gt.fixedPosition, DirectionToGamePosition(-movementDirection, gt.fixedPosition, gt.fixedNormal), n);
                    newNormal = Vector3.Lerp(gt.fixedNormal, DirectionToGamePosition(-movementDirection, gt.fixedNormal), n);
                }
                else {
                    newPos = Vector3.Lerp(gt.fixedPosition, target.fixedPosition, n);
                    newNormal = Vector3.Lerp(gt.fixedNormal, target.fixedNormal, n);
                }
                gt.position = newPos;
                gt.normal = newNormal;
                gt.UpdateTransit();
            }
        }

        float pixelSize = 1f / groundTexture.width;
        float nPixel = n * pixelSize;

        Vector2 textureOffset = new Vector2(movementDirection.x * nPixel, movementDirection.y * nPixel);
        material.mainTextureOffset = textureOffset;

        Vector2 textureOffsetPure = new Vector2(movementDirection.x * n, movementDirection.y * n);
        if (PlatformOptimizer.GetCurrentQualityLevel() == PlatformOptimizer.QualityLevel.Low) {
            material.SetTextureOffset("_Alpha", textureOffsetPure);
        }
        else {
            material.SetTextureOffset("_BumpMap", textureOffsetPure);
        }
    }

    public void CompleteMovement(Vector2 movementDirection) {
        int first_x = 0;
        int end_x = mapWidth;
        int x_inc = 1;

        int first_y = 0;
        int end_y = mapHeight;
        int y_inc = 1;

        if (movementDirection.x < 0) {
            first_x = mapWidth - 1;
            end_x = -1;
            x_inc = -1;
        }
        if (movementDirection.y < 0) {
            first_y = mapHeight - 1;
            end_y = -1;
            y_inc = -1;
        }

        //**** MODIFICATION
        //• Clear binding before we move the world, otherwise it keeps the object coordinates in the current world spot.
        //• REMOVED ClearPlayerObject
        //• Changed code for new direction to be Floor approach

        SetBoundObjectAt(centre_x, centre_y, null);

        //Update the world_x and world_y coordinate to the next "focused" world parts of the world
        world_x = world_x + (int)movementDirection.x;
        world_y = world_y + (int)movementDirection.y;
        //Then wrap this around to the proper map size
        world_y = MapUtilities.WrapNumber(world_y, worldMap.worldHeight);
        world_x = MapUtilities.WrapNumber(world_x, worldMap.worldWidth);
        //**** END MODIFICATION

        for (int x = first_x; x != end_x; x += x_inc) {
            for (int y = first_y; y != end_y; y += y_inc) {
                GameTile gt = map.GetItemAt(x, y);
                gt.EndTransit();
                GameTile targetTile = GetTargetTile(x, y, movementDirection);
                gt.transitoryPosition = gt.fixedPosition;
                gt.transitoryNormal = gt.fixedNormal;

                if (targetTile == null) {

                    if (gt.HasBoundObject()) {
                        gt.ClearBorderObject();
                    }
                    ColorTracker.Instance.RemoveOnScreenColor(GetGameColorAt(x, y));
                    gt.UnlinkObject();
                    gt.ClearScenery(true);

                    
                }
                else {
                    List<TileBoundObject> sceneries = gt.GetAllScenery();
                    if (sceneries.Count > 0) {
                        //Only thing to do here is directly unbind the objects from the tile
                        //We'll handle the parenting later so that we don't have to deal with
                        //the object actually rendering the object's near clip
                        gt.UnbindScenery();
                        targetTile.AddScenery(sceneries);
                        gt.ClearScenery(false);
                    }

                    // We don't want to rebind the player, since this will cause everything
                    // to be rendered around the player.
                    if (x == centre_x && y == centre_y) {
                        continue;
                    }
                    if (gt.HasBoundObject()) {
                        gt.SetObjectPosition(targetTile.position, targetTile.normal);
                        TileBoundObject obj = gt.GetBoundObject();
                        gt.UnbindObject();
                        SetBoundObjectAt(targetTile.x, targetTile.y, obj, false);
                    }

                }
            }
        }
        SetBoundObjectAt(centre_x, centre_y, player);

        SetCurrentFocalPoint(world_x, world_y, movementDirection);

        //**** MODIFICATION
        //• Made mainTexture movement conditonal on quality level
        //**** END MODIFICATION
        material.mainTextureOffset = Vector2.zero;
        if (PlatformOptimizer.GetCurrentQualityLevel() == PlatformOptimizer.QualityLevel.Low) {
            material.SetTextureOffset("_Alpha", Vector2.zero);
        }
        else {
            material.SetTextureOffset("_BumpMap", Vector2.zero);
        }
        StorageMap.SaveEntryFor(this);
        this.movementDirection = Vector2.zero;
    }

    public GameTile GetTileAt(int x, int y) {
        //Check we're not at y edges
        if (!GameCoordinatesAreValid(x, y)) {
            return null;
        }
        return map.GetItemAt(x, y);
    }

    public void ProcessTimeChange() {
    }

    private void SetCurrentFocalPoint(int x, int y) {
        world_x = x;
        world_y = y;

        PaintMap(0, 0, map.width - 1, map.height - 1);

        if (player == null) {
            Debug.Log("Player is null!");
            TileBoundObject playerObject = WorldDictionary.GetInstance ().GetSpawnForType (WorldDictionary.EntryType.Player, 0f);
            SetBoundObjectAt(centre_x, centre_y, playerObject);
            PaintMap(0, 0, map.width - 1, map.height - 1);
        }
        Color current = GetWorldColorAt(x, y);
        weatherSystem.ProcessColor(current, meshTransform); //**** MODIFICATION
        audioManager.ProcessGroundColor(current);
    }

    private void SetCurrentFocalPoint(int x, int y, Vector2 movementDirection) {
        world_x = x;
        world_y = y;

        int start_x = 0;
        int start_y = 0;
        int end_x = 0;
        int end_y = 0;

        if (movementDirection.x > 0) {
            start_x = mapWidth - 1;
            end_x = mapWidth - 1;
            start_y = 0;
            end_y = mapHeight - 1;
            //Right column
        }
        else if (movementDirection.x < 0) {
            start_x = 0;
            end_x = 0;
            start_y = 0;
            end_y = mapHeight - 1;
            //Left column
        }
        else if (movementDirection.y > 0) {
            start_x = 0;
            end_x = mapWidth - 1;
            start_y = mapHeight - 1;
            end_y = mapHeight - 1;
            //Top row
        }
        else if (movementDirection.y < 0) {
            start_x = 0;
            end_x = mapWidth - 1;
            start_y = 0;
            end_y = 0;
            //Bottom row
        }

        PaintMap(start_x, start_y, end_x, end_y);
        Color current = GetWorldColorAt(x, y);
        weatherSystem.ProcessColor(current, meshTransform); //**** MODIFICATION
        audioManager.ProcessGroundColor(current);
    }

    public bool SetBoundObjectAt(int g_x, int g_y, TileBoundObject tbo) {
        return SetBoundObjectAt(g_x, g_y, tbo, true);
    }

    //**** MODIFICATION
    //• TileBoundObject sets it's position internally in BindToTransform, so no need to do it here
    //**** END MODIFICATION
    public bool SetBoundObjectAt(int g_x, int g_y, TileBoundObject tbo, bool save) {
        if (!GameCoordinatesAreValid(g_x, g_y)) {
            return false;
        }
        int world_x, world_y;
        MapToWorldCoordinates(g_x, g_y, out world_x, out world_y);

        WorldNode node = null;
        Vector2 coord = new Vector2(world_x, world_y);

        if (worldNodes.ContainsKey(coord)) {
            node = worldNodes[coord];
        }
        else {
            node = worldMap.GetNodeAt(world_x, world_y);
            worldNodes.Add(coord, node);
        }

        node.boundObject = tbo;

        GameTile gt = GetTileAt(g_x, g_y);
        if (gt != null) {
            if (tbo == null) {
                gt.UnbindObject();
            }
            else {
                return gt.BindObject(tbo, save);
            }
        }
        else {
            return false;
        }
        return true;
    }
    //**** END MODIFICATION


    private void PaintMap(int start_x, int start_y, int end_x, int end_y) {

        int world_x;
        int world_y;

        for (int x = 0; x < mapWidth; x++) {
            for (int y = 0; y <= mapHeight; y++) {

                MapToWorldCoordinates(x, y, out world_x, out world_y);
                Color color = Color.white;
                WorldNode node = null;
                Vector2 coord = new Vector2(world_x, world_y);

                if (!worldNodes.ContainsKey(coord)) {
                    node = worldMap.GetNodeAt(world_x, world_y);
                    worldNodes.Add(coord, node);
                }
                else {
                    node = worldNodes[coord];
                }
                color = node.color;
                int true_idx = y * groundTexture.width + x;
                newColors[true_idx] = color;
            }
        }
        groundTexture.SetPixels(0, 0, groundTexture.width, groundTexture.height, newColors);
        groundTexture.Apply();

        //**** MODIFICATION
        //• No longer repositions the sub map object here, instead we set positions as we bind them to the map (doesn't matter which map we're on)
        //**** END MODIFICATION

        for (int x = start_x; x <= end_x; x++) {
            for (int y = start_y; y <= end_y; y++) {
                GameTile gt = GetTileAt(x, y);
                MapToWorldCoordinates(x, y, out world_x, out world_y);

                WorldNode node = worldNodes[new Vector2(world_x, world_y)];
                worldMap.BandaidNode(node);

                ColorTracker.Instance.AddOnScreenColor(node.color);

                if (!gt.HasScenery(typeof(Plant)) && !gt.HasScenery(typeof(DiamondNode))) {
                    if (CanPlaceSceneryAt(node)) {
                        AddSceneryAt(x, y, plantID);
                    }
                }

                if (node.HasSpawnableObject()) {
                    TileBoundObject obj = WorldDictionary.GetInstance().GetObjectForID(node.boundObjectIndex, x, y);
                    if (obj != null) {

                        //**** MODIFICATION
                        //• Need to figure out a better way to assign fire object, for now just check to see if we have one
                        if (obj is PlayerObject && player == null) {
							player = obj as PlayerObject;

                        }
                        //**** END MODIFICATION

                        gt.worldColor = groundTexture.GetPixel(x, y);
                        //**** MODIFICATION
                        //• Added additional worldMap parameter
                        obj.AddToWorld(this, worldMap, node.boundObjectIndex, world_x, world_y);
                        gt.BindObject(obj, false);
                        node.boundObject = obj;
                        //**** END MODIFICATION
                    }
                }

            }
        }

        //Clear out null entried in case we're over 48h on the same world
        //This wont happen under normal gameplay, b/c the only way it could happen is if we wrapped too far
        //This will be more useful in debug or other play modes, where time progression is sped up
        foreach (Vector2 key in new List<Vector2>(worldNodes.Keys)) {
            if (worldNodes[key] == null) {
                worldNodes.Remove(key);
            }
        }
    }

    /// <summary>
    /// Determines whether this instance is tile occupied at the specified (x, y). This
    /// is a view at the game space, not the world space
    /// </summary>
    /// <returns><c>true</c> if this instance is tile occupied at the specified x y; otherwise, <c>false</c>.</returns>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public bool IsTileOccupied(int x, int y) {
        GameTile gt = GetTileAt(x, y);
        if (gt == null || gt.IsOccupied()) {
            return true;
        }
        return false;
    }

    public void WorldToMapCoordinates(int world_x, int world_y, out int map_x, out int map_y) {
        int dif_x = Mathf.Abs(world_x - this.world_x);
        int halfWorldWidth = (int)(worldMap.worldWidth * 0.5f);
        if (dif_x > halfWorldWidth) {
            if (world_x > this.world_x) {
                dif_x = -(worldMap.worldWidth - world_x + this.world_x);
            }
            else {
                dif_x = worldMap.worldWidth - this.world_x + world_x;
            }
        }
        else {
            dif_x = world_x - this.world_x;
        }

        map_x = centre_x + dif_x;

        int dif_y = Mathf.Abs(world_y - this.world_y);
        int halfWorldHeight = (int)(worldMap.worldHeight * 0.5f);
        if (dif_y > halfWorldHeight) {
            if (world_y > this.world_y) {
                dif_y = -(worldMap.worldHeight - world_y + this.world_y);
            }
            else {
                dif_y = worldMap.worldHeight - this.world_y + world_y;
            }
        }
        else {
            dif_y = world_y - this.world_y;
        }

        map_y = centre_y + dif_y;
    }

    public void MapToWorldCoordinates(int map_x, int map_y, out int world_x, out int world_y) {
        int dif_x = map_x - centre_x;
        world_x = this.world_x + dif_x;

        int dif_y = map_y - centre_y;
        world_y = this.world_y + dif_y;


        world_x = MapUtilities.WrapNumber(world_x, worldMap.worldWidth);
        world_y = MapUtilities.WrapNumber(world_y, worldMap.worldHeight);
    }

    /// <summary>
    /// Returns whether a tile at (x,y) in game space can be moved onto
    /// </summary>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    /// <param name="requestingObject">Requesting object.</param>
    public bool CanMoveTo(int x, int y, TileBoundObject requestingObject) {
        //Check if we're trying to move on the centre (aka the player tile)
        if (x == centre_x && y == centre_y) {
            return false;
        }

        //Make sure we're not out of our texture bounds
        if (!GameCoordinatesAreValid(x, y)) {
            return false;
        }

        GameTile gt = GetTileAt(x, y);
        if (!gt.IsOccupied()) {
            return true;
        }

        if (gt.IsReserved()) {
            return false;
        }

        if (gt.HasBoundObject()) {
            TileBoundObject obj = gt.GetActiveObject();
            return requestingObject.CanMoveOnto(obj);
        }

        return false;
    }

    public bool GameCoordinatesAreValid(int x, int y) {
        if (x < 0 || x >= mapWidth) {
            return false;
        }

        if (y < 0 || y >= mapHeight) {
            return false;
        }

        return true;
    }

    private void InitializeMapDimensions() {
        upperLeft = gameCamera.ScreenToWorldPoint(new Vector3(0f, Screen.height, worldDepth));
        upperRight = gameCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, worldDepth));
        lowerRight = gameCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0f, worldDepth));
        lowerLeft = gameCamera.ScreenToWorldPoint(new Vector3(0f, 0f, worldDepth));

        //Normalize vectors (even though they may already be normalized)
        Vector3 lrVec = (transform.position - lowerRight).normalized;
        Vector3 llVec = (transform.position - lowerLeft).normalized;

        //Convert our lower left & right screen positions to represent depth, since we want to fix them from the camera's perspective and not simply XZ plane
        float diff = upperLeft.y / llVec.y;
        llVec = llVec * diff;
        lowerLeft = lowerLeft - llVec;

        float diff2 = upperRight.y / lrVec.y;
        lrVec = lrVec * diff2;
        lowerRight = lowerRight - lrVec;

        //Difference in dimensions strictly from the floor map

        //**** MODIFICATION
        //• Use X & Z offsets instead of X & Y offsets for the screen distance since we're viewing our game from an isometric top down view where screen X & Z are our game X & Y
        float diff_x = Mathf.Abs(upperRight.x - upperLeft.x);
        float diff_z = Mathf.Abs(upperLeft.z - lowerRight.z);
        //**** END MODIFICATION

        //We need a few extra tiles on the top & right sides the map to (essentially) hide where we wrap around
        //And thanks to shitty floats we need to do it on the bottom & left as well
        int x = (int)(diff_x / tileSize) + widthBuffer;
        int y = (int)(diff_z / tileSize) + heightBuffer;

        //Our map dimensions need to be ODD otherwise the indexing won't work out
        if (x % 2 == 0) {
            x++;
        }
        if (y % 2 == 0) {
            y++;
        }
        mapWidth = x;
        mapHeight = y;

        diff_x = tileSize * x;
        //**** MODIFICATION
        //• World height is redundant to WorldDimensions, but currently world height is falling out of sync because of diff_2 overscan
        diff_z = tileSize * y;
        //**** END MODIFICATION

        map = new IndexedMultiArray<GameTile>(mapWidth, mapHeight);
        float map_x_offset = diff_x * 0.5f;

        //**** MODIFICATION
        //• World height is redundant to WorldDimensions, but currently world height is falling out of sync because of diff_2 overscan
        float map_z_offset = diff_z * 0.5f;
        //**** END MODIFICATION

        //**** MODIFICATION
        //Because of the difference in how we calculate player movements (from the centre, outwards) and map movement based
        //on the player's position, we more or less have to use this weird system to "lock" the center position of the player
        //Seems to only really be optimizable at the moment by using odd numbers
        centre = new Vector3(Mathf.Lerp(upperLeft.x, upperRight.x, 0.5f), upperLeft.y, Mathf.Lerp(upperLeft.z, lowerLeft.z, 0.5f));
        //**** END MODIFICATION

        for (int v = 0; v < mapWidth; v++) {
            float pos_x = v * tileSize - map_x_offset + 0.5f * tileSize;

            for (int w = 0; w < mapHeight; w++) {
                float pos_z = w * tileSize - map_z_offset + 0.5f * tileSize;
                Vector3 position = new Vector3(pos_x, 0f, pos_z);
                position += centre;

                map.SetItemAt(v, w, new GameTile(position, v, w));
            }
        }
    }


    //**** MODIFICATION
    //• Changed the generate map code so that it an actual square instead of a rectangle since 1024x576 is not equal in that dimension.
    //• Now it takes our maximum ground plane size and rounds up it's nearest power of two and uses THAT as our texture dimensions, which will never be
    //• smaller than we need.
    //**** END MODIFICATION

    private void GenerateMap() {
        int max = mapWidth;
        if (mapHeight > mapWidth) {
            max = mapHeight;
        }

        int nearestPow = MapUtilities.GetNearestPowerOfTwo(max);
        groundTexture = new Texture2D(nearestPow, nearestPow, TextureFormat.RGB24, false);
        if (PlatformOptimizer.GetCurrentQualityLevel() == PlatformOptimizer.QualityLevel.Low) {
            material.SetTextureScale("_Alpha", new Vector2(nearestPow, nearestPow));
        }
        else {
            material.SetTextureScale("_BumpMap", new Vector2(nearestPow, nearestPow));
        }

        groundTexture.filterMode = FilterMode.Point;


        //**** MODIFICATION
        //• Code to generate a simple quad with UV mapping over it
        //• VERY basic cube making, but works well enough for our purposes

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> triangles = new List<int>();

        float halfTile = tileSize * 0.5f;

        float x_uvInterval = 1f / nearestPow;
        float y_uvInterval = 1f / nearestPow;

        meshObject = new GameObject("Mesh Object");
        meshObject.layer = 10;
        meshTransform = meshObject.transform;
        meshTransform.position = centre;

        Vector3 uLeft = map.GetItemAt(0, 0).position;
        uLeft.x -= halfTile;
        uLeft.z -= halfTile;

        for (int x = 0; x < map.width; x++) {
            for (int y = 0; y < map.height; y++) {
                AddCubeTo(x, y, vertices, uvs, triangles, new Vector3(uLeft.x + x * tileSize - halfTile, centre.y, uLeft.z + y * tileSize - halfTile), halfTile, x_uvInterval, y_uvInterval);
            }
        }

        CreateMesh(vertices, uvs, triangles);
    }

    public GameObject GetMeshObject() {
        return meshObject;
    }

    private void CreateMesh(List<Vector3> vertices, List<Vector2> uvs, List<int> triangles) {
        mesh = new Mesh();

        meshRenderer = meshObject.AddComponent<MeshRenderer>();
        meshRenderer.castShadows = false;
        meshRenderer.receiveShadows = false;

        meshRenderer.material = material;

        meshFilter = meshObject.AddComponent<MeshFilter>();
        meshFilter.mesh = mesh;

        meshObject.tag = "Warpmesh";

        mesh.vertices = vertices.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        TangentSolver.calculateMeshTangents(mesh);

        material.mainTexture = groundTexture;

        //**** MODIFICATION
        //• Generate a static collider for the mesh so we can anchor our player to its location
        MeshCollider col = meshObject.AddComponent<MeshCollider>();
        col.sharedMesh = mesh;

        Ray ray = gameCamera.ScreenPointToRay(new Vector3(0.5f * Screen.width, 0.5f * Screen.height, 0f));
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit)) {
            float width = mapWidth * tileSize;
            float height = mapHeight * tileSize;

            float xCheck = 0.5f * width;
            float yCheck = 0.5f * height;

            Vector3 hitLoc = meshObject.transform.InverseTransformPoint(hit.point);
            float offsetZ = hitLoc.z / tileSize;
            float offsetX = xCheck;


            float offsetY = yCheck;
            offsetX /= tileSize;
            offsetY /= tileSize;

            centre_x = (int)offsetX;
            centre_y = (int)(offsetY) + (int)offsetZ;
        }
        else {
            centre_x = (int)(mapWidth * 0.5f);
            centre_y = (int)(mapHeight * 0.5f);
        }
    }

    private void AddCubeTo(int x, int y, List<Vector3> vertices, List<Vector2> uvs, List<int> triangles, Vector3 position, float halfTile, float x_uvInterval, float y_uvInterval) {
        int topLeftIdx = -1;
        int topRightIdx = -1;
        int bottomLeftIdx = -1;
        int bottomRightIdx = -1;

        Vector3 topLeft = meshObject.transform.InverseTransformPoint(new Vector3(position.x - halfTile, position.y, position.z - halfTile));
        Vector3 bottomLeft = meshObject.transform.InverseTransformPoint(new Vector3(position.x - halfTile, position.y, position.z + halfTile));
        Vector3 topRight = meshObject.transform.InverseTransformPoint(new Vector3(position.x + halfTile, position.y, position.z - halfTile));
        Vector3 bottomRight = meshObject.transform.InverseTransformPoint(new Vector3(position.x + halfTile, position.y, position.z + halfTile));

        Vector2 topLeftUV = new Vector2((x - 1) * x_uvInterval, (y - 1) * y_uvInterval);
        Vector2 topRightUV = new Vector2(x * x_uvInterval, (y - 1) * y_uvInterval);
        Vector2 bottomLeftUV = new Vector2((x - 1) * x_uvInterval, y * y_uvInterval);
        Vector2 bottomRightUV = new Vector2(x * x_uvInterval, y * y_uvInterval);

        topLeftIdx = AddToVertices(topLeft, topLeftUV, vertices, uvs);
        topRightIdx = AddToVertices(topRight, topRightUV, vertices, uvs);
        bottomLeftIdx = AddToVertices(bottomLeft, bottomLeftUV, vertices, uvs);
        bottomRightIdx = AddToVertices(bottomRight, bottomRightUV, vertices, uvs);

        triangles.Add(bottomLeftIdx);
        triangles.Add(bottomRightIdx);
        triangles.Add(topLeftIdx);


        triangles.Add(bottomRightIdx);
        triangles.Add(topRightIdx);
        triangles.Add(topLeftIdx);
    }
    private int AddToVertices(Vector3 pos, Vector2 uv, List<Vector3> vertices, List<Vector2> uvs) {
        if (vertices.Contains(pos)) {
            return vertices.IndexOf(pos);
        }

        vertices.Add(pos);
        uvs.Add(uv);
        return vertices.Count - 1;

    }
    //**** END MODIFICATION

    public GameTile GetAdjacentTile(int g_x, int g_y, Type boundObjectType) {
        for (int x = g_x - 1; x <= g_x + 1; x++) {
            for (int y = g_y - 1; y <= g_y + 1; y++) {
                if (x != g_x && y != g_y) {
                    continue;
                }
                if (x == g_x && y == g_y) {
                    continue;
                }
                GameTile tile = GetTileAt(x, y);
                if (tile != null && tile.HasBoundObject() && tile.GetBoundObject().GetType() == boundObjectType) {
                    return tile;
                }
            }   
        }
        return null;
    }

    /// <summary>
    /// Gets a random game tile that has a bound object with the given type.
    /// Returns null if no GameTiles exist with a bound object of the supplied type.
    /// </summary>
    /// <returns>The random game tile for object.</returns>
    /// <param name="boundObjectType">Bound object type.</param>
    public GameTile GetRandomGameTile(Type boundObjectType) {
        List<GameTile> validTiles = new List<GameTile>();
        for (int x = 0; x < mapWidth; x++) {
            for (int y = 0; y < mapHeight; y++) {
                GameTile tile = GetTileAt(x, y);
                if (tile != null && tile.HasBoundObject() && tile.GetBoundObject().GetType() == boundObjectType) {
                    validTiles.Add(tile);
                }
            }
        }
        if (validTiles.Count == 0) {
            return null;
        }
        return validTiles[UnityEngine.Random.Range(0, validTiles.Count)];
    }

    /// <summary>
    /// Gets random game tile coordinates.
    /// </summary>
    public void GetRandomGameTile(out int x, out int y) {
        x = UnityEngine.Random.Range(0, mapWidth);
        y = UnityEngine.Random.Range(0, mapHeight);
    }

    public int GetMapWidth() {
        return mapWidth;
    }

    public int GetMapHeight() {
        return mapHeight;
    }

    //Implemented from IPathMap
    public bool IsWalkable(int x, int y, int z, IPathingEntity entityType) {
        if (!GameCoordinatesAreValid(x, y)) {
            return false;
        }

        GameTile tile = GetTileAt(x, y);
        if (tile == null) {
            return false;
        }
        return !tile.IsOccupied();
    }

    //**** MODIFICATION
    //• OnDrawGizmos for debug
    void OnDrawGizmos() {
        if (!Application.isPlaying) {
            return;
        }

        for (int x = 0; x < mapWidth; x++) {
            for (int y = 0; y < mapHeight; y++) {
                GameTile gt = map.GetItemAt(x, y);

                Gizmos.color = Color.yellow;
                int world_x, world_y;
                MapToWorldCoordinates(x, y, out world_x, out world_y);
                WorldNode node = worldMap.GetNodeAt(world_x, world_y);
                Gizmos.DrawRay(gt.position, gt.normal);
                if (node.canSpawnCritter) {
                    Gizmos.color = Color.white;
                    Gizmos.DrawWireCube(gt.position, new Vector3(1f, 1f, 1f));
                }
                else if (node.buriedObject != -1) {
                    Gizmos.color = Color.magenta;
                    Gizmos.DrawWireCube(gt.position, new Vector3(1f, 1f, 1f));
                }
                else if (gt.HasScenery(typeof(Plant))) {
                    Gizmos.color = Color.cyan;
                    Gizmos.DrawWireCube(gt.position, new Vector3(1f, 1f, 1f));
                }
                else if (gt.IsReserved()) {
                    Gizmos.color = Color.red;
                    Gizmos.DrawWireCube(gt.position, new Vector3(1f, 1f, 1f));
                }
                else if (gt.HasLinkedObject()) {
                    Gizmos.color = Color.blue;
                    Gizmos.DrawWireCube(gt.position, new Vector3(1f, 1f, 1f));
                }
                else if (gt.IsOccupied()) {
                    Gizmos.color = Color.green;
                    Gizmos.DrawWireCube(gt.position, new Vector3(1f, 1f, 1f));
                }
            }
        }
    }

    //**** END MODIFICATION

    #region Begin ISaveable Implementation
    public string GetKey() {
        return "CS";
    }

    public void FromSaveString(string saveString) {
        string[] saveData = saveString.Split(',');

        if (!int.TryParse(saveData[0], out world_x)) {
            world_x = 0;
            world_y = 0;
            Debug.Log("Could not initialize game map from: " + saveString);
            SetCurrentFocalPoint(world_x, world_y);
            return;
        }
        if (!int.TryParse(saveData[1], out world_y)) {
            world_x = 0;
            world_y = 0;
            Debug.Log("Could not initialize game map from: " + saveString);
            SetCurrentFocalPoint(world_x, world_y);
            return;
        }
        if (saveData.Length == 6) {

            int p_fire = 0;
            int p_red = 0;
            int p_yellow = 0;
            int p_blue = 0;

            int.TryParse(saveData[2], out p_fire);
            int.TryParse(saveData[3], out p_red);
            int.TryParse(saveData[4], out p_yellow);
            int.TryParse(saveData[5], out p_blue);

            hasFire = MapUtilities.IntToBool(p_fire);
            hasRed = MapUtilities.IntToBool(p_red);
            hasYellow = MapUtilities.IntToBool(p_yellow);
            hasBlue = MapUtilities.IntToBool(p_blue);
        }
        else {
            Debug.LogError("Coordinate length is not 6! - " + saveString);
        }

        Debug.LogError("Before setting focal point: " + hasRed + " - " + hasFire + " - " + hasYellow + " - " + hasBlue);
        SetCurrentFocalPoint(world_x, world_y);
    }

    public bool HasDecryptedHistory() {
        return PlayerStatistics.GetInstance().GetValue("DEC") == 1f;
    }

    public void SetDecryptedHistory() {
        PlayerStatistics.GetInstance().SetValue("DEC", 1f);
    }

    public string ToSaveString() {
        return world_x + "," + world_y + "," + GetPlayerSaveString();
    }

    private string GetPlayerSaveString() {
        return MapUtilities.BoolToInt(player.HasFire()) + "," + MapUtilities.BoolToInt(player.HasRed()) + "," + MapUtilities.BoolToInt(player.HasYellow()) + "," + MapUtilities.BoolToInt(player.HasBlue());
    }

    public bool IsSaveable() {
        return true;
    }
    #endregion

    public static void ClearInstance() {
        instance = null;
    }

    public static GameMap GetInstance() {
        if (instance == null) {
            instance = FindObjectOfType(typeof(GameMap)) as GameMap;
        }
        return instance;
    }

    public bool HasExistingWorld() {
        return StorageMap.HasEntryFor(this);
    }

    #region VariableQualityObject
    public override void OnInitializeToQuality(PlatformOptimizer.QualityLevel qualityLevel) {
        if (qualityLevel == PlatformOptimizer.QualityLevel.Low) {
            worldDepth = lowQuality_worldDepth;
            widthBuffer = lowQuality_widthBuffer;
            heightBuffer = lowQuality_heightBuffer;
            material = lowQuality_material;
        }
        else {
            worldDepth = highQuality_worldDepth;
            widthBuffer = highQuality_widthBuffer;
            heightBuffer = highQuality_heightBuffer;
            material = highQuality_material;
        }

        if (qualityLevel == PlatformOptimizer.QualityLevel.High) {
            return;
        }

        ToggleRealtimeShadows(false);
    }

    public void ToggleRealtimeShadows(bool shadowsOn) {
        Light[] lights = FindObjectsOfType(typeof(Light)) as Light[];
        foreach (Light light in lights) {
            if (shadowsOn == false) {
                light.shadows = LightShadows.None;
            }
            else {
                light.shadows = LightShadows.Soft;
            }
        }
    }

    public override void OnQualityLevelChanged(PlatformOptimizer.QualityLevel qualityLevel) {

        if (qualityLevel != PlatformOptimizer.QualityLevel.High) {
            ToggleRealtimeShadows(false);
        }

        if (groundTexture == null) {
            return;
        }

        Vector2 currentOffset = Vector2.zero;
        if (material == lowQuality_material) {
            currentOffset = material.GetTextureOffset("_Alpha");
        }
        else {
            currentOffset = material.GetTextureOffset("_BumpMap");
        }

        if (qualityLevel == PlatformOptimizer.QualityLevel.Low) {
            material = lowQuality_material;
            material.SetTextureScale("_Alpha", new Vector2(groundTexture.width, groundTexture.height));
            material.SetTextureOffset("_Alpha", currentOffset);
        }
        else {
            material = highQuality_material;
            material.SetTextureScale("_BumpMap", new Vector2(groundTexture.width, groundTexture.height));
            material.SetTextureOffset("_BumpMap", currentOffset);
        }
        material.mainTexture = groundTexture;
        meshRenderer.material = material;
    }
    #endregion
}
