/*
 * Base for particle-driven weather effects that holds the particle system along with the emission
 * and main modules that subclasses write emission rates and colours through.
 */
using UnityEngine;

public abstract class AbstractWeatherParticles : AbstractWeatherEffect
{
    [SerializeField]
    internal ParticleSystem _particleSystem;

    internal ParticleSystem.EmissionModule _emitor;
    internal ParticleSystem.MainModule _main;

    public abstract override void UpdateComponent(float dayProgress);
    public abstract override void UpdateShaderProperties();
}
