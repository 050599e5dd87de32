/*
 * Base behaviour for objects placed on game-map tiles. AddToWorld sets IDs, coordinates and map
 * references and resets rotation. It then restores the object from its StorageMap entry or calls
 * OnInitialize, plays an appear animation, applies time-of-day lighting, and starts quality setup
 * and the sound fade-in. BindToTile and UnbindFromTile link or unlink every tile of the object's
 * footprint. ColorObject is the single path that sets objectColor, and it saves through
 * StorageMap. The save string holds colors, then name IDs, then subclass data. Removal goes
 * through a removal-animation coroutine or RemoveFromWorld, which hands the object to
 * WorldDictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public abstract class TileBoundObject : VariableQualityObject, IDialogueRecipient, ISaveable {

	/// <summary>
	/// Sink moves the object sinkDistance units down along its local up axis over sinkTime seconds.
	/// </summary>
	public const float sinkTime = 0.5f;
	public const float sinkDistance = 3f;

	/// <summary>
	/// In ToSaveString this separates the base part (colors and name IDs) from the subclass part
	/// returned by OnToSaveString; FromSaveString passes only the piece after the first one to
	/// OnFromSaveString.
	/// </summary>
	public const char SAVE_ENTRY_DELIM = '^';	// Separate object data from other objects in save file
	public const char SAVE_ENTRY_SUB_DELIM = '~'; // Separate the serializable units in save file

	/// <summary>
	/// FadeSoundEffectSource raises volume linearly over this many seconds; for example, after 2.5
	/// s every source is at 0.5.
	/// </summary>
	public const float soundEffectSourceFadeTime = 5f;

	// Object identifiers
	// Used to generate a name during runtime. 
	public string[] objectNameKeys;
	/// <summary>
	/// Parallel to objectNameKeys, one dialogue ID per key; filled on the first objectName read or
	/// from the save string, and written back by ToSaveString.
	/// </summary>
	public int[] objectNameIDs;
	public string stat_AddedToWorld;
	public bool nameFromGenerator; // Whether this object generates its name during assignment.


	/// <summary>
	/// Guards Sink so a second DestroyAtBorder call during a sink does nothing.
	/// </summary>
	private bool isSinking;

	/// <summary>
	/// Footprint size in tiles, walked by ToggleLinks around the anchor tile.
	/// </summary>
	public int objectWidth = 1, objectHeight = 1;

	public int objectID;
	/// <summary>
	/// Set by UnbindFromTile; BindToTile treats a non-null value as a move from that tile.
	/// </summary>
	protected GameTile previousParent = null;
	protected GameTile _parentTile;
	public Transform boundTransform;

	// These are the world tile coordinates this object is at.
    public int world_x;
    public int world_y;

    /// <summary>
    /// Game-map tile coordinates written by BindToTile; ToggleLinks builds the footprint from them.
    /// </summary>
    public int game_x;
    public int game_y;

	/// <summary>
	/// FaceDirection sets the yaw of rotationTransform (falling back to boundTransform) and gives
	/// twistTransform the opposite yaw.
	/// </summary>
	public Transform rotationTransform;
	public Transform twistTransform;

	// This is the map that this object is currently bound to. 
	protected GameMap _gameMap;
	protected WorldMap worldMap;

	// This is an object color system that uses a special shader.
	// Order matters, start from the bottom up.
	protected ColorableEntity colorableEntity;
	/// <summary>
	/// One color per colorable component. Index 0 is the main color used by GetObjectColor and the
	/// ground light.
	/// </summary>
	public Color[] objectColor;


	public GameObject animationTarget;
	protected string currentAnimation;
	public string[] interactionAnimations;
	public string[] idleAnimations;
	public string[] appearAnimations;
	/// <summary>
	/// Which cell of the objectWidth by objectHeight footprint is the tile the object is bound to;
	/// ToggleLinks offsets the other cells from it.
	/// </summary>
	public int object_x_Anchor = 0, object_y_Anchor = 0;

	public bool spawnUnderground;

	public string anim_RemoveFromWorld;

	public GroundLight groundLight;

	public bool preProcessColor;

	[System.Serializable]
	public class ColorProcessor {
		public bool invertColor;
		public float lightenColor;
		public float darkenColor;
		public float varyHue;
		public float varyTone;

		public ColorProcessor() {
		}

		/// <summary>
		/// Each nonzero field applies one ColorUtilities step in this order (brighten, darken,
		/// tone, hue), and inversion is always applied last; all-default settings return the color
		/// unchanged.
		/// </summary>
		public Color ProcessColor(Color c) {
			if (lightenColor != 0) c = ColorUtilities.BrightenColor(c, lightenColor);
			if (darkenColor != 0) c = ColorUtilities.DarkenColor(c, darkenColor);
			if (varyTone != 0) c = ColorUtilities.VaryColor(c, varyTone, false);
			if (varyHue != 0) c = ColorUtilities.VaryColor(c, varyHue, false);

			if (invertColor) c = ColorUtilities.FlipColor(c);

			return c;
		}
	}

	/// <summary>
	/// Only the first min(colorProcessors.Length, colors.Length) colors are processed; extra colors
	/// pass through unchanged.
	/// </summary>
	public ColorProcessor[] colorProcessors;

	/// <summary>
	/// OnColorObject gives each of these the same colors as the object.
	/// </summary>
	public ColorableEntity[] additionalColorable;

	/// <summary>
	/// Used as the last component color of the unwrappable object's colorable when its component
	/// count differs from objectColor's.
	/// </summary>
	public Color innerColor;

	public Transform _shadowNormal;
	public Transform shadowNormal {
		get {
			return _shadowNormal;
		}
	}

	/// <summary>
	/// Sound played at the object's position by ReplaceWith when not null or empty.
	/// </summary>
	public string audio_Replace = null;

	/// <summary>
	/// True while PlayRemoveAnimation runs; RemoveFromWorld uses it to stop a camera shake started
	/// by that coroutine.
	/// </summary>
	public bool isRemoving = false;

	public ParticleSystem _removeParticle;
	/// <summary>
	/// Falls back to the ParticleSystem on this GameObject and caches it; while none exists, each
	/// access looks again.
	/// </summary>
	public ParticleSystem removeParticle {
		get {
			if (_removeParticle == null) {
				_removeParticle = particleSystem;
			}

			return _removeParticle;
		}
	}
	public bool shakeOnRemove;

	public bool isPlaying;
	public bool isIdling;
	public bool hasIdle;

	protected TileBoundObject() { }

	/// <summary>
	/// Sinks the object for sinkTime seconds, then removes it through RemoveFromWorld.
	/// </summary>
	public virtual void DestroyAtBorder() {
		StartCoroutine(Sink());
	}

	/// <summary>
	/// Vector3.Lerp clamps n, so an overshoot on the last frame still ends exactly at targetPos. At
	/// about 60 frames per second, 0.5 s takes roughly 30 frames. isSinking is cleared before
	/// RemoveFromWorld runs.
	/// </summary>
	IEnumerator Sink() {
		if (!isSinking) { 
			isSinking = true;
			Vector3 pos = boundTransform.localPosition;
			Vector3 targetPos = pos + boundTransform.up * -1 * sinkDistance;
			
			float currentTime = 0;
			float n = 0f;
			while (n < 1) {
				currentTime += Time.deltaTime;

				n = currentTime / sinkTime;

				boundTransform.localPosition = Vector3.Lerp(pos, targetPos, n);

				yield return new WaitForEndOfFrame();
			}
			
			isSinking = false;
			
			RemoveFromWorld();
		}
	}

	public Transform brainBind;
	public Transform GetBrainBind() {
		return brainBind;
	}

	public UnwrappableObject _unwrappableObject;
	/// <summary>
	/// Looked up lazily from children, including when the field is unset. While no child has one,
	/// each access searches again.
	/// </summary>
	private UnwrappableObject unwrappableObject {
		get {
			if (_unwrappableObject == null) {
				_unwrappableObject = GetComponentInChildren<UnwrappableObject>();
			}

			return _unwrappableObject;
		}
	}

	// Should be called after initialize
	public void InitializeSound() {
		StartCoroutine(FadeSoundEffectSource(GetComponentsInChildren<AudioSource>()));
	}

	public override void OnAwake() {
		// Audio sources first launch the sound then fade in. This is to prevent the sound from skipping at quick pace, when turned on for the first time, on low end devices.
		AudioSource[] sources = GetComponentsInChildren<AudioSource>();
		// Volume starts at zero here and only rises again through InitializeSound's fade.
		for (int i = 0; i < sources.Length; i++) {
			sources[i].volume = 0f;
		}
	}

	/// <summary>
	/// Waits a frame before the first step, so sources stay muted for at least one frame. The clamp
	/// makes the last step exactly 1, which ends the loop.
	/// </summary>
	IEnumerator FadeSoundEffectSource(AudioSource[] audioSources) {
		float currentTime = 0f;
		float n = 0f;
		while (n < 1f) {
			yield return new WaitForEndOfFrame();

			currentTime += Time.deltaTime;
			n = currentTime / soundEffectSourceFadeTime;

			n = Mathf.Clamp(n, 0f, 1f);
	
			for (int i = 0; i < audioSources.Length; i++) {
				audioSources[i].volume = n;
			}
		}
	}

	/// <summary>
	/// Builds the name three ways. A generator object asks DialogueManager for its own dialogue.
	/// Without stored IDs, it draws an entry and its ID for each key, joins the entries with spaces
	/// and saves, so later reads give the same name. Otherwise it rebuilds the name from the stored
	/// IDs. For example, two keys give "entryA entryB".
	/// </summary>
	public string objectName {
		get { 
			string value = string.Empty;
			if (nameFromGenerator) {
				value = DialogueManager.GetInstance().GetDialogue(this).dialogueEntry;
			} else if (objectNameIDs == null || objectNameIDs.Length == 0) {
				objectNameIDs = new int[objectNameKeys.Length];
				for (int i = 0; i < objectNameKeys.Length; i++) {
					value += DialogueManager.GetInstance().GetDialogueEntry(objectNameKeys[i], out objectNameIDs[i]);
					if (i != objectNameKeys.Length - 1) value += " ";
				}

				// Saving here persists the freshly drawn objectNameIDs through ToSaveString, so
				// the name survives a reload.
				StorageMap.SaveEntryFor(this);
			} else {
				for (int i = 0; i < objectNameIDs.Length; i++) {
					value += DialogueManager.GetInstance().GetDialogueEntry(objectNameKeys[i], objectNameIDs[i]);
					if (i != objectNameIDs.Length - 1) value += " ";
				}
			}
			
			return value;
		}
	}

	/// <summary>
	/// Setting a tile converts its game coordinates to world_x and world_y; setting null leaves the
	/// world coordinates as they were.
	/// </summary>
	protected GameTile parentTile {
		get {
			return _parentTile;
		}
		set {
			_parentTile = value;

			if (_parentTile != null) {
				gameMap.MapToWorldCoordinates(_parentTile.x, _parentTile.y, out world_x, out world_y);
			}
		}
	}
	/// <summary>
	/// Falls back to the GameMap singleton when no map was assigned or after CleanObject cleared
	/// it.
	/// </summary>
	protected GameMap gameMap {
		get {
			if (_gameMap == null) {
				_gameMap = GameMap.GetInstance();
			}

			return _gameMap;
		}
		set {
			_gameMap = value;
		}
	}

	/// <summary>
	/// Clears tile binding, coordinates, map references, colors, animation name and removal state,
	/// and stops the removal particle. Subclasses reset their own fields in OnCleanObject.
	/// </summary>
	public void CleanObject() {
		previousParent = null;
		_parentTile = null;
		world_x = 0;
		world_y = 0;
		game_x = 0;
		game_y = 0;

		_gameMap = null;
		worldMap = null;

		objectColor = null;

		currentAnimation = string.Empty;
		isRemoving = false;
		if (removeParticle != null) {
			removeParticle.Stop();
		}

		OnCleanObject();
	}

	public virtual void OnCleanObject() {
		// For inheriting;
	}

	public void Initialize() {
		HideUnwrapObject();

		OnInitialize();
	}

	/// <summary>
	/// The saved-state path replaces OnInitialize with FromSaveString, so subclasses restore their
	/// state in OnFromSaveString instead.
	/// </summary>
	public void Initialize(string saveString) {
		HideUnwrapObject();

		FromSaveString(saveString);
	}
	public abstract void OnInitialize();

	public abstract bool CanInteract(TileBoundObject tbo);

	public GameTile GetParentTile() {
		return parentTile;
	}

	public virtual bool CanWalkOnto() {
		return false;
	}

	/// <summary>
	/// True only while animationTarget is playing one of the idleAnimations; false with no target
	/// or no animation playing.
	/// </summary>
	public bool IsIdling() {
		if (animationTarget != null) {
			if (animationTarget.animation.isPlaying) {
				for (int i = 0; i < idleAnimations.Length; i++) {
					if (animationTarget.animation.IsPlaying(idleAnimations[i])) {
						return true;
					}
				}

				return false;
			} else {
				return false;
			}
		} else {
			return false;
		}
	}

	/// <summary>
	/// True when any non-idle animation is playing on animationTarget.
	/// </summary>
	public bool IsActing() {
		if (IsIdling()) {
			return false;
		}

		if (animationTarget != null && animationTarget.animation.isPlaying) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Picks a random interaction animation name, or null when there are none.
	/// </summary>
	public string GetInteractionAnimation() {
		if (interactionAnimations == null || interactionAnimations.Length <= 0) {
			return null;
		} else {
			return interactionAnimations[UnityEngine.Random.Range(0, interactionAnimations.Length)];
		}
	}

	public void DidReplaceObject(TileBoundObject tbo) {
		OnDidReplaceObject(tbo);
	}
	public virtual void OnDidReplaceObject(TileBoundObject tbo) {
		// For inheriting
	}


	/// <summary>
	/// The ground light is on only in the Evening; every other time of day, including values not
	/// listed, turns it off.
	/// </summary>
	public void HandleTimeOfDayChange(TimeOfDay timeOfDay) {
		bool on = false;
		switch (timeOfDay) {
			case TimeOfDay.Day:
				on = false;
				break;
			case TimeOfDay.Evening:
				on = true;
				break;
			case TimeOfDay.Morning:
				on = false;
				break;
			case TimeOfDay.Twilight:
				on = false;
				break;
		}

		if (groundLight != null) {
			if (on) {
				// The light takes the object's main color, which is black when the object has no
				// colors.
				groundLight.EnableLight(GetObjectColor());
			} else {
				groundLight.DisableLight();
			}
		}

		OnHandleTimeOfDayChange(timeOfDay);
	}
	public virtual void OnHandleTimeOfDayChange(TimeOfDay timeOfDay) {
		// For inheriting;
	}

	/// <summary>
	/// Called from hurt object, or another object, when it is attacking or bumping into this object.
	/// </summary>
	/// <param name="sourceObject">Source object.</param>
	/// <param name="movementDirection">Movement direction.</param>
	public virtual void ReceiveInteractWith(TileBoundObject sourceObject, Vector2 movementDirection) {
		OnReceiveInteractWith(sourceObject, movementDirection);
	}
	/// <summary>
	/// Called on the object this object performed an interaction with.
	/// </summary>
	/// <param name="targetObject">Target object.</param>
	/// <param name="movementDirection">Movement direction.</param>
	public virtual void PerformInteractionWith(TileBoundObject targetObject, Vector2 movementDirection) {
		OnPerformInteractionWith(targetObject, movementDirection);
	}

	/// <summary>
	/// Called when another object interacted with this object.
	/// </summary>
	/// <param name="sourceObject">Source object.</param>
	/// <param name="movementDirection">Movement direction.</param>
	public abstract void OnReceiveInteractWith(TileBoundObject sourceObject, Vector2 movementDirection);

	/// <summary>
	/// Called when this object interacted with another object.
	/// </summary>
	/// <param name="targetObject">Target object.</param>
	/// <param name="movementDirection">Movement direction.</param>
	public abstract void OnPerformInteractionWith(TileBoundObject targetObject, Vector2 movementDirection);

	public Color[] GetObjectColors() {
		return objectColor;
	}

	/// <summary>
	/// True only when there is at least one color and none of them is greyscale; for example, {red,
	/// grey} gives false.
	/// </summary>
	public bool IsColored() {
		bool isColored = (objectColor != null && objectColor.Length > 0);

		if (!isColored) {
			return false;
		} else {
			for (int i = 0; i < objectColor.Length; i++) {
				if (ColorUtilities.IsGreyscale(objectColor[i])) {
					return false;
				}
			}

			return true;
		}
	}

	public Color GetObjectColor() {
		return GetObjectColor(0);
	}

	/// <summary>
	/// Returns black when there are no colors, and clamps an index past the end to the last color;
	/// for example, index 5 with 2 colors returns objectColor[1].
	/// </summary>
	public Color GetObjectColor(int index) {
		// Prevent the object from being the same color as others, by returning an invalid color when it is not colored.
		if (objectColor == null || objectColor.Length == 0) {
			return Color.black;
		}

		if (index >= objectColor.Length) {
			index = objectColor.Length - 1;
		}

		return objectColor[index];
	}

	// Used to restrict objects from being colored that shouldn't be colored. Need to check in child/external code.
	public virtual bool CanColor() {
		return true;
	}

	/// <summary>
	/// Works on a clone, so the caller's array is left unchanged.
	/// </summary>
	public virtual Color[] PreProcessColors(Color[] colors) {
		Color[] modifiedColors = (Color[])colors.Clone();

		for (int i = 0; i < colorProcessors.Length && i < colors.Length; i++) {
			modifiedColors[i] = colorProcessors[i].ProcessColor(colors[i]);
		}

		return modifiedColors;
	}

	public void ColorObject(Color[] colors, bool save, bool allowGreyscale) {
		ColorObject(colors, save, allowGreyscale, false);
	}

	public void ColorObject(Color[] colors, bool save, bool allowGreyscale, bool forceColor) {
		ColorObject(colors, save, allowGreyscale, forceColor, false);
	}
	 
	// Allow greyscale false means allow objects to be colored, if they haven't been colored.
	public void ColorObject(Color[] colors, bool save, bool allowGreyscale, bool forceColor, bool initialColoring) {
		if (!CanColor() && !forceColor) return;

		if (groundLight != null && colors != null && colors.Length > 0) {
			groundLight.SetColor(colors[0]);
		}

		if (colorableEntity == null) {
			// NOTE: Should get called in OnInitialize, this is here, because weird initialization order.
			colorableEntity = GetComponent<ColorableEntity>();
		}

		// FromSaveString passes initialColoring true. The saved objectColor already went through
		// processing, so processing it again would apply the adjustments twice.
		if (colorableEntity != null && preProcessColor && !initialColoring) {
			colors = PreProcessColors(colors);
		}

		// Without a ColorableEntity, the colors are stored as given and only the OnColorObject
		// hook runs.
		if (colorableEntity == null) {
			objectColor = colors;
			OnColorObject(colors);
			return; // Nothing to color.
		} else {
			// For scenery that is already colored and where greyscale is not allowed, a greyscale
			// first color is refused while a world map is set. Any color is refused when the
			// current colors are all non-greyscale.
			if (this is SceneryObject && !allowGreyscale && colorableEntity.hasBeenColored) {
				// Don't allow already colored scenery to be recolored if it is temporarily dehighlighted.
				if (worldMap != null && ColorUtilities.IsGreyscale(colors[0])) {
					return;
				}

				if (IsColored()) {
					return;
				}
			}
		}

		// Copies at most one color per component; extra colors are dropped. With fewer colors, the
		// remaining entries keep the default Color (all zero); for example, 3 components and 2
		// colors leave objectColor[2] at (0,0,0,0).
		if (colorableEntity != null && colorableEntity.colorableComponents.Length > 0) {
			objectColor = new Color[colorableEntity.colorableComponents.Length];
			int colorCount = colorableEntity.colorableComponents.Length;
			if (colorCount > colors.Length) {
				colorCount = colors.Length;
			}

			System.Array.Copy(colors, 0, objectColor, 0, colorCount);

			colorableEntity.SetColor(objectColor);

			// Since we save on color change, choose to specify when to save. Useful when batch coloring.
			if (save) {
				StorageMap.SaveEntryFor(this);
			}


			// Special case to deal with additional colorable.
			if (unwrappableObject != null) {
				ColorableEntity wbce = unwrappableObject.colorableEntity;
				if (wbce != null) {
					int wbceComponentLength = wbce.colorableComponents.Length;
					// Example: objectColor has 2 entries and wbce has 4 components, giving [c0,
					// c1, c0, innerColor]. With a single wbce component, only innerColor remains.
					if (wbceComponentLength != objectColor.Length) {
						// WBCE has diff component count, so if it isn't one, use base color then inner color.
						Color[] modifiedColors = new Color[wbceComponentLength];
						System.Array.Copy(objectColor, 0, modifiedColors, 0, Mathf.Min(objectColor.Length, wbceComponentLength));
						for (int i = objectColor.Length; i < wbceComponentLength - 1; i++) {
							modifiedColors[i] = objectColor[0];
						}
						modifiedColors[modifiedColors.Length - 1] = innerColor;
	
						wbce.SetColor(modifiedColors);
					} else {
						// With matching counts, it receives the incoming colors (possibly
						// preprocessed) rather than the copied objectColor.
						wbce.SetColor(colors);
					}
				}
			}
		}

		OnColorObject(colors);
	}

	/// <summary>
	/// Applies the same colors to every additionalColorable, then saves the entry to StorageMap on
	/// every call.
	/// </summary>
	public virtual void OnColorObject(Color[] colors) {
		for (int i = 0; i < additionalColorable.Length; i++) {
			additionalColorable[i].SetColor(colors);
		}


		StorageMap.SaveEntryFor(this);
	}

	/// <summary>
	/// Makes sure boundTransform defaults to this transform before the subclass places the object.
	/// </summary>
	public void SetPosition(Vector3 position, Vector3 normal) {
		if (boundTransform == null) {
			boundTransform = transform;
		}

		OnSetPosition(position, normal);
	}

	public abstract void OnSetPosition(Vector3 position, Vector3 normal);

	/// <summary>
	/// Applies the yaw, tilts the transform so its up axis matches normal, then restores the
	/// previous local Y angle so facing is kept. The shadow is tilted so its up axis points along
	/// the spindle-adjusted world position.
	/// </summary>
	public void SetUpNormal(Vector3 normal, float rotation) {
		Vector3 originalLocalRotation = boundTransform.localEulerAngles;
		boundTransform.rotation = Quaternion.Euler(0, rotation, 0);
		Quaternion rot = Quaternion.FromToRotation(Vector3.up, normal);
		boundTransform.rotation = rot * boundTransform.rotation;

		Vector3 rotateVec = boundTransform.localEulerAngles;
		rotateVec.y = originalLocalRotation.y;
		boundTransform.localEulerAngles = rotateVec;

		if (shadowNormal != null) {
			WorldSpindle spindle = WorldSpindle.GetInstance();
			Vector3 worldPosition;
			spindle.GetAdjustedPosition(shadowNormal.position, out worldPosition);

			Vector3 originalShadowRot = shadowNormal.localEulerAngles;

			shadowNormal.rotation = Quaternion.Euler(0, rotation, 0);
			rot = Quaternion.FromToRotation(Vector3.up, worldPosition);
			shadowNormal.rotation = rot * shadowNormal.rotation;

			Vector3 rotShadowVec = shadowNormal.localEulerAngles;
			rotShadowVec.y = originalShadowRot.y;
			shadowNormal.localEulerAngles = rotShadowVec;
		}
	}

	public void SetUpNormal(Vector3 normal) {
		SetUpNormal(normal, 0);
	}

	/// <summary>
	/// The map references and coordinates are set first because SetUpNormal, the save lookup,
	/// Initialize and OnAddToWorld come after and may read them.
	/// </summary>
	public void AddToWorld(GameMap gameMap, WorldMap worldMap, int objectID, int world_x, int world_y) {

		this.objectID = objectID;
		this.world_x = world_x;
		this.world_y = world_y;
		this.gameMap = gameMap;
		this.worldMap = worldMap;

		if (boundTransform == null) {
			boundTransform = transform;
		}

		// Rotations are reset so SetUpNormal starts from an upright, unrotated transform.
		boundTransform.rotation = Quaternion.Euler(0, 0, 0);
		if (rotationTransform != null) {
			rotationTransform.rotation = Quaternion.identity;
		}

		SetUpNormal(Vector3.up);

		if (StorageMap.HasEntryFor(this)) {
			string saveString = StorageMap.GetEntryFor(this);
			Initialize(saveString);
		} else {
			Initialize();
		}

		if (animationTarget != null && appearAnimations != null && appearAnimations.Length > 0) {
			animationTarget.animation.Play(GetAppearanceAnimation());
		}

		TimeOfDay timeOfDay = TimeSystem.GetInstance().GetTimeOfDay();
		HandleTimeOfDayChange(timeOfDay);

		OnAddToWorld();

		InitializeToQuality();
		InitializeSound();
	}

	public abstract void OnAddToWorld();

	/// <summary>
	/// Needs a non-empty appearAnimations array; AddToWorld checks this before calling.
	/// </summary>
	public string GetAppearanceAnimation() {
		return appearAnimations[UnityEngine.Random.Range(0, appearAnimations.Length)];
	}

	/// <summary>
	/// X takes priority over Y: (1, 1) faces 90, (0, -1) faces 180, and a zero vector faces 0.
	/// parentTile must be set, because its normal is reapplied first.
	/// </summary>
	public virtual void FaceDirection(Vector2 direction) {
		if (!CanFaceDirection()) {
			return;
		}

		if (rotationTransform == null) {
			rotationTransform = boundTransform;
		}

		float dir = 0;
		if (direction.x < 0) {
			dir = -90;
		} else if (direction.x > 0) {
			dir = 90;
		} else if (direction.y < 0) {
			dir = 180;
		} else if (direction.y > 0) {
			dir = 0;
		}


		SetUpNormal(parentTile.normal);
		Vector3 localRotation = rotationTransform.localEulerAngles;
		localRotation.y = dir;
		rotationTransform.localEulerAngles = localRotation;

		if (twistTransform != null) {
			localRotation = twistTransform.localEulerAngles;
			localRotation.y = -dir;
			twistTransform.localEulerAngles = localRotation;
		}
	}

	public virtual bool CanFaceDirection() {
		// Default value for stuff like trees, rocks, etc. Things that aren't pathing entities. Inheriting classes should specify.
		// For example, no need to think about rotating doors. 
		return true;
	}

	public virtual void OnEndedInteractionWith(TileBoundObject tbo) {
		// For inheriting classes.
	}

	/// <summary>
	/// On a move that should be saved, the old entry is removed while world_x and world_y (the
	/// parts of GetKey) still hold the old tile's coordinates. After rebinding, both tiles and the
	/// new entry are saved.
	/// </summary>
	public void BindToTile(GameTile tile, bool saveObject) {
		game_x = tile.x;
		game_y = tile.y;

		bool movedObject = false;
		GameTile oldTile = null;
		if (previousParent != null && saveObject) {
			movedObject = true;
			oldTile = previousParent;

			// Remove Save Point in Old Tile
			StorageMap.RemoveSaveFor(this);
		}

		parentTile = tile;
		ToggleLinks(true);

		OnBindToTile(tile);

		if (movedObject && saveObject) {
			gameMap.SaveNode(oldTile);
			gameMap.SaveNode(parentTile);

			StorageMap.SaveEntryFor(this);
		}
	}

	/// <summary>
	/// Walks the footprint relative to the anchor, skipping the anchor cell and cells off the map.
	/// Example: width 2, height 1, anchor (0,0) at game (5,7) touches only tile (6,7).
	/// </summary>
	private void ToggleLinks(bool link) {
		for (int i = 0; i < objectWidth; i++) {
			// Link True means we are linking up to another tile. False means we are unlinking.
			int actualX = game_x + i - object_x_Anchor;
			
			for (int j = 0; j < objectHeight; j++) {
				if (i == object_x_Anchor && j == object_y_Anchor) {
					continue;
				}

				int actualY = game_y + j - object_y_Anchor;
				
				// If it is a valid map coordinate, we can link it.
				if (gameMap.GameCoordinatesAreValid(actualX, actualY)) {
					GameTile gt = gameMap.GetTileAt(actualX, actualY);
					
					if (link) {
						gt.LinkToObject(this);
					} else {
						gt.UnlinkObject();
					}
				}
			}
		}
	}

	/// <summary>
	/// Order: replacement sound, the subclass hook, notifying the new object, then removal unless
	/// DestroyOnReplace returns false.
	/// </summary>
	public void ReplaceWith(TileBoundObject tbo) {
		if (!string.IsNullOrEmpty(audio_Replace)) {
			AudioManager.GetInstance().PlaySoundEffect(audio_Replace, true, boundTransform.position);
		}

		OnReplaceWith(tbo);

		tbo.ReplacedObject(this);

		if (DestroyOnReplace()) {
			RemoveFromWorld();
		}
	}

	public virtual bool DestroyOnReplace() {
		return true;
	}

	public abstract void ReplacedObject(TileBoundObject tbo);
	public abstract void OnReplaceWith(TileBoundObject tbo);
	public abstract void OnBindToTile(GameTile tile);

	/// <summary>
	/// Keeping previousParent makes the next BindToTile count as a move. game_x and game_y still
	/// hold this tile, so ToggleLinks unlinks the right footprint.
	/// </summary>
	public void UnbindFromTile(GameTile tile) {
		previousParent = parentTile;
		parentTile = null;
		ToggleLinks(false);

		OnUnboundFromTile(tile);
	}

	public abstract void OnUnboundFromTile(GameTile tile);

	/// <summary>
	/// Without a removal animation, the parent tile removes the object at once, so parentTile must
	/// be set.
	/// </summary>
	public void RemoveViaAnimation() {
		if (string.IsNullOrEmpty(anim_RemoveFromWorld)) {
			parentTile.RemoveObjectFromWorld();
		} else {
			StartCoroutine(PlayRemoveAnimation());
		}
	}

	/// <summary>
	/// Requires animationTarget. It waits until the removal clip stops, then rewinds it, stops the
	/// effects, deletes the save entry and asks the parent tile to remove the object.
	/// </summary>
	private IEnumerator PlayRemoveAnimation() {
		if (removeParticle != null) {
			removeParticle.Play();
		}

		if (shakeOnRemove) {
			GameController.GetInstance().ShakeCamera();
		}

		isRemoving = true;

		animationTarget.animation.Play(anim_RemoveFromWorld);

		while (animationTarget.animation.IsPlaying(anim_RemoveFromWorld)) {
			yield return new WaitForEndOfFrame();
		}

		// Restarting the clip and sampling at time 0 snaps the model back to its first frame.
		animationTarget.animation.Play(anim_RemoveFromWorld);
		animationTarget.animation[anim_RemoveFromWorld].normalizedTime = 0;
		animationTarget.animation.Sample();

		if (removeParticle != null) {
			removeParticle.Stop();
		}

		if (shakeOnRemove) {
			GameController.GetInstance().StopCameraShake();
		}

		isRemoving = false;

		StorageMap.RemoveSaveFor(this);

		if (parentTile != null) {
			parentTile.RemoveObjectFromWorld();
		}

		OnRemoveViaAnimation();
	}

	public virtual void OnRemoveViaAnimation() {
		// For inheriting classes.
	}

	/// <summary>
	/// Must be called after a object removal animation is finished, or you must stop any running updates before calling.
	/// </summary>
	public void RemoveFromWorld() {
		// Make sure that active updates are stopped.
		if (animationTarget != null) {
			Animation a = animationTarget.animation;
			if (a.isPlaying) {
				// Only the first playing clip found is rewound to time 0 and sampled.
				foreach (AnimationState s in a) {
					if (a.IsPlaying(s.name)) {
						a[s.name].normalizedTime = 0;
						a.Sample();
						break;
					}
				}
			}
		}

		OnRemoveFromWorld();

		// Stops a shake that PlayRemoveAnimation started but did not end, because it is still
		// running.
		if (shakeOnRemove && isRemoving) {
			GameController.GetInstance().StopCameraShake();
		}

		WorldDictionary.GetInstance().DestroyObject(this);
	}

	public abstract void OnRemoveFromWorld();

	public abstract void OnUpdateObject(float deltaTime);

	public virtual bool CanIdle() {
		return true;
	}

	public void Idle() {
		if (!CanIdle()) {
			return;
		}

		if (animationTarget != null && !animationTarget.animation.isPlaying && idleAnimations != null && idleAnimations.Length > 0) {
			animationTarget.animation.Play(idleAnimations[UnityEngine.Random.Range(0, idleAnimations.Length)]);
		}
	}

	/// <summary>
	/// Idle only starts a clip when nothing is playing, so an action animation is never cut off.
	/// </summary>
	public void UpdateObject(float deltaTime) {
		if (!IsIdling()) {
			Idle();
		} 

		OnUpdateObject(deltaTime);
	}

	/// <summary>
	/// For example, world (3,4) gives "i_3_4".
	/// </summary>
	public string GetKey() {
		return "i_" + world_x + '_' + world_y; 
	}

	/// <summary>
	/// Reads the colors from the first '~' field of the base part. The name IDs come from the
	/// second field, and the subclass data from the text after '^'.
	/// </summary>
	public void FromSaveString(string saveString) {
		if (colorableEntity == null) {
			colorableEntity = GetComponent<ColorableEntity>();
		}

		string[] entriesArr = saveString.Split(TileBoundObject.SAVE_ENTRY_DELIM);
		string[] subEntriesArr = entriesArr[0].Split(TileBoundObject.SAVE_ENTRY_SUB_DELIM);

		// Default-colored non-player objects take colorableEntity.defaultColors and ignore the
		// saved colors; ColorObject is not called on this path.
		if (colorableEntity != null && colorableEntity.colorByDefault && !(this is PlayerObject)) {
			objectColor = colorableEntity.defaultColors;

			if (groundLight != null) {
				groundLight.SetColor(colorableEntity.defaultColors[0]);
			}
		} else {
			string[] colorArr = subEntriesArr[0].Split('|');
			List<Color> colors = new List<Color>();
			for (int i = 0; i < colorArr.Length; i++) {
				// Skips the empty piece left by the '|' that ToSaveString writes after every
				// color.
				if (string.IsNullOrEmpty(colorArr[i])) {
					continue;
				}

				colors.Add(ColorUtilities.StringToColor(colorArr[i]));
			}
			objectColor = colors.ToArray();

			ColorObject(objectColor, false, true, false, true);
		}

		if (subEntriesArr.Length > 1) {
			string[] nameValues = subEntriesArr[1].Split('|');
			// IDs are only restored when their count matches the keys. If any fails to parse, the
			// array is nulled, so objectName draws and saves new ones.
			if (nameValues.Length == objectNameKeys.Length) {
				objectNameIDs = new int[objectNameKeys.Length];
				for (int i = 0; i < nameValues.Length; i++) {
					if (!int.TryParse(nameValues[i], out objectNameIDs[i])) {
						objectNameIDs = null;
						break;
					}
				}
			}
		}

		if (entriesArr.Length > 1) {
			OnFromSaveString(entriesArr[1]);
		}
	}

	/// <summary>
	/// Example: two colors and IDs {5, 9} give "c0|c1|~5|9^" followed by the subclass string.
	/// Colors end with '|', while IDs have no trailing separator.
	/// </summary>
	public string ToSaveString() {
		StringBuilder sb = new StringBuilder();
		// Object Color
		sb.Append(string.Empty);
		if (objectColor != null) {
			for (int i = 0; i < objectColor.Length; i++) {
				sb.Append(ColorUtilities.ColorToString(objectColor[i]));
				sb.Append('|');
			}
		}
		sb.Append(TileBoundObject.SAVE_ENTRY_SUB_DELIM);

		// Object Name
		if (objectNameIDs != null) {
			for (int i = 0; i < objectNameIDs.Length; i++) {
				sb.Append(objectNameIDs[i]);
				if (i != objectNameIDs.Length - 1) {
					sb.Append('|');
				}
			}
		}

		sb.Append(TileBoundObject.SAVE_ENTRY_DELIM);
		sb.Append(OnToSaveString());

		return sb.ToString();
	}

	public abstract void OnFromSaveString(string saveString);
	public abstract string OnToSaveString();

	public bool IsSaveable() {
		return saveable;
	}

	public bool saveable = true;

	/// <summary>
	/// Checks run in order and the first match decides; anything that matches none can be moved
	/// onto.
	/// </summary>
	public virtual bool CanMoveOnto(TileBoundObject tbo) {
		// Tiny Thing
		if (tbo is TinyThing) {
			return true;
		}

		// Cannot move onto PathingEntity
		if (tbo is PathingEntity) {
			return false;
		}

		// Cannot move onto scenery objects.
		if (tbo is SceneryObject) {
			return false;
		}

		return true;
	}

	public virtual string GetRecipientName() {
		return name;
	}

	public override void OnInitializeToQuality(PlatformOptimizer.QualityLevel qualityLevel) {
	}

	public override void OnQualityLevelChanged(PlatformOptimizer.QualityLevel qualityLevel) {
	}

	/// <summary>
	/// Reading objectName here may draw and save name IDs if none exist yet.
	/// </summary>
	public virtual void BindBrain(BrainHub brainHub) {
		brainHub.InitializeHubToObject(objectName);
	}

	/// <summary>
	/// Restoring the static model also hides the unwrappable one, so only one of the two is active.
	/// </summary>
	public void ShowStaticObject() {
		if (animationTarget != null && !animationTarget.activeSelf) {
			animationTarget.SetActive(true);
			
		}

		HideUnwrapObject();
	}

	public void HideStaticObject() {
		if (animationTarget != null && animationTarget.activeSelf) {
			animationTarget.SetActive(false);
		}
	}

	public void ShowUnwrapObject() {
		if (unwrappableObject != null && !unwrappableObject.gameObject.activeSelf) {
			unwrappableObject.gameObject.SetActive(true);
		}
	}

	public void HideUnwrapObject() {
		if (unwrappableObject != null && unwrappableObject.gameObject.activeSelf) {
			unwrappableObject.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Swaps the static model for the unwrappable one and hands OnObjectUnwrapped to it as the
	/// callback.
	/// </summary>
	public void UnwrapObject() {
		if (unwrappableObject == null) {
			return;
		}

		HideStaticObject();
		ShowUnwrapObject();

		if (unwrappableObject != null) {
			unwrappableObject.UnwrapObject(OnObjectUnwrapped);
		}
	}

	/// <summary>
	/// OnOpenObject runs right after the request, while OnObjectOpened is passed to the unwrappable
	/// object as its callback.
	/// </summary>
	public void OpenObject() {
		if (unwrappableObject == null) {
			return;
		}

		HideStaticObject();
		ShowUnwrapObject();

		if (unwrappableObject != null) {
			unwrappableObject.OpenObject(OnObjectOpened);
			OnOpenObject();
		}
	}

	public virtual void OnOpenObject() {
		// Called when object has been opened.
	}

	public void CloseObject() {
		if (unwrappableObject == null) {
			return;
		}
		
		HideStaticObject();
		ShowUnwrapObject();
		
		if (unwrappableObject != null) {
			unwrappableObject.CloseObject(OnObjectClosed);
			OnCloseObject();
		}
	}

	public virtual void OnCloseObject() {
		// Called when object has been closed.
	}

	public virtual void OnObjectUnwrapped() {
		// Called when object is successfully unwrapped.
	}

	public virtual void OnObjectOpened() {
		// Called when object is successfully opened.
	}

	/// <summary>
	/// Swaps back to the static model. Overrides that skip the base call leave the unwrappable
	/// model showing.
	/// </summary>
	public virtual void OnObjectClosed() {
		HideUnwrapObject();
		ShowStaticObject();
	}
}
