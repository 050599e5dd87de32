/*
 * Plays a particle weather system chosen by quality level and bends its particles against the
 * player's motion so the weather seems to move with the map. BeginEffect sets scene fog and starts
 * playback, EndEffect stops emission and clears fog, and the effect completes once no particles
 * are alive. A quality change stops both systems and restarts only the current one if either was
 * alive.
 */
using UnityEngine;

public class ParticleWeather : WeatherEffect
{
    public ParticleSystem weatherParticle_highQuality;
    public ParticleSystem weatherParticle_lowQuality;
    Vector2 movement = Vector2.zero;
    float moveSpeed;
    public string audioKey;
    public bool fogEnabled;

    public ParticleSystem weatherParticle
    {
        get
        {
            PlatformOptimizer.QualityLevel level = PlatformOptimizer.GetCurrentQualityLevel();
            if (level == PlatformOptimizer.QualityLevel.High)
            {
                return weatherParticle_highQuality;
            }
            else
            {
                return weatherParticle_lowQuality;
            }
        }
    }

    public override void BeginEffect()
    {
        RenderSettings.fog = fogEnabled;

        if (!weatherParticle.isPlaying)
            weatherParticle.Play();
        // Stored as the reciprocal of the map's movement speed, e.g. speed 4 gives 0.25.
        moveSpeed = 1f / GameMap.GetInstance().GetMovementSpeed();
    }

    public override void UpdateEffect(float deltaTime)
    {
        Vector2 move = GameMap.GetInstance().GetMovementDirection();

        if (!GameMap.GetInstance().GetPlayer().isMoving) move = Vector2.zero;

        // While particles are alive, velocities are rewritten only when the movement vector
        // changes, not every frame.
        if (move == movement && weatherParticle.IsAlive()) return;

        movement = move;

        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[weatherParticle.particleCount];
        weatherParticle.GetParticles(particles);

        for (int i = 0; i < particles.Length; i++)
        {
            Vector3 vel = particles[i].velocity;
            vel.y = moveSpeed * movement.y;
            // x is negated so particles drift opposite to horizontal movement.
            vel.x = moveSpeed * -movement.x;

            particles[i].velocity = vel;
        }

        weatherParticle.SetParticles(particles, particles.Length);

        // Reached on every frame once no particle is alive, so an ended effect completes even
        // while the player stands still.
        if (!weatherParticle.IsAlive()){
            Complete();
        }
    }

    public override void Refresh()
    {
    }

    public override void EndEffect()
    {
        RenderSettings.fog = false;
        weatherParticle.Stop();
    }

    public override void OnDestroy()
    {
    }

    public override void OnInitializeToQuality(PlatformOptimizer.QualityLevel qualityLevel)
    {
    }

    public override void OnQualityLevelChanged(PlatformOptimizer.QualityLevel qualityLevel)
    {
        bool isAlive = false;
        if (weatherParticle_highQuality.IsAlive()
            || weatherParticle_lowQuality.IsAlive())
        {
            isAlive = true;
        }

        weatherParticle_highQuality.Stop();
        weatherParticle_lowQuality.Stop();

        if (isAlive)
        {
            weatherParticle.Play();
        }
    }
}
