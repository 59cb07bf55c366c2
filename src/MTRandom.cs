using System;

/// <summary>
/// Mersenne Twister (MT19937) random numbers: a seed always gives the same sequence, so levels
/// seeded with their progress repeat.
/// </summary>
public class MTRandom
{
    const int N = 624;
    const int M = 397;
    const uint MATRIX_A = 0x9908b0dfU;
    const uint UPPER_MASK = 0x80000000U;
    const uint LOWER_MASK = 0x7fffffffU;

    uint[] m_state = new uint[N];
    int m_index;

    /// <summary>
    /// Seeded from the clock until SetSeed is called.
    /// </summary>
    public MTRandom()
    {
        SetSeed(Environment.TickCount);
    }

    public void SetSeed(int seed)
    {
        m_state[0] = (uint)seed;
        for (int i = 1; i < N; ++i)
        {
            m_state[i] = 1812433253U * (m_state[i - 1] ^ (m_state[i - 1] >> 30)) + (uint)i;
        }
        m_index = N;
    }

    /// <summary>
    /// A uniform value in [0, 1], or in [0, 1) when includeOne is false.
    /// </summary>
    public float value(bool includeOne = true)
    {
        uint bits = NextUInt() >> 8;
        return includeOne ? bits / 16777215.0f : bits / 16777216.0f;
    }

    uint NextUInt()
    {
        if (m_index >= N)
        {
            Twist();
        }

        uint y = m_state[m_index++];
        y ^= y >> 11;
        y ^= (y << 7) & 0x9d2c5680U;
        y ^= (y << 15) & 0xefc60000U;
        y ^= y >> 18;
        return y;
    }

    void Twist()
    {
        for (int i = 0; i < N; ++i)
        {
            uint y = (m_state[i] & UPPER_MASK) | (m_state[(i + 1) % N] & LOWER_MASK);
            m_state[i] = m_state[(i + M) % N] ^ (y >> 1) ^ ((y & 1U) != 0 ? MATRIX_A : 0U);
        }
        m_index = 0;
    }
}
