// Stand-in for Unity's ParticleSystem: while playing it emits particles at emissionRate along its
// forward axis (for duration seconds unless it loops); EngineHost.Step moves and ages them; collision events come from
// EngineHost.ParticleCollision, which a system with collisionEnabled calls itself for each particle that passes
// through the top face of an active MeshCollider's mesh bounds (the ground mesh is flat). Nothing is drawn.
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
        // Stand-in setting: Unity 4 turns a system's collision module on in the scene, not from scripts.
        public bool collisionEnabled;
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
            List<(GameObject, Vector3)> hits = new List<(GameObject, Vector3)>();
            for (int i = particles.Count - 1; i >= 0; i--) {
                Particle p = particles[i];
                Vector3 from = p.position;
                p.lifetime -= deltaTime;
                p.position += p.velocity * deltaTime;
                (GameObject, Vector3)? hit = collisionEnabled ? Hit(from, p.position) : null;
                if (hit != null) hits.Add(hit.Value);
                if (p.lifetime <= 0 || hit != null) particles.RemoveAt(i);
                else particles[i] = p;
            }
            foreach ((GameObject other, Vector3 intersection) in hits) EngineHost.ParticleCollision(this, other, intersection);
            if (!emitting) return;
            playTime += deltaTime;
            if (!loop && playTime >= duration) emitting = false;
            toEmit += emissionRate * deltaTime;
            int count = (int)toEmit;
            toEmit -= count;
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
                particles.Add(new Particle { position = transform.position, velocity = transform.forward * startSpeed, lifetime = startLifetime, startLifetime = startLifetime });
        }

        // The collider whose mesh bounds' top face the move from a to b passes through, and where.
        static (GameObject, Vector3)? Hit(Vector3 a, Vector3 b) {
            foreach (GameObject g in GameObject.all) {
                MeshCollider c = g.activeInHierarchy ? g.GetComponent<MeshCollider>() : null;
                if (c == null || c.sharedMesh == null) continue;
                Vector3 min = c.transform.TransformPoint(c.sharedMesh.boundsCenter - c.sharedMesh.boundsSize / 2);
                Vector3 max = c.transform.TransformPoint(c.sharedMesh.boundsCenter + c.sharedMesh.boundsSize / 2);
                if (a.y == b.y || (a.y - max.y) * (b.y - max.y) > 0) continue;
                Vector3 at = Vector3.Lerp(a, b, (a.y - max.y) / (a.y - b.y));
                if (at.x >= Mathf.Min(min.x, max.x) && at.x <= Mathf.Max(min.x, max.x) && at.z >= Mathf.Min(min.z, max.z) && at.z <= Mathf.Max(min.z, max.z)) return (g, at);
            }
            return null;
        }
    }
}
