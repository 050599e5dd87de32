/*
 * Switches renderer materials between quality versions. Each MaterialQualityMapping groups a
 * master material with its low, medium and high versions. SetToQuality stores the new level in a
 * static field shared by all instances and notifies every VariableQualityObject in the scene. Each
 * of those then calls GetMaterialFor to swap its renderers' materials. GetInstance finds the
 * scene's optimizer once and caches it.
 */
using UnityEngine;

public class PlatformOptimizer : MonoBehaviour {

	public enum QualityLevel
	{
		None = 0,
		Low = 1,
		Medium = 2,
		High = 3
	}
	
	public QualityLevel debugQualityLevel;
	
	[System.Serializable]
	public class MaterialQualityMapping
	{
		public Material masterMaterial;
		public Material lowQualityMaterial;
		public Material mediumQualityMaterial;
		public Material highQualityMaterial;
		
		/// <summary>
		/// Matching any of the four materials lets a renderer be remapped whichever version it
		/// currently uses.
		/// </summary>
		public bool Contains(Material m)
		{
			return (m == lowQualityMaterial || m == mediumQualityMaterial || m == highQualityMaterial || m == masterMaterial);
		}
		
		public Material GetMaterial(QualityLevel qualityLevel)
		{
			// None and any unlisted level keep the master material.
			Material mat = masterMaterial;
			switch(qualityLevel)
			{
			case QualityLevel.High:
				mat = highQualityMaterial;
				break;
			case QualityLevel.Medium:
				mat = mediumQualityMaterial;
				break;
			case QualityLevel.Low:
				mat = lowQualityMaterial;
				break;
			}
			return mat;
		}
	}
	
	public MaterialQualityMapping[] qualityMapping;
	
	private static QualityLevel currentQualityLevel = QualityLevel.None;
	
	public void InitializeQualityLevel()
	{
		SetToQuality(QualityLevel.High);
	}
	
	public Material GetMaterialFor(QualityLevel qualityLevel, Material existingMaterial)
	{
		// The first mapping that contains the material wins; a material that is in no mapping is
		// returned unchanged.
		for(int i = 0; i < qualityMapping.Length; ++i)
		{
			if(qualityMapping[i].Contains(existingMaterial))
			{
				return qualityMapping[i].GetMaterial(qualityLevel);
			}
		}
		return existingMaterial;
	}
	
	public void SetToQuality(QualityLevel qualityLevel)
	{
		// A repeated call with the same level does nothing; because the level starts at None, the
		// first call with a real level always notifies.
		if(currentQualityLevel == qualityLevel)
		{
			return;
		}
		currentQualityLevel = qualityLevel;
		VariableQualityObject[] optimizedObjects = FindObjectsOfType(typeof(VariableQualityObject)) as VariableQualityObject[];
		for(int i = 0; i < optimizedObjects.Length; ++i)
		{
			optimizedObjects[i].HandleQualityLevelChanged(qualityLevel);
		}
	}
	
	public static QualityLevel GetCurrentQualityLevel()
	{
		return currentQualityLevel;
	}
	
	public static bool IsHighQuality()
	{
		return currentQualityLevel == QualityLevel.High;
	}
	
	static PlatformOptimizer instance;
	
	public static void ClearInstance()
	{
		instance = null;
	}
	
	/// <summary>
	/// Searches the scene once and caches the result; ClearInstance drops the cache, so the next
	/// call searches again.
	/// </summary>
	public static PlatformOptimizer GetInstance()
	{
		if(instance == null)
		{
			instance = FindObjectOfType(typeof(PlatformOptimizer)) as PlatformOptimizer;
		}
		return instance;
	}
}
