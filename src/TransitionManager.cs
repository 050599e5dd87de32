/*
 * Fades a palette from its current colors to a target over timeToTransition seconds, pushing each
 * blended palette to targetColorable once per frame. Only one coroutine runs at a time: a request
 * made during a fade restarts the timer and makes the last blended palette the new start, so the
 * running loop carries on from there. On the very first request there is no start palette, so the
 * target is only recorded as current and the fade is skipped.
 */
using UnityEngine;
using System.Collections;

public class TransitionManager : MonoBehaviour {
    private static TransitionManager _instance;
    public static TransitionManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TransitionManager>();
            }

            return _instance;
        }
    }

    Color[] currentColor;
    Color[] targetColor;
    Color[] transitionColor;
    public ColorableEntity targetColorable;
    public float timeToTransition;
    float currentTime = 0f;
    float n;
    bool isTransitioning = false;

    /// <summary>
    /// Clearing the cached instance makes the next lookup search the scene again.
    /// </summary>
    void OnEnable()
    {
        _instance = null;
    }

    public static void TransitionTo(Color[] colors)
    {
        instance.TransitionColorsTo(colors);
    }

    public void TransitionColorsTo(Color[] colors)
    {
        ResetTimer();
        targetColor = (Color[])colors.Clone();

        // Starting from the palette currently on screen keeps a mid-fade retarget from jumping.
        if (transitionColor != null)
        {
            for (int i = 0; i < transitionColor.Length; i++)
            {
                currentColor[i] = transitionColor[i];
            }
        }

        if(transitionColor == null)
        {
            transitionColor = (Color[])colors.Clone();
        }

        if (!isTransitioning)
        {
            StartCoroutine(TransitionColors());
        }
    }

    IEnumerator TransitionColors()
    {
        isTransitioning = true;
        //Handle case where we have not transitioned before
        bool firstRun = false;
        if (currentColor == null)
        {
            currentColor = targetColor;
            targetColorable.SetColor(transitionColor);
            firstRun = true;
        }

        while (n < 1 && !firstRun)
        {

            currentTime += Time.deltaTime;
            // n is the fade fraction; e.g. 0.5 s into a 2 s transition gives 0.25, and the loop
            // ends once it reaches 1.
            n = currentTime / timeToTransition;

            for (int i = 0; i < transitionColor.Length; i++)
            {
                transitionColor[i] = Color.Lerp(currentColor[i], targetColor[i], n);
            }

            targetColorable.SetColor(transitionColor);

            yield return new WaitForEndOfFrame();
        }
        currentColor = targetColor;
        isTransitioning = false;
    }

    void ResetTimer()
    {
        n = 0;
        currentTime = 0;
    }

}
