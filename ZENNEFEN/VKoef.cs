using System;

namespace ZENNEFEN
{
  public struct VKoef
  {
    public float A, B, C;
    public float D, E;
    public float l;

    /// <summary>
    /// Builds a band around the straight line from (Xmin, Vmin) to (Xmax, Vmax). Its half-width is
    /// l at the midpoint and 0 at both ends. With Vmin=2, Vmax=6, Xmin=0, Xmax=4, l=1, X=2 gives
    /// VMIN 3 and VMAX 5.
    /// </summary>
    public VKoef(float Vmin, float Vmax, int Xmin, int Xmax,float l)
    {
      // При равных границах C и E были бы нулями: берется единичный диапазон от Xmin, так что
      // при X = Xmin полоса не выносится за диапазон и VMIN не больше VMAX.
      if (Xmax == Xmin)
      {
        Xmax = Xmin + 1;
      }
      A = Vmax - Vmin;
      B = Vmin * Xmax - Vmax * Xmin;
      C = Xmax - Xmin;
      D = System.Convert.ToSingle((System.Convert.ToSingle(Xmax) + Xmin) / 2.0);
      E = System.Convert.ToSingle(Math.Pow((System.Convert.ToSingle(Xmax) - Xmin) / 2.0, 2));
      this.l = l;
    }

    public float VMIN(int X)
    {
      float v = (A * X + B) / C - ((float)Math.Pow(-D + X, 2) * (-1) * l / E + l);
      // Lower bound is clamped to 0.1, so it never drops to zero or below.
      v = v < 0.1 ? (float)0.1 : v;
      return v;
    }

    public float VMAX(int X)
    {
      return (A * X + B) / C + ((float)Math.Pow(-D + X, 2) * (-1) * l / E + l);
    }
  }
}
