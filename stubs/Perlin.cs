// Stand-in for the Perlin noise helper the spark effect uses: three-dimensional gradient noise,
// smooth, in about -1..1, the same for the same input.
using System;

public class Perlin
{
    static readonly int[] permutation = Shuffled();

    static int[] Shuffled()
    {
        int[] p = new int[512];
        for (int i = 0; i < 256; i++) p[i] = i;
        System.Random random = new System.Random(0);
        for (int i = 255; i > 0; i--)
        {
            int j = random.Next(i + 1);
            (p[i], p[j]) = (p[j], p[i]);
        }
        Array.Copy(p, 0, p, 256, 256);
        return p;
    }

    public float Noise(float x, float y, float z)
    {
        int xi = (int)Math.Floor(x) & 255, yi = (int)Math.Floor(y) & 255, zi = (int)Math.Floor(z) & 255;
        x -= (float)Math.Floor(x);
        y -= (float)Math.Floor(y);
        z -= (float)Math.Floor(z);
        float u = Fade(x), v = Fade(y), w = Fade(z);
        int[] p = permutation;
        int a = p[xi] + yi, aa = p[a] + zi, ab = p[a + 1] + zi;
        int b = p[xi + 1] + yi, ba = p[b] + zi, bb = p[b + 1] + zi;
        return Lerp(w,
            Lerp(v, Lerp(u, Grad(p[aa], x, y, z), Grad(p[ba], x - 1, y, z)),
                    Lerp(u, Grad(p[ab], x, y - 1, z), Grad(p[bb], x - 1, y - 1, z))),
            Lerp(v, Lerp(u, Grad(p[aa + 1], x, y, z - 1), Grad(p[ba + 1], x - 1, y, z - 1)),
                    Lerp(u, Grad(p[ab + 1], x, y - 1, z - 1), Grad(p[bb + 1], x - 1, y - 1, z - 1))));
    }

    static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
    static float Lerp(float t, float a, float b) => a + t * (b - a);

    /// <summary>Dot product with one of twelve edge directions of a cube, picked by the hash.</summary>
    static float Grad(int hash, float x, float y, float z)
    {
        int h = hash & 15;
        float u = h < 8 ? x : y;
        float v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
        return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
    }
}
