/*
 * Base class for objects that react to quality changes. When initialised, or when
 * PlatformOptimizer reports a change, it first swaps every child renderer's shared material for
 * the current level's version. Then it calls the subclass hook.
 */
using UnityEngine;

public abstract class VariableQualityObject : MonoBehaviour
{
	void Awake()
	{
		// Awake is private here, so subclasses put their start-up code in OnAwake.
		OnAwake();
	}
	
	public virtual void OnAwake() { }
	
	public abstract void OnInitializeToQuality(PlatformOptimizer.QualityLevel qualityLevel);
	
	public abstract void OnQualityLevelChanged(PlatformOptimizer.QualityLevel qualityLevel);
	
	public void InitializeToQuality()
	{
		InitializeMaterials();
		OnInitializeToQuality(PlatformOptimizer.GetCurrentQualityLevel());
	}
	
	private void InitializeMaterials()
	{
		// Passing true includes renderers on inactive children; with no optimizer in the scene,
		// materials stay as they are.
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		if(PlatformOptimizer.GetInstance() != null)
		{
			for(int i = 0; i < renderers.Length; ++i)
			{
				// Reads the static current level instead of a parameter, so that level must
				// already be updated when this runs, as SetToQuality does before it notifies.
				renderers[i].sharedMaterial = PlatformOptimizer.GetInstance().GetMaterialFor(PlatformOptimizer.GetCurrentQualityLevel(), renderers[i].sharedMaterial);
			}
		}
	}
	
	public void HandleQualityLevelChanged(PlatformOptimizer.QualityLevel qualityLevel)
	{
		InitializeMaterials();
		OnQualityLevelChanged(qualityLevel);
	}
}
