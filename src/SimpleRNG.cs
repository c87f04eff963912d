using System;

/// <summary>
/// State of Marsaglia's multiply-with-carry random number generator, seeded at start.
/// </summary>
public static class SimpleRNG
{
	static uint m_w = 521288629;
	static uint m_z = 362436069;

	public static void SetSeedFromSystemTime()
	{
		long x = DateTime.Now.ToFileTime();
		m_w = (uint)(x >> 16);
		m_z = (uint)(x % 4294967296);
	}
}
