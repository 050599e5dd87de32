/*
 * The game's scene, built in code as the Unity editor's scene file would hold it: the main camera
 * (with its shake animation and rumble sound, and the sky plane), the controller object with the
 * game's managers, the interface hubs, the opening cinematic, the sky's transition manager and the
 * inactive templates that the world dictionary copies. Settings are plain; art is blank (renderers
 * with empty materials, animation clips that only have a length).
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the whole scene in code. Each root object is made inactive, filled with components and
/// field values, and switched on together at the end of Build, so no root becomes active while its
/// fields are still unset.
/// </summary>
public static class Scene {
	/// <summary>
	/// These ids are the keys of the world dictionary entries made in BuildTemplates. PlantID also
	/// goes to the map, and the four pickup ids also go to the world's pickup mappings, so an id
	/// changed here changes it everywhere it is used.
	/// </summary>
	public const int PlayerID = 0, TreeID = 1, RockID = 2, CritterID = 3, PlantID = 16, FireNodeID = 37;
	public const int FirePickupID = 20, RedPickupID = 21, YellowPickupID = 22, BluePickupID = 23;

	/// <summary>
	/// Program calls Build at start and also hands it to EngineHost as the scene loader. Each run
	/// makes a fresh set of objects and replaces the static Bark material.
	/// </summary>
	public static void Build() {
		// The templates root is not in the activation list at the end, so it and every template
		// under it stay inactive; the world dictionary works from these templates.
		GameObject templates = Inactive("Templates");
		// Bark must exist before the first Colorable call (the sky, below) and before the platform
		// optimizer's mapping, which uses it as the master material.
		Bark = new Material { name = "Bark" };
		// The sun needs no fields, so it is created active at once.
		new GameObject("Sun").AddComponent<Light>();

		GameObject cameraObject = Inactive("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.position = new Vector3(0f, 10f, -6f);
		cameraObject.transform.rotation = Quaternion.Euler(60f, 0f, 0f);
		cameraObject.AddComponent<Camera>();
		Animation shake = cameraObject.AddComponent<Animation>();
		// The shake clip is one second long and is set as the animation's default clip.
		shake.clip = AddClip(shake, "Shake", 1f);
		cameraObject.AddComponent<AudioSource>();
		cameraObject.AddComponent<Pixelate>().newWidth = 128;
		cameraObject.AddComponent<MakeCameraOblique>().vertObl = 0.1f;
		// The three-part sky is a child of the camera, and this same ColorableEntity is given to
		// both the transition manager and the game controller.
		ColorableEntity sky = Colorable(Child(cameraObject, "Sky"), 3);

		GameObject ui = Inactive("UI");
		CaS_UILayout layout = ui.AddComponent<CaS_UILayout>();
		// Each hub is a child of the UI root with a UIElement; the layout reads these fields when
		// it is initialized.
		layout.initializationHub = Hub(ui, "Init");
		layout.titleHub = Hub(ui, "Title");
		FrameAnimation titleSheet = layout.titleHub.gameObject.AddComponent<FrameAnimation>();
		titleSheet.targetMaterial = new Material { name = "Title Sheet" };
		titleSheet.frameCount = 8;
		titleSheet.offsetRate = new Vector2(0.25f, 0.5f);
		layout.inputHelpHub = Hub(ui, "InputHelp");
		layout.welcomeHub = Hub(ui, "Welcome");
		// Only the welcome and achievement hubs take input, so only they can catch a click through
		// the layout's ProcessInput.
		layout.welcomeHub.takesInput = true;
		layout.welcomeHub.screenRect = new Rect(312f, 400f, 400f, 100f);
		layout.welcomeHub.displayTime = 5f;
		layout.gameOverHub = Hub(ui, "GameOver");
		layout.achievementHub = Hub(ui, "Achievements");
		layout.achievementHub.takesInput = true;
		layout.achievementHub.screenRect = new Rect(212f, 88f, 600f, 400f);
		layout.mapIndicator = Hub(ui, "MapIndicator");
		layout.cinematicHub = Hub(ui, "CinematicBars");

		GameObject cinematicObject = Inactive("Opening Cinematic");
		// The opening cinematic lasts two seconds and is handed to the game controller as
		// openingCinematic.
		Cinematic opening = cinematicObject.AddComponent<Cinematic>();
		opening.duration = 2f;

		GameObject transitionObject = Inactive("Sky Transitions");
		TransitionManager transitions = transitionObject.AddComponent<TransitionManager>();
		transitions.targetColorable = sky;
		transitions.timeToTransition = 2f;

		GameObject controllerObject = Inactive("Controller");
		// Maps the Bark master material to its low, medium and high variants.
		controllerObject.AddComponent<PlatformOptimizer>().qualityMapping = new[] { new PlatformOptimizer.MaterialQualityMapping {
			masterMaterial = Bark, lowQualityMaterial = new Material { name = "Bark Low" },
			mediumQualityMaterial = new Material { name = "Bark Medium" }, highQualityMaterial = new Material { name = "Bark High" } } };
		controllerObject.AddComponent<CaS_AudioManager>();
		// The audio manager keys its sources by object name, so these child names are the sound
		// keys. The three note names must match the lyre's noteSounds.
		foreach (string sound in new[] { "Fire", "Note_Yellow", "Note_Red", "Note_Blue" }) {
			Child(controllerObject, sound).AddComponent<AudioSource>();
		}
		// Makes one Grey_ and one Color_ source for each TimeOfDay value, which are the ambience
		// names the audio manager builds from the ground colour and the time of day.
		foreach (TimeOfDay time in Enum.GetValues(typeof(TimeOfDay))) {
			Child(controllerObject, "Grey_" + time).AddComponent<AudioSource>();
			Child(controllerObject, "Color_" + time).AddComponent<AudioSource>();
		}
		controllerObject.AddComponent<TimeSystem>();
		controllerObject.AddComponent<WorldSpindle>().radius = 20f;
		controllerObject.AddComponent<WWWRequestHandler>().requestURL = "http://127.0.0.1:8080/";
		DialogueManager dialogue = controllerObject.AddComponent<DialogueManager>();
		// All three lines use the key "Tree", which the tree template asks for through
		// objectNameKeys. The name is picked from these three.
		dialogue.lines = new[] { Line("Tree", "Old Oak"), Line("Tree", "Tall Pine"), Line("Tree", "Weeping Willow") };
		SequentialInput lyre = controllerObject.AddComponent<SequentialInput>();
		lyre.noteSounds = new[] { "Note_Yellow", "Note_Red", "Note_Blue" };
		WeatherController weather = controllerObject.AddComponent<WeatherController>();
		// Only the first entry, the grey fog, is greyscale-only; the rain uses RainBlue and the
		// hills a green.
		weather.weatherTypes = new[] { Weather(Color.grey, true, FogEffect(templates)), Weather(RainBlue, false, RainEffect(templates)),
			Weather(new Color(0.2f, 0.8f, 0.2f), false, HillsEffect(templates)) };
		weather.equalityThreshold = 0.25f;

		WorldMap world = controllerObject.AddComponent<WorldMap>();
		// The world is 64 by 64 nodes; the four colour points all lie inside it.
		world.worldWidth = 64;
		world.worldHeight = 64;
		world.firePoint = new Vector2(2f, 0f);
		world.redPoint = new Vector2(0f, 4f);
		world.yellowPoint = new Vector2(6f, 3f);
		world.bluePoint = new Vector2(61f, 2f);
		// World_Color is mapped to -1, an id that no dictionary entry has; the other four map to
		// the pickup ids.
		world.pickupMappings = new[] { Mapping(PickupType.World_Color, -1), Mapping(PickupType.Fire, FirePickupID),
			Mapping(PickupType.Red, RedPickupID), Mapping(PickupType.Yellow, YellowPickupID), Mapping(PickupType.Blue, BluePickupID) };
		world.sceneryIDs = new[] { TreeID, RockID };
		// A fixed seed gives the same world on every fresh start.
		world.seed = 1;

		WorldDictionary dictionary = controllerObject.AddComponent<WorldDictionary>();
		dictionary.entries = BuildTemplates(templates, lyre);

		GameMap map = controllerObject.AddComponent<GameMap>();
		map.tileSize = 1f;
		// The high- and low-quality settings are given the same values, so the quality level
		// changes only the ground material.
		map.highQuality_worldDepth = map.lowQuality_worldDepth = 11.5f;
		map.highQuality_widthBuffer = map.lowQuality_widthBuffer = 2;
		map.highQuality_heightBuffer = map.lowQuality_heightBuffer = 2;
		map.highQuality_material = new Material { name = "Ground High" };
		map.lowQuality_material = new Material { name = "Ground Low" };
		// A straight curve from (0,0) to (1,1): input and output are equal at every point.
		map.colorCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		map.plantID = PlantID;

		GameController game = controllerObject.AddComponent<GameController>();
		game.skyPlane = sky;
		game.skyOffset = 5f;
		game.openingCinematic = opening;

		// Templates is left out of this list, so only these five roots become active.
		foreach (GameObject root in new[] { cameraObject, ui, cinematicObject, transitionObject, controllerObject }) {
			root.SetActive(true);
		}
	}

	/// <summary>
	/// Shared material for every colourable part; reassigned on each Build.
	/// </summary>
	static Material Bark;
	/// <summary>
	/// Used for both the rain weather colour and the player's projectile material.
	/// </summary>
	public static readonly Color RainBlue = new Color(0.2f, 0.3f, 0.9f);

	/// <summary>
	/// Makes each template under the templates root and returns the dictionary entries that pair an
	/// id and an entry type with that template.
	/// </summary>
	static WorldDictionary.DictionaryEntry[] BuildTemplates(GameObject templates, SequentialInput lyre) {
		PlayerObject player = Template<PlayerObject>(templates, "Player");
		player.walkSpeed = 0.4f;
		player.lyreInput = lyre;
		// The player, plant and fire node templates are marked not saveable; the trees and rocks
		// keep the default.
		player.saveable = false;
		player._shadowNormal = Child(player.gameObject, "Shadow Normal").transform;
		GameObject projectiles = Child(player.gameObject, "Projectiles");
		// The projectile emitter sits one unit above the player, turned 90 degrees about x.
		projectiles.transform.localPosition = new Vector3(0f, 1f, 0f);
		projectiles.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		ParticleSystem shots = projectiles.AddComponent<ParticleSystem>();
		shots.emissionRate = 10f;
		shots.startLifetime = 1f;
		shots.collisionEnabled = true;
		projectiles.AddComponent<MeshRenderer>().sharedMaterial = new Material { color = RainBlue };
		projectiles.AddComponent<ProjectileResponse>();

		SceneryObject tree = Template<SceneryObject>(templates, "Tree");
		// A tree has four coloured parts and a rock has one, so a colour array longer than that
		// leaves its extra colours unused.
		Colorable(tree.gameObject, 4);
		GameObject model = Child(tree.gameObject, "Model");
		Animation treeAnimation = model.AddComponent<Animation>();
		AddClip(treeAnimation, "Appear", 0.5f);
		AddClip(treeAnimation, "Idle", 2f);
		// The tree's animations play on its Model child, using the Appear and Idle clips
		// registered just above.
		tree.animationTarget = model;
		tree.appearAnimations = new[] { "Appear" };
		tree.idleAnimations = new[] { "Idle" };
		tree.objectNameKeys = new[] { "Tree" };
		// The ground light is a child object whose GroundLight drives a Light on that same child.
		tree.groundLight = Child(tree.gameObject, "Ground Light").AddComponent<GroundLight>();
		tree.groundLight.lightSource = tree.groundLight.gameObject.AddComponent<Light>();

		SceneryObject rock = Template<SceneryObject>(templates, "Rock");
		Colorable(rock.gameObject, 1);

		Plant plant = Template<Plant>(templates, "Plant");
		plant.saveable = false;
		FireNode fire = Template<FireNode>(templates, "Fire Node");
		fire.saveable = false;

		// The burst effect serves the Fire and Red pickups, and the sparkle serves the Yellow and
		// Blue pickups.
		AnimateAndDestroy burst = Template<AnimateAndDestroy>(templates, "Pickup Burst");
		burst.animationTarget = Child(burst.gameObject, "Model");
		Animation burstAnimation = burst.animationTarget.AddComponent<Animation>();
		burstAnimation.clip = AddClip(burstAnimation, "Burst", 1f);
		DestroyParticle sparkle = Template<DestroyParticle>(templates, "Pickup Sparkle");
		ParticleSystem sparkles = sparkle.gameObject.AddComponent<ParticleSystem>();
		sparkles.emissionRate = 40f;
		sparkles.startLifetime = 0.5f;
		// A non-looping sparkle emits for 0.3 s, and its particles live 0.5 s.
		sparkles.duration = 0.3f;
		sparkles.loop = false;
		sparkles.playOnAwake = true;

		// Order does not matter here; each entry is found by its id.
		return new[] {
			Entry(PlayerID, WorldDictionary.EntryType.Player, player),
			Entry(TreeID, WorldDictionary.EntryType.Scenery, tree),
			Entry(RockID, WorldDictionary.EntryType.Scenery, rock),
			Entry(CritterID, WorldDictionary.EntryType.Critter, Template<Critter>(templates, "Critter")),
			Entry(PlantID, WorldDictionary.EntryType.Plant, plant),
			Entry(FireNodeID, WorldDictionary.EntryType.Flood, fire),
			Entry(FirePickupID, WorldDictionary.EntryType.Pickup, Pickup(templates, PickupType.Fire, burst)),
			Entry(RedPickupID, WorldDictionary.EntryType.Pickup, Pickup(templates, PickupType.Red, burst)),
			Entry(YellowPickupID, WorldDictionary.EntryType.Pickup, Pickup(templates, PickupType.Yellow, sparkle)),
			Entry(BluePickupID, WorldDictionary.EntryType.Pickup, Pickup(templates, PickupType.Blue, sparkle)),
		};
	}

	// One line of what a player would see: the phase, the world position, the ground colour under
	// the player, the player's colours, whether a note sequence is playing, the visible hubs and the
	// active weather.
	public static string Status() {
		GameMap map = GameMap.GetInstance();
		// The ground colour is read at the map's current world position.
		Color ground = map.GetWorldColorAt(map.world_x, map.world_y);
		// Lists the names of the visible UIElements, joined by commas.
		string hubs = string.Join(",", (UnityEngine.Object.FindObjectsOfType(typeof(UIElement)) as UIElement[]).Where(h => h.IsVisible()).Select(h => h.name));
		WeatherController weather = UnityEngine.Object.FindObjectOfType(typeof(WeatherController)) as WeatherController;
		// The notes flag is argument 12, the last one passed, though it prints before the hubs and
		// the weather.
		return string.Format(CultureInfo.InvariantCulture, "phase={0} world=({1},{2}) ground=({3:0.00},{4:0.00},{5:0.00}) fire={6} red={7} yellow={8} blue={9} notes={12} hubs=[{10}] weather=[{11}]",
			GameController.GetInstance().currentGamePhase, map.world_x, map.world_y, ground.r, ground.g, ground.b,
			Flag(map.hasFire), Flag(map.hasRed), Flag(map.hasYellow), Flag(map.hasBlue), hubs,
			string.Join(",", weather.activeEffects.Select(e => e.GetWeatherName())), Flag(SequentialInput.instance.IsInProgress()));
	}

	/// <summary>
	/// Flags print as the ints MapUtilities.BoolToInt gives, not as True or False.
	/// </summary>
	static int Flag(bool b) { return MapUtilities.BoolToInt(b); }

	static GameObject Inactive(string name) {
		GameObject go = new GameObject(name);
		// Deactivated before it is returned, so nothing added to it later runs until the caller
		// activates it.
		go.SetActive(false);
		return go;
	}

	static GameObject Child(GameObject parent, string name) {
		GameObject go = new GameObject(name);
		// Setting the parent transform makes the new object a child; Template and Hub both build
		// on this.
		go.transform.parent = parent.transform;
		return go;
	}

	static T Template<T>(GameObject templates, string name) where T : Component {
		return Child(templates, name).AddComponent<T>();
	}

	/// <summary>
	/// Adds a ColorableEntity with one MeshRenderer child per part, each sharing Bark. For example,
	/// parts = 3 gives children "Part 0" to "Part 2".
	/// </summary>
	static ColorableEntity Colorable(GameObject go, int parts) {
		ColorableEntity colorable = go.AddComponent<ColorableEntity>();
		colorable.colorableComponents = new Renderer[parts];
		for (int i = 0; i < parts; i++) {
			colorable.colorableComponents[i] = Child(go, "Part " + i).AddComponent<MeshRenderer>();
			colorable.colorableComponents[i].sharedMaterial = Bark;
		}
		return colorable;
	}

	static WeatherController.WeatherEntry Weather(Color color, bool greyScaleOnly, WeatherEffect prefab) {
		return new WeatherController.WeatherEntry { color = color, greyScaleOnly = greyScaleOnly, weatherPrefab = prefab };
	}

	static WeatherEffect RainEffect(GameObject templates) {
		ParticleWeather rain = Template<ParticleWeather>(templates, "Rain");
		rain.fogEnabled = true;
		// The high-quality rain emits 60 particles a second and the low-quality rain 20.
		rain.weatherParticle_highQuality = Rain(rain.gameObject, "Rain High", 60f);
		rain.weatherParticle_lowQuality = Rain(rain.gameObject, "Rain Low", 20f);
		return rain;
	}

	static WeatherEffect FogEffect(GameObject templates) {
		FogWeather fog = Template<FogWeather>(templates, "Fog");
		fog.material = new Material { name = "Fog" };
		return fog;
	}

	static WeatherEffect HillsEffect(GameObject templates) {
		ProceduralScenery hills = Template<ProceduralScenery>(templates, "Hills");
		// The hill profile rises from 0 to 1 at the middle and falls back to 0.
		hills.sceneryCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		hills.granularity = 4;
		hills.maxHeight = 1f;
		hills.curveDistribution = 0.1f;
		hills.updateRate = 0.5f;
		hills.maxRowOffset = 0.3f;
		return hills;
	}

	static ParticleSystem Rain(GameObject effect, string name, float rate) {
		ParticleSystem system = Child(effect, name).AddComponent<ParticleSystem>();
		// Rain does not start by itself; its system must be started.
		system.playOnAwake = false;
		system.emissionRate = rate;
		system.startLifetime = 0.3f;
		return system;
	}

	static AnimationClip AddClip(Animation animation, string name, float length) {
		AnimationClip clip = new AnimationClip { name = name, length = length };
		// The clip is registered under its own name; it is returned so the caller can also make it
		// the default.
		animation.AddClip(clip, name);
		return clip;
	}

	static UIElement Hub(GameObject ui, string name) {
		return Child(ui, name).AddComponent<UIElement>();
	}

	static PickupObject Pickup(GameObject templates, PickupType type, PickupEffect effect) {
		// The name comes from the enum's text, for example "Fire Pickup".
		PickupObject pickup = Template<PickupObject>(templates, type + " Pickup");
		pickup.pickupType = type;
		pickup.pickupEffect = effect;
		return pickup;
	}

	static DialogueManager.DialogueLine Line(string key, string entry) {
		return new DialogueManager.DialogueLine { key = key, dialogueEntry = entry };
	}

	static WorldMap.PickupScoreMappings Mapping(PickupType type, int objectID) {
		return new WorldMap.PickupScoreMappings { pickupType = type, objectID = objectID };
	}

	static WorldDictionary.DictionaryEntry Entry(int id, WorldDictionary.EntryType type, TileBoundObject tileObject) {
		return new WorldDictionary.DictionaryEntry { id = id, type = type, tileObject = tileObject };
	}
}
