/*
 * Provides 2D geometry for an axonometric drawing: ExtenceF holds a box by two corners, PointF3D a
 * 3D point, and AxonoDir a 2D direction tagged with a PoluOs kind. Direction keeps a table of six
 * standard directions and classifies a segment from inPoint to outPoint by normalizing it and
 * matching it against that table, falling back to a nonStandart direction. AxonoUlitka stores a
 * fixed set of 2D points, built from 3D points or by shifting another instance, and draws them as
 * a curve followed by a polyline.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization.Formatters.Soap;
using CommonUse;

using XMLOutPut;

namespace ZENNEFEN
{
  public struct ExtenceF
  {
    public PointF lt, rb;

    /// <summary>
    /// Both corners start at the given point, so Width and Height are 0.
    /// </summary>
    public ExtenceF(float x, float y)
    {
      lt = new PointF(x, y);
      rb = new PointF(x, y);
    }

    public float Width
    {
      get
      {
        return rb.X - lt.X;
      }
    }

    public float Height
    {
      get
      {
        return rb.Y - lt.Y;
      }
    }
  }

  [Serializable]
  public struct PointF3D
  {
    public float x, y, z;

    public PointF3D(float x, float y, float z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }
  }

  [Serializable]
  public struct AxonoDir
  {
    public PoluOs poluOs;
    public float x, y;
    /// <summary>
    /// Boxed so that null can mark a direction with no slope, in which case k throws.
    /// </summary>
    private object _k;
    public float k
    {
      get
      {
        if(_k == null)
          throw new Exception("коэффициент k не определен, не должно быть обращения к нему");
        return (float)_k;
      }
    }

    public AxonoDir(float x_, float y_, PoluOs poluOs_)
    {
      x = x_;
      y = y_;
      poluOs = poluOs_;
      // Standard axis directions get null and must not read k; nonStandart stores slope y / x,
      // e.g. (0.6, 0.8) gives about 1.333.
      switch (poluOs)
      {
        case PoluOs.pAxono:
        case PoluOs.nAxono:
          _k = -1f;
          break;
        case PoluOs.nonStandart:
          _k = y / x;
          break;
        default:
          _k = null;
          break;
      }
    }
  }

  [Serializable]
  public class Direction
  {
    AxonoDir[] axonoDirs;

    public static double Angle(Dir3D firstDir3D, Dir3D secondDir3D)
    {
      double dotProduct = firstDir3D.x * secondDir3D.x + firstDir3D.y * secondDir3D.y + firstDir3D.z * secondDir3D.z;

      // Gives the angle in degrees only for unit vectors; e.g. a dot product of 0 yields 90.
      return Math.Acos(dotProduct) * 180 / Math.PI;
    }

    public static bool Complanar(Dir3D[] dirs3D)
    {
      // With fewer than three vectors the loop never runs and true is returned.
      for (int i = 2; i < dirs3D.Length; i++)
      {
        // смешанное произведение векторов <0, 1, i> = 0
        float mixedProduct = dirs3D[0].x * (dirs3D[1].y * dirs3D[i].z - dirs3D[1].z * dirs3D[i].y)
            + dirs3D[0].y * (dirs3D[1].z * dirs3D[i].x - dirs3D[1].x * dirs3D[i].z)
            + dirs3D[0].z * (dirs3D[1].x * dirs3D[i].y - dirs3D[1].y * dirs3D[i].x);
        if (mixedProduct != 0)
          return false;
      }
      return true;
    }

    public Direction()
    {
      axonoDirs = new AxonoDir[6];
      axonoDirs[0] = new AxonoDir(1, 0, PoluOs.pX);
      axonoDirs[1] = new AxonoDir(-1, 0, PoluOs.nX);
      axonoDirs[2] = new AxonoDir(0, 1, PoluOs.pY);
      axonoDirs[3] = new AxonoDir(0, -1, PoluOs.nY);

      axonoDirs[4] = new AxonoDir(0.7071f, -0.7071f, PoluOs.pAxono);
      axonoDirs[5] = new AxonoDir(-0.7071f, 0.7071f, PoluOs.nAxono);
    }

    public void GetAxonoDir(PointF inPoint, PointF outPoint, out AxonoDir axonoDir)
    {
      PointF difPoint = new PointF(outPoint.X - inPoint.X, outPoint.Y - inPoint.Y);
      float length = (float)Math.Sqrt(difPoint.X * difPoint.X + difPoint.Y * difPoint.Y);
      // Normalizes only when the length is not already about 1, e.g. (3,4) becomes (0.6, 0.8).
      if (!FSingle.F1EqualF2(length, 1))
      {
        difPoint.X = difPoint.X / length;
        difPoint.Y = difPoint.Y / length;
      }

      // Returns the first table entry whose components match within FSingle.F1EqualF2; a
      // difference of (3,0) maps to the pX entry.
      for (int i = 0; i <= axonoDirs.GetUpperBound(0); i++)
      {
        if (FSingle.F1EqualF2(difPoint.X, axonoDirs[i].x) && FSingle.F1EqualF2(difPoint.Y, axonoDirs[i].y))
        {
          axonoDir = axonoDirs[i];
          return;
        }
      }
      axonoDir = new AxonoDir(difPoint.X, difPoint.Y, PoluOs.nonStandart);
    }
  }

  [Serializable]
  public struct AxonoUlitka
  {
    public PointF[] ulitkaPoints;
    public PointF inPoint
    {
      get
      {
        // Index 0 is the entry point and index 8 the exit point; Draw also reads indices 9 and 10,
        // so at least eleven points are needed.
        return ulitkaPoints[0];
      }
      set
      {
        ulitkaPoints[0] = value;
      }
    }

    public PointF outPoint
    {
      get
      {
        return ulitkaPoints[8];
      }
    }

    public PointF this[int i]
    {
      get
      {
        return ulitkaPoints[i];
      }
    }

    public AxonoUlitka(AxonoUlitka axonoUlitka, float deltaX, float deltaY)
    {
      ulitkaPoints = new PointF[axonoUlitka.ulitkaPoints.Length];
      for (int i = 0; i < ulitkaPoints.Length; i++)
        ulitkaPoints[i] = new PointF(axonoUlitka[i].X + deltaX, axonoUlitka[i].Y + deltaY);
    }

    public AxonoUlitka(PointF3D[] ulitkaPoints_)
    {
      int i = 0;
      ulitkaPoints = new PointF[ulitkaPoints_.Length];
      foreach (PointF3D p3d in ulitkaPoints_)
      {
        ulitkaPoints[i++] = SVent.ConvertPointF3DTo2D(p3d);
      }
    }

    public void Draw(Graphics graphics, Pen pen)
    {
      // Point 0 is not drawn; the curve runs through points 1 to 8 and the lines continue from 8
      // through 10.
      graphics.DrawCurve(pen, new PointF[] {
                                                ulitkaPoints[1],
                                                ulitkaPoints[2],
                                                ulitkaPoints[3],
                                                ulitkaPoints[4],
                                                ulitkaPoints[5],
                                                ulitkaPoints[6],
                                                ulitkaPoints[7],
                                                ulitkaPoints[8]}
        );
      graphics.DrawLines(pen, new PointF[] {
                                                ulitkaPoints[8],
                                                ulitkaPoints[9],
                                                ulitkaPoints[10]
                                            });
    }
  }
}
