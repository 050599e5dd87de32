/*
 * A pickup effect that ignores its Initialize arguments and removes itself once its particle
 * system is no longer alive (or missing), going back to the AssetPool when useAssetPool is set.
 */
using UnityEngine;
using DopplerInteractive.TidyTileMapper.Utilities;

public class DestroyParticle : PickupEffect {
	protected ParticleSystem particle;

	public bool useAssetPool;

	public override void Initialize(TileBoundObject tbo, TileBoundObject receiverObject) {
	}

	// Use this for initialization
	void Start () {
		particle = GetComponent<ParticleSystem>();
		if (particle == null) {
			Complete();
		}
	}

	void Complete() {
		if (useAssetPool) {
			AssetPool.Destroy(gameObject);
		} else { 
			Destroy(gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (particle == null || !particle.IsAlive()) {
			Complete();
		}
	}
}
