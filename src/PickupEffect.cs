/*
 * The effect that plays where a pickup is taken; Initialize hands it the pickup and the object
 * that took it before its first frame.
 */
using UnityEngine;

public abstract class PickupEffect : MonoBehaviour {
	public abstract void Initialize(TileBoundObject tbo, TileBoundObject receiverObject);
}
