/*
 * A pickup effect that takes the pickup's colors and the receiver's main color, follows its tile,
 * plays its animation once and destroys itself when that animation stops or no animation target is
 * set.
 */
using UnityEngine;

public class AnimateAndDestroy : PickupEffect {
	public GameObject animationTarget;
	public Renderer targetRenderer;

	private GameTile tile;
	private Transform pTransform;

	public override void Initialize(TileBoundObject tbo, TileBoundObject receiverObject) {
		tile = tbo.GetParentTile();
		pTransform = transform;
		ColorableEntity ce = GetComponent<ColorableEntity>();
		if (ce != null) {
			ce.SetColor(tbo.GetObjectColors());
		}

		if (targetRenderer != null) {
			targetRenderer.material.color = receiverObject.GetObjectColor();
		}
	}

	// Use this for initialization
	void Start () {
		if (animationTarget == null) {
			Complete();
		} else {
			animationTarget.animation.Play();
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Initialize must run before the first Update, because tile and pTransform are only set
		// there.
		pTransform.position = tile.position;
		if (animationTarget == null || !animationTarget.animation.isPlaying) {
			Complete();
		}
	}

	void Complete() {
		Destroy(gameObject);
	}
}
