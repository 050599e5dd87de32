// Stand-in for Unity's ParticleSystem: while playing it emits particles at emissionRate along its
// forward axis (for duration seconds unless it loops); EngineHost.Step moves and ages them; collision events come from
// EngineHost.ParticleCollision. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class ParticleSystem : Component {
        public struct Particle {
            public Vector3 position, velocity;
            public float lifetime, startLifetime;
        }

        public struct CollisionEvent {
            public Vector3 intersection, normal, velocity;
        }

        public float emissionRate = 10, startLifetime = 5, startSpeed = 5;
        public int maxParticles = 1000;
        public bool playOnAwake = true, loop = true;
        public float duration = 5;
        bool emitting;
        float toEmit, playTime;
        List<Particle> particles = new List<Particle>();
        [NonSerialized] internal List<(GameObject other, CollisionEvent e)> collisions = new List<(GameObject, CollisionEvent)>();

        public void Play() { emitting = true; playTime = 0; }
        public void Stop() { emitting = false; }
        public bool isPlaying { get { return emitting; } }
        public bool IsAlive() { return emitting || particles.Count > 0; }
        public int particleCount { get { return particles.Count; } }

        public int GetParticles(Particle[] array) {
            int n = Math.Min(array.Length, particles.Count);
            particles.CopyTo(0, array, 0, n);
            return n;
        }

        public void SetParticles(Particle[] array, int size) {
            particles = new List<Particle>(array);
            particles.RemoveRange(size, array.Length - size);
        }

        public int safeCollisionEventSize { get { return collisions.Count; } }

        public int GetCollisionEvents(GameObject go, CollisionEvent[] collisionEvents) {
            int n = 0;
            foreach ((GameObject other, CollisionEvent e) in collisions)
                if (other == go && n < collisionEvents.Length) collisionEvents[n++] = e;
            return n;
        }

        internal override void Activated() { if (playOnAwake) Play(); }

        internal void Advance(float deltaTime) {
            for (int i = particles.Count - 1; i >= 0; i--) {
                Particle p = particles[i];
                p.lifetime -= deltaTime;
                p.position += p.velocity * deltaTime;
                if (p.lifetime <= 0) particles.RemoveAt(i);
                else particles[i] = p;
            }
            if (!emitting) return;
            playTime += deltaTime;
            if (!loop && playTime >= duration) emitting = false;
            toEmit += emissionRate * deltaTime;
            int count = (int)toEmit;
            toEmit -= count;
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
                particles.Add(new Particle { position = transform.position, velocity = transform.forward * startSpeed, lifetime = startLifetime, startLifetime = startLifetime });
        }
    }
}
