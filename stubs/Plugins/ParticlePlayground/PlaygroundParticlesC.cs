// Stand-in for Particle Playground's particle system: settings and scripted emissions are kept, nothing is simulated or drawn.
using UnityEngine;

namespace ParticlePlayground
{
    public class PlaygroundParticlesC : MonoBehaviour
    {
        public bool emit = true;
        public int particleCount = 1000;
        public float velocityScale = 1f;
        public bool applyParticleMask;
        public int particleMask;
        public Vector3 scriptedEmissionPosition;
        public Vector3 initialVelocityMin;
        public Vector3 initialVelocityMax;
        private int m_Next;

        // Scripted emission of one particle; returns the index of the particle it used.
        public int Emit()
        {
            int index = m_Next;
            m_Next = (m_Next + 1) % Mathf.Max(particleCount, 1);
            return index;
        }
    }
}
