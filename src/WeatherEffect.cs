/*
 * Base for weather effects driven by the controller: subclasses call Complete when they finish,
 * and Destroy removes the game object, whose removal calls the OnDestroy hook.
 */
using UnityEngine;

public abstract class WeatherEffect : VariableQualityObject {
    bool completed = false;

    public abstract void BeginEffect();
    public abstract void UpdateEffect(float deltaTime);
    public abstract void Refresh();
    public abstract void EndEffect();
    public abstract void OnDestroy();

    public string GetWeatherName()
    {
        return name;
    }

    public void Complete()
    {
        completed = true;
    }

    public bool IsCompleted()
    {
        return completed;
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

}
