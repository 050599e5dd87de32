/*
 * Matches a map color against the configured weather entries and keeps the running weather
 * instances in step with it. ProcessColor ends instances that no longer match and spawns prefab
 * copies for new matches, while Update advances every instance each frame and destroys those that
 * report completion. Instances are told apart by game object name, which BeginEffect copies from
 * the prefab so that instances and prefabs compare equal.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeatherController : MonoBehaviour {

    [System.Serializable]
    public class WeatherEntry
    {
        public Color color;
        /// <summary>
        /// When set, the entry matches any greyscale color and its color field is ignored.
        /// </summary>
        public bool greyScaleOnly;
        public WeatherEffect weatherPrefab;
    }
    public WeatherEntry[] weatherTypes;
    public float equalityThreshold;
    public List<WeatherEffect> activeEffects = new List<WeatherEffect>();

	public void ProcessColor(Color c, Transform root){

        WeatherEffect[] shouldBeActive = GetEffectsForColor(c);

        for (int i = 0; i < activeEffects.Count; i++)
        {
            // Ending an effect only asks it to wind down; it stays in the list until Update sees
            // it completed.
            if (Contains(shouldBeActive, activeEffects[i])) continue;
            EndEffect(activeEffects[i]);
        }

        if (shouldBeActive.Length == 0) return;

        for (int i = 0; i < shouldBeActive.Length; i++)
        {
            // IsActive also refreshes an instance that is already running, so a repeated color
            // renews it instead of spawning a duplicate.
            if (IsActive(shouldBeActive[i])) continue;
            BeginEffect(shouldBeActive[i],root);
        }
	}

    WeatherEffect[] GetEffectsForColor(Color c)
    {
        List<WeatherEffect> effects = new List<WeatherEffect>();

        for (int i = 0; i < weatherTypes.Length; i++)
        {

            if (weatherTypes[i].greyScaleOnly)
            {
                if (!ColorUtilities.IsGreyscale(c)) continue;
                effects.Add(weatherTypes[i].weatherPrefab);
            }
            else
            {
                if (ColorUtilities.ApproximatelyEqual(weatherTypes[i].color, c,equalityThreshold))
                {
                    effects.Add(weatherTypes[i].weatherPrefab);
                }
            }
        }

        return effects.ToArray();
    }

    void Update()
    {
        for(int i=0;i<activeEffects.Count;i++ )
        {
            activeEffects[i].UpdateEffect(Time.deltaTime);
            if (activeEffects[i].IsCompleted())
            {
                activeEffects[i].Destroy();
                activeEffects.RemoveAt(i);
                // Step back so the element that shifted into this slot is not skipped.
                i--;
            }
        }
    }

    void BeginEffect(WeatherEffect effect, Transform root)
    {
        WeatherEffect inst = Instantiate(effect) as WeatherEffect;
        inst.name = effect.name;
        inst.transform.position = root.position;
        inst.transform.rotation = root.rotation;
    	activeEffects.Add(inst);
        inst.BeginEffect();
    }

    void EndEffect(WeatherEffect effect)
    {
        effect.EndEffect();
    }

    bool Contains(WeatherEffect[] w, WeatherEffect e)
    {
        for (int i = 0; i < w.Length; i++)
        {
            if (w[i].GetWeatherName() == e.GetWeatherName()) return true;
        }
        return false;
    }

    bool IsActive(WeatherEffect effect)
    {
        for (int i = 0; i < activeEffects.Count; i++){
            if (activeEffects[i].GetWeatherName() == effect.GetWeatherName())
            {
                activeEffects[i].Refresh();
                return true;
            }
        }
        return false;
    }

}
