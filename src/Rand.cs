using System;

namespace MildMayhem;

/// <summary>Pure, deterministic random from ints: the same seed always yields the same result
/// on every client, with no state to drift between peers.</summary>
internal static class Rand
{
    /// <summary>Murmur-style integer finalizer: cheap avalanche so nearby ints don't form
    /// correlated streams.</summary>
    public static uint Mix(uint x)
    {
        x ^= x >> 16; x *= 0x85ebca6b; x ^= x >> 13; x *= 0xc2b2ae35; x ^= x >> 16;
        return x;
    }

    /// <summary>Deterministic System.Random from a composed int seed (positive).</summary>
    public static System.Random Make(int seed) { return new System.Random((int)(Mix((uint)seed) & 0x7fffffff)); }

    /// <summary>Deterministic uniform float in [0,1) from an int seed.</summary>
    public static float Unit(int seed) { return (Mix((uint)seed) >> 8) / 16777216f; }
}
