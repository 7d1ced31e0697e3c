/*
 * Reports particle system settings from other clients to the peer with authority. The authority
 * side calls CmdGetParticles each NetUpdate, and the server relays RpcGetParticles unless it has
 * authority. Each receiving client reads emission, lifetime multiplier, colour alpha, playing
 * state, start speed and start size from every listed system and sends them one system at a time
 * through CmdBroadcastParticle. The server relays each as RpcSetParticle, which only the authority
 * side applies. Systems are matched by array index alone, so every peer's filtered array must list
 * the same systems in the same order.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Networking;

public partial class InverseParticlesSync : NetAuthorityBehaviour
{
    /// <summary>
    /// Filled by AddBehaviourToGameObject with only systems that have a renderer and a material;
    /// its indexes are the identifiers sent over the network.
    /// </summary>
    public ParticleSystem[] particles;

    protected override void NetUpdate()
    {
        if (hasAuthority)
        {
            GetParticlesData();
        }
    }

    private void GetParticlesData()
    {
        CallCmdGetParticles();
    }

    [Command(channel = 5)]
    private void CmdGetParticles()
    {
        if (hasAuthority) { return; }
        CallRpcGetParticles();
    }

    [ClientRpc(channel = 5)]
    private void RpcGetParticles()
    {
        if (particles == null || particles.Length == 0) { return; }
        for (int i = 0; i < particles.Length; i++)
        {
            ParticleSystem ps = particles[i];
            ParticleSystemCurveMode mode = ps.main.startSpeed.mode;

            //mode is constant if mode=0, otherwise, it's between constant max min
            float speedMin = mode == ParticleSystemCurveMode.Constant ? ps.main.startSpeed.constant : ps.main.startSpeed.constantMin;
            float speedMax = mode == ParticleSystemCurveMode.Constant ? ps.main.startSpeed.constant : ps.main.startSpeed.constantMax;

            // Start speed travels as two floats plus the mode as an int; for Constant both floats
            // carry the same value, and start size is sent as its constant only.
            CallCmdBroadcastParticle(i,
                ps.emission.enabled,
                ps.main.startLifetimeMultiplier,
                ps.main.startColor.color.a,
               ps.isPlaying,
                (int)mode, speedMin, speedMax,
                ps.main.startSize.constant);
        }
    }

    [Command(channel = 5)]
    private void CmdBroadcastParticle(int particleIndex,
        bool emissionEnabled, float startLifeTime, float startColor,
        bool isPlaying,
        int mode, float speedMin, float speedMax, float startSize)
    {
        CallRpcSetParticle(particleIndex,
                emissionEnabled, startLifeTime, startColor, isPlaying,
                 mode, speedMin, speedMax,
                startSize);
    }

    [ClientRpc(channel = 5)]
    private void RpcSetParticle(int particleIndex, bool emissionEnabled,
        float startLifeTime, float startColor,
        bool isPlaying,
        int mode, float speedMin, float speedMax,
        float startSize)
    {
        if (!hasAuthority)
        {
            return;
        }
        if (particles == null || particleIndex < 0 || particleIndex >= particles.Length || particles[particleIndex] == null)
        {
            return;
        }
        // MainModule and EmissionModule are struct handles that write straight into the particle
        // system, so setting their properties takes effect without assigning them back.
        ParticleSystem.MainModule main = particles[particleIndex].main;
        ParticleSystem.EmissionModule em = particles[particleIndex].emission;
        em.enabled = emissionEnabled;
        main.startLifetimeMultiplier = startLifeTime;
        main.startSize = startSize;

        // MinMaxCurve is a copy, so it is edited and then assigned back to startSpeed. Modes other
        // than Constant and TwoConstants only have their mode changed.
        ParticleSystem.MinMaxCurve curve = main.startSpeed;
        curve.mode = (ParticleSystemCurveMode)mode;
        if (curve.mode == ParticleSystemCurveMode.Constant)
        {
            curve.constant = speedMin;
        }
        else if (curve.mode == ParticleSystemCurveMode.TwoConstants)
        {
            curve.constantMin = speedMin;
            curve.constantMax = speedMax;
        }
        main.startSpeed = curve;

        // Only alpha is synchronised; red, green and blue keep their local values.
        Color c = main.startColor.color;
        c = new Color(c.r, c.g, c.b, startColor);
        main.startColor = c;
        // Play and Stop run only on a state change, so a running system is not restarted on every
        // update.
        if (isPlaying)
        {
            if (!particles[particleIndex].isPlaying)
            {
                particles[particleIndex].Play();
            }
        }
        else
        {
            if (particles[particleIndex].isPlaying)
            {
                particles[particleIndex].Stop();
            }
        }
    }

    protected override bool ShouldAddBehaviour()
    {
        return ObjectUtil.IsNotNull(GetComponentInChildren<ParticleSystem>());
    }

    protected override void AddBehaviourToGameObject()
    {
        particles = GetComponentsInChildren<ParticleSystem>();
        List<ParticleSystem> renderedParticles = new List<ParticleSystem>();
        List<string> materialNames = new List<string>();
        if (particles == null || particles.Length == 0) { return; }
        for (int i = 0; i < particles.Length; i++)
        {
            ParticleSystem ps = particles[i];
            // Systems without a renderer or a material are logged and left out, which shifts the
            // indexes of those after them.
            Renderer rend = ps.GetComponent<Renderer>();
            if (rend == null)
            {
                Debug.LogError("ParticlesSync . Particle system does not have any renderer component. " + ps.gameObject.name + " . Removing from list.");
                continue;
            }
            if (rend.sharedMaterial == null)
            {
                Debug.LogError("ParticlesSync . Particle system's renderer does not have any material set. " + ps.gameObject.name + " . Removing from list.");
                continue;
            }
            renderedParticles.Add(ps);
            materialNames.Add(rend.sharedMaterial.name);
        }
        particles = renderedParticles.ToArray();
    }

    protected override void DefaultConfiguration()
    {
        sendRate = 3;
    }
}
