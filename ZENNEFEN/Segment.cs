/*
 * Models one straight duct run of a ventilation network, lying between a back path and a forward
 * path (pathP), with a direction, length, cross-section (cutOut), material and flow q. dzetaShot
 * pulls friction parameters from the odds holder to compute the friction loss RL. P adds RL, the
 * local losses Z and r, and SimpleCalc sums these totals along the chain toward the network end.
 * The many methods taking a ref object argument are applied by traversals such as
 * DoUntilEndOfCutOut to every segment they reach. Setters that change geometry, flow or material
 * clear Valid so cached results are recomputed; other members draw the segment, write XML, DXF and
 * AutoLISP output, and choose standard cross-sections.
 */
using System;
using System.Collections;
using System.CodeDom;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;
using CommonUse;

using ZENNEFEN.DataSets;
using PRESENTATION;

namespace ZENNEFEN
{
    [Serializable]
    public class Segment : TwoBindPointElement, IVector3D
    {
        /// <summary>
        /// Signature shared by DrawCircle and drawNothing: draw marker number i at pointF3D along
        /// paintDir3D, with pointF3D passed by ref so the callee can move it past what it drew.
        /// </summary>
        public delegate void DrawSomething(Graphics graphics, Pen pen, uint i, ref PointF3D pointF3D, Dir3D paintDir3D);
        /// <summary>
        /// Adds this segment's material surface, perimeter times length, to the running "SMaterial"
        /// total in the ListDictionary p; a missing key counts as 0. For example, perimeter 0.8 and
        /// length 2 add 1.6. Any exception, such as p not being a ListDictionary, is swallowed and
        /// leaves the total unchanged.
        /// </summary>
        public void Stat(ref  object p)
        {
            try
            {
                ListDictionary dic_ = p as ListDictionary;

                int pass = Convert.ToInt32(dic_["Pass"]);

                // keys and add_values are parallel arrays, so index i pairs each dictionary key
                // with the amount added to it.
                string[] keys = new string[] { "SMaterial" };
                float[] add_values = new float[] { cutOut.Perimetr * length };

                for (int i = 0; i < keys.Length; i++)
                {
                    object ob_ = dic_[keys[i]];
                    // The unboxing cast requires the stored value to be a boxed float; any other
                    // numeric type throws and is swallowed by the catch below.
                    float last_value = ob_ == null ? 0f : (float)ob_;
                    dic_[keys[i]] = add_values[i] + last_value;
                }

            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Multiplier "n" from the last dzetaShot, applied to the friction loss; NaN when it could
        /// not be read or after a material change.
        /// </summary>
        protected float _n;
        /// <summary>
        /// Backing field for materialID; the setter, not this field, must be used so that the
        /// roughness cache is reset.
        /// </summary>
        protected int _materialID;
        /// <summary>
        /// Boxed roughness cache for Asperity; null means not yet looked up for the current
        /// material.
        /// </summary>
        protected object Asperity_;
        /// <summary>
        /// Last value computed by the Z getter; it is overwritten on every read.
        /// </summary>
        protected float _Z;
        /// <summary>
        /// Friction loss n · length · specific loss, computed in dzetaShot and returned through RL.
        /// </summary>
        protected float _RL;
        /// <summary>
        /// End point in 3D, kept equal to the start point (backPath.outPointF3D) plus _length times
        /// _dir3D by every geometry setter.
        /// </summary>
        protected PointF3D _outPointF3D;
        /// <summary>
        /// Counts behind IntersectionsCount and ClosenessCount; their setters keep the matching
        /// ConditionType flags in step with them.
        /// </summary>
        protected int _IntersectionsCount;
        protected int _ClosenessCount;
        protected Dir3D _dir3D;
        /// <summary>
        /// Length in drawing units; writing the length property, not this field, is what moves the
        /// end point.
        /// </summary>
        protected float _length;
        /// <summary>
        /// 2D projection of the segment from start to end, used for drawing, hit tests and DXF/LSP
        /// output.
        /// </summary>
        protected AxonoVector _axonoVector;

        /// <summary>
        /// Resolves a parameter name to a getter delegate for Asperity, F and Dekv, and hands every
        /// other name to the base class. If the base class does not know the name either, dg is set
        /// to GetAllowedParameters and false is returned, so the caller can still show the list of
        /// valid names.
        /// </summary>
        public override bool GetParam(string name, out object dg)
        {

            switch (name)
            {
                
                case "Asperity":
                    dg = new dgGetParam(GetAsperity);
                    break;
                case "F":
                    dg = new dgGetParam(GetF);
                    break;
                case "Dekv":
                    dg =new dgGetParam(GetDekv);
                    break;
                default:
                    if (!base.GetParam(name, out dg))
                    {
                        dg = new dgGetParam(GetAllowedParameters);
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Lists this class's three parameters with their units (mm, mm, m²) and then appends the
        /// base class list.
        /// </summary>
        public override object GetAllowedParameters()
        {
            return "Dekv:[мм] эквивалентный диаметр сечения воздуховода\n" +
"Asperity:[мм] шероховатость поверхности воздуховода\n" +
"F:[м2] площадь сечения воздуховода\n" + base.GetAllowedParameters();
        }


        /// <summary>
        /// Cross-section area boxed as object to fit the dgGetParam delegate; GetAllowedParameters
        /// gives the unit as m².
        /// </summary>
        public virtual object GetF()
        {
            return cutOut.Area;
        }

        /// <summary>
        /// Equivalent diameter from cutOut.Dg(), in millimetres according to GetAllowedParameters;
        /// dzetaShot divides by the same value.
        /// </summary>
        public virtual object GetDekv()
        {
            return cutOut.Dg();
        }

        public override string TwoBindID
        {
            get
            {
                // Material 3 always reports parameter set "002", whatever ID is stored.
                if (materialID == 3) return "002";
                return base.TwoBindID;
            }
        }

        /// <summary>
        /// Fills a parameter dictionary with t, ro, n and either Lambda or R for parameter set
        /// TwoBindID, then derives _sqrVrodiv2 and the friction loss _RL. A set ID of "0" means no
        /// parameters and returns null. When the requested ID differs from this segment's own, a
        /// new dictionary is used so the cached Kmc keeps its contents; otherwise Kmc itself is
        /// cleared and refilled.
        /// </summary>
        public override ListDictionary dzetaShot(string TwoBindID, bool SetTwoBindID)
        {
            ListDictionary fg = null;
            if (TwoBindID == "0") return null;
            if (this.TwoBindID != TwoBindID)
            {
                  fg = new ListDictionary();
            }
            else
            {
                fg = Kmc;
            }
            fg.Clear();

            // GetParams is given the dictionary to fill; the dictionary it returns is the one used
            // from here on.
            fg = PRESENTATION.Chief.Instance.oddsHolder.GetParams(
                fg,
                this,
                TwoBindID,
                SetTwoBindID,
                new string[] { "t", "ro", "n", "Lambda|R" },
                "TwoBindPointElement");

            // parseFault collects the names of unreadable values as a comma list, e.g. "ro,n".
            // Convert.ToSingle turns a missing key into 0, not NaN, so only values stored as NaN
            // are reported.
            string parseFault = "";
            string s;
            float value, specificLoss;

            s = "t";
            // t is only checked for NaN; no other use of it is made here.
            value = Convert.ToSingle(fg["t"]);
            if (float.IsNaN(value)) parseFault += (parseFault == "" ? "" : ",") + s;

            s = "ro";
            _sqrVrodiv2 = float.NaN;
            // Dynamic pressure Vfact² · ro / 2, e.g. Vfact 5 and ro 1.2 give 15. It stays NaN when
            // ro is NaN.
            value = Convert.ToSingle(fg[s]);
            if (float.IsNaN(value))
                parseFault += (parseFault == "" ? "" : ",") + s;
            else
                _sqrVrodiv2 = Convert.ToSingle(Math.Pow(Vfact, 2) * value / 2d);

            // Lambda is preferred over R when both are present. If neither key exists,
            // specificLoss stays NaN, so _RL becomes NaN without any parse message.
            specificLoss = float.NaN;
            if (fg.Contains("Lambda"))
            {
                s="Lambda";
                // Darcy form: λ times dynamic pressure divided by diameter, with 1000 turning the
                // millimetre Dg into metres. For example, λ 0.02, dynamic pressure 15 and Dg 200
                // give 1.5 per unit length.
                value = Convert.ToSingle(fg[s]);
                if (float.IsNaN(value))
                    parseFault += (parseFault == "" ? "" : ",") + s;
                else
                    specificLoss = value * _sqrVrodiv2 * 1000f / cutOut.Dg(); 
            }
            else if (fg.Contains("R"))
            {
                s = "R";
                // R is taken as a ready specific loss per unit length, with no conversion.
                value = Convert.ToSingle(fg[s]);
                if (float.IsNaN(value))
                    parseFault += (parseFault == "" ? "" : ",") + s;
                else
                    specificLoss = value;
            } 

            s = "n";
            value = Convert.ToSingle(fg[s]);
            if (float.IsNaN(value)) parseFault += (parseFault == "" ? "" : ",") + s;
            _n = value;

            // The status message is suppressed while the WriteXMLlite status flag is set; it names
            // the failed values and the segment as number.subNumber.
            if (!MyConfig.testStatusFlag(StatusFlagType.WriteXMLlite) && parseFault != "") CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Не удалось посчитать {2} на участке {0}.{1}", number, subNumber(), parseFault));


            // Total friction loss, e.g. n 1, length 10 and specific loss 1.5 give 15; any NaN
            // factor makes the result NaN.
            _RL = _n * length * specificLoss;
             
            return fg;

        }

        /// <summary>
        /// Returns NaN whenever query("n") is false; otherwise it returns the value stored by the
        /// last dzetaShot.
        /// </summary>
        public float n
        {
            get
            {
                if (!query("n")) return float.NaN;
                return _n;
            }
        }

        /// <summary>
        /// Setting the material clears Valid and drops the roughness cache, so the next Asperity
        /// read looks up the new material.
        /// </summary>
        public int materialID
        {
            get { return _materialID; }
            set
            {
                Valid = false;
                _materialID = value;
                Asperity_ = null;
            }
        }
        /// <summary>
        /// Шероховатость [мм]
        /// </summary>
        public float Asperity
        {
            get
            {
                // Cached after the first successful lookup; a missing row or null value leaves the
                // cache null and gives 0 (no roughness, as for the type-size lists).
                if (Asperity_ == null)
                {
                    try
                    {
                        DataRow row = Chief.Instance.materialsHolder.GetMaterial(materialID);
                        if (row != null && row["Asperity"] != DBNull.Value)
                        {
                            Asperity_ = Convert.ToSingle(row["Asperity"], Chief.numberFormatInfo);
                            return (float)Asperity_;
                        }
                    }
                    catch
                    {
                        // On an exception the cache stays null and 0 is returned, so every later
                        // read retries the lookup and repeats this message.
                        CtrlUser.Instance.RaiseStatusMessageOccur("Невозможно определить шероховатость для текущего материала");
                    }
                }
                return Asperity_ == null ? 0f : (float)Asperity_;
            }
    }

        /// <summary>
        /// Boxes Asperity for the dgGetParam delegate used by GetParam.
        /// </summary>
        public virtual object GetAsperity()
        { return  Asperity; }

        /// <summary>
        /// For a zero-length segment (a side opening), derives the area from the velocity at the
        /// following knot instead of keeping the assigned size; velocity and n become NaN. Returns
        /// true when it adjusted the section and false for any segment with non-zero length.
        /// </summary>
        private bool correctCutOut()
        {

            if (CommonUse.FSingle.F1EqualF2(length, 0.0))
            {
                _Vfact = float.NaN;
                _n = float.NaN;

                // With no forward path there is no knot to take a velocity from, so the area is
                // set to NaN.
                if (pathP == null)
                { 
                    e.AssignArea(float.NaN);
                    return true;
                }

                // The forward knot's dzetaShot runs first so that its Vz is current before the
                // area is derived from it.
                Knot thisKnot = pathP.forthMK;
                thisKnot.dzetaShot();
                CutOut cut = cutOut;
                // Area = q / (3600 · Vz), the same velocity relation used elsewhere in this class;
                // for example, q 1800 and Vz 2 give 0.25.
                cut.AssignArea(q / (3600f * thisKnot.Vz));
                e = cut;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Assigning a section clears Valid, lets correctCutOut override the area of a zero-length
        /// segment, and then clears Valid on the knots at both ends, since their losses depend on
        /// this section.
        /// </summary>
        public override CutOut cutOut
        {
            get { return e; }
            set
            {
                Valid = false;
                 e = value;
                correctCutOut();
                if (pathP != null)
                {
                     pathP.forthMK.Valid = false;
                }
                 
                if (backPath != null)
                {
                     backPath.backMK.Valid = false;
                }
            }
        }

        /// <summary>
        /// Local losses Z4 + Z0. Reading this property has side effects: it stores Z0 in the back
        /// knot's "Poteri" entry, and it stores Z4 in the forward knot's entry when the forward
        /// path is the last one.
        /// </summary>
        public override  float Z
        {
            get
            {
                _Z = Z4 + Z0;
                if (pathP.IsLast())
                {
                    pathP.forthMK["Poteri"] = Z4;
                }
                // The this != null test always holds, so Z0 is written to the back knot on every
                // read.
                if (this != null)
                {
                    backPath.backMK["Poteri"] = Z0;
                }
                return _Z;
            }
        }
        
        /// <summary>
        /// Returns NaN whenever query("RL") is false; otherwise it returns _RL from the last
        /// dzetaShot.
        /// </summary>
        public override float RL
        {
            get
            {
                if (!query("RL")) return float.NaN; 
                return _RL;  
            }
        }
        
        /// <summary>
        /// Total pressure loss of this segment, RL + Z + r, cached in _P; the read goes through Z
        /// and so also updates the knots' "Poteri" entries.
        /// </summary>
        public override float P
        {
            get
            {
                _P = RL + Z + r;
                
                return _P;
            }
        }
        
        /// <summary>
        /// Prepares a new segment to be added after this one, or inserted before it, then hands the
        /// work to ContinueAddment. If isInsertBefore is null, the new segment takes the caller's
        /// dir3D and the conventional length and starts at this segment's end. If it is non-null,
        /// the new segment copies this segment's direction and length, and starts at this segment's
        /// start when the flag is true.
        /// </summary>
        public override void BeginAddment(ref Dir3D dir3D, ref Segment newSegment, ref object isInsertBefore)
        {
            PointF3D pt = outPointF3D;
             
            float l = SVent.conventionLength;
            if (isInsertBefore != null)
            {
                dir3D = this.dir3D;
                if ((bool)isInsertBefore) pt = inPointF3D;
                l = length;
            }
            
            // A new segment copies this segment's section, material and flow, takes the default
            // parameter set, and gets a new Gate knot connected before it; that knot's ID is set
            // to the knot holder's default for its kind.
            if (newSegment == null)
            {
                newSegment = new Segment(ref dir3D, cutOut, materialID, pt, q, l); 
                newSegment.TwoBindID = Chief.Instance.oddsHolder.getDefaultID("Segment");
                Knot knot = new Gate();
                newSegment.CallConnectPrev(knot, null);
                knot.resetWhoIsID(Chief.Instance.knotsHolder.getDefaultID(knot.knotConvention().ToString()));
            }

            
            ContinueAddment(ref newSegment, ref isInsertBefore);

            // On return isInsertBefore is always a boxed bool: it is true only when the call began
            // with null and the new back knot affects numbering.
            if (newSegment.backPath.backMK.isAffectNumber && isInsertBefore == null) { isInsertBefore = true; }
            else isInsertBefore = false;
        }

        /// <summary>
        /// Applies dg to this segment, then continues through backPath when Backward is true and
        /// through pathP otherwise. It returns the first non-null result reported from further
        /// along the chain, or this segment when the neighbour reports null.
        /// </summary>
        public override object DoUntilEndOfCutOut(bool Backward, string name, SVent.AffectElement2 dg, ref  object p) 
        {
            if (dg != null) dg(name, this, ref p);
            object ret;
            if (Backward) ret = backPath.DoUntilEndOfCutOut(Backward, name, dg, ref p);
            else ret = pathP.DoUntilEndOfCutOut(Backward, name, dg, ref p);
            if (ret != null) return ret;
            return this;
        }

        /// <summary>
        /// Applies dg to each element while walking backward, and stops once the element reached is
        /// This by reference.
        /// </summary>
        public override void DoUntilThis(object This, string name, SVent.AffectElement2 dg, ref object p)
        {
            try
            {
                dg(name, this, ref p);
                if (ReferenceEquals(this, This)) return;
                backPath.DoUntilThis(This, name, dg, ref p);
            }
            catch (Exception eh)
            {
                // Every level of the recursion catches and wraps again, so an error deep in the
                // chain arrives with one "DoUntilEnd:" prefix and segment number for each segment
                // it passed through.
                throw new ExProgrammer(string.Format("DoUntilEnd: {0}, участок <{1}.{2}>", eh.Message, this.number, subNumber()));
            }
        }

        /// <summary>
        /// Rebuilds the end point from a new start point, then pushes the change forward. For
        /// example, length 3, direction (0,0,1) and start (1,2,0) give the end (1,2,3).
        /// </summary>
        public override void ResetOutPointsForth(PointF3D inPointF3D_)
        {
            _outPointF3D = new PointF3D(_length * dir3D.x + inPointF3D_.x, _length * dir3D.y + inPointF3D_.y, _length * dir3D.z + inPointF3D_.z);
            axonoVector = new AxonoVector(inPointF3D_, _outPointF3D);
            pathP.ResetOutPointsForth(_outPointF3D);
        }
        
        /// <summary>
        /// Draws two arrowhead strokes of unit length from the vector's end point, each turned 15°
        /// (π/12) either side of the direction pointing back toward the start.
        /// </summary>
        private  void DrawArrow(Graphics graphics, Pen pen, AxonoVector component)
        {
            PointF inPoint = component.inPoint,
             outPoint = component.outPoint,
             point1,
             point2,
             inPoint_,
             outPoint_;
            double backAngle; 
            double headAngle = Math.PI / 12d;

            // Atan2 of start minus end gives the angle pointing from the tip back along the shaft;
            // the two head strokes are offset from it by plus and minus headAngle.
            backAngle = Math.Atan2(inPoint.Y - outPoint.Y, inPoint.X - outPoint.X);
            point1 = new PointF(
                outPoint.X + (float)Math.Cos(backAngle + headAngle),
                component.outPoint.Y + (float)Math.Sin(backAngle + headAngle)
                );
            point2 = new PointF(
                outPoint.X + (float)Math.Cos(backAngle - headAngle),
                component.outPoint.Y + (float)Math.Sin(backAngle - headAngle)
                );

            inPoint_ = component.outPoint;
            outPoint_ = point1;

            component = new AxonoVector(inPoint_, outPoint_);
            if (graphics != null)
                component.Draw(graphics, pen);
            outPoint_ = point2;

            component = new AxonoVector(inPoint_, outPoint_);

            if (graphics != null) component.Draw(graphics, pen);
        }

        /// <summary>
        /// Moves pointF3D one radius along paintDir3D to the circle centre, draws a circle of
        /// radius 1 with number i inside it, then moves pointF3D one more radius. The caller's
        /// point therefore ends 2 units past where it started, just beyond the circle.
        /// </summary>
        private void DrawCircle(Graphics graphics, Pen pen, uint i, ref PointF3D pointF3D, Dir3D paintDir3D)
        {
            // The passed pen is replaced by a zero-width pen of the same colour for the circle;
            // the caller's pen is left unchanged.
            pen = new Pen(pen.Color, 0f);
            float circleSize = 1f;
            pointF3D = new PointF3D(pointF3D.x + paintDir3D.x * circleSize, pointF3D.y + paintDir3D.y * circleSize, pointF3D.z + paintDir3D.z * circleSize);
            PointF circleCenterPoint = SVent.ConvertPointF3DTo2D(pointF3D);

            // A full 0–360° arc around the projected centre, inside a 2 × 2 box.
            graphics.DrawArc(pen, circleCenterPoint.X - circleSize, circleCenterPoint.Y - circleSize, circleSize * 2, circleSize * 2, 0, 360);

            Font font = new Font("Arial", 1f, GraphicsUnit.Pixel);

            SizeF sizeNumberOut = graphics.MeasureString(i.ToString(), font);

            // The text is centred horizontally on the centre and raised by half a radius.
            graphics.DrawString(i.ToString(),
                font,
                new SolidBrush(Color.Black),
                circleCenterPoint.X - sizeNumberOut.Width / 2, circleCenterPoint.Y - circleSize / 2);

            pointF3D = new PointF3D(pointF3D.x + paintDir3D.x * circleSize, pointF3D.y + paintDir3D.y * circleSize, pointF3D.z + paintDir3D.z * circleSize);

        }

        /// <summary>
        /// No-op with the DrawSomething signature: it leaves pointF3D where it was.
        /// </summary>
        private void drawNothing(Graphics graphics, Pen pen, uint i, ref PointF3D pointF3D, Dir3D paintDir3D)
        {
            return;
        }

        /// <summary>
        /// Draws this segment as a 3-step group along paintDir3D starting at pointF3D, and advances
        /// pointF3D past it. Steps 0 and 2 are plain unit strokes. Step 1 is a numbered circle plus
        /// two blue unit strokes ending in an arrow that shows the flow direction. With graphics
        /// present pointF3D advances 6 units (1 + 2 + 2 + 1); with graphics null the circle is
        /// skipped and it advances 4 units. fragmentExtence is widened after each step.
        /// </summary>
        public override void DrawInGroup(Graphics graphics, ref PointF3D pointF3D, Dir3D paintDir3D, Pen pen,
           ref ExtenceF fragmentExtence, bool isCurrent, int first, bool IsFragmentWindow)
        {
            PointF3D ipointF3D;
            AxonoVector component;



            Pen penBlue = new Pen(Color.Blue, 0f);

             // The flow direction is the segment direction for an inflate system and the opposite
             // direction otherwise.
             Dir3D direction = SVent.selectedSystemType == SystemType.InflateSystem ? dir3D : dir3D.opposite;
             
             int j;
             for (j = 0; j < 3; j++)
                {

                    if (j != 1)
                    {
                        ipointF3D = pointF3D;
                        pointF3D =
                            new PointF3D(ipointF3D.x + paintDir3D.x,
                                         ipointF3D.y + paintDir3D.y,
                                         ipointF3D.z + paintDir3D.z);
                        component = new AxonoVector(ipointF3D, pointF3D);
                        if (graphics != null)
                            component.Draw(graphics, pen);
                    }
                    else
                    {

                        // When the flow runs along the painting direction, the circle comes first
                        // and the arrow sits at the far end of the second stroke.
                        if (direction == paintDir3D)
                        {
                            if (graphics != null) DrawCircle(graphics, pen, number, ref pointF3D, paintDir3D);
                            
                            
                            ipointF3D = pointF3D;
                            pointF3D =
                                new PointF3D(ipointF3D.x + paintDir3D.x,
                                             ipointF3D.y + paintDir3D.y,
                                             ipointF3D.z + paintDir3D.z);
                            
                            component=new AxonoVector(ipointF3D,pointF3D);
                            if(graphics!=null)
                                component.Draw(graphics,pen);
                            
                            if (graphics != null)
                                component.Draw(graphics, penBlue);
                            
                            ipointF3D = pointF3D;
                            pointF3D =
                                new PointF3D(ipointF3D.x + paintDir3D.x,
                                             ipointF3D.y + paintDir3D.y,
                                             ipointF3D.z + paintDir3D.z);
                            
                            component=new AxonoVector(ipointF3D,pointF3D);
                            if(graphics!=null)
                                component.Draw(graphics,pen);
                            if(graphics!=null)
                                component.Draw(graphics,penBlue);

                            if (graphics != null)
                                DrawArrow(graphics, penBlue, component);
                        }
                        else
                        {
                            ipointF3D = pointF3D;
                            pointF3D =
                                new PointF3D(ipointF3D.x + paintDir3D.x,
                                             ipointF3D.y + paintDir3D.y,
                                             ipointF3D.z + paintDir3D.z);
                            
                            // When the flow runs against the painting direction, this stroke is
                            // built from far to near, so DrawArrow puts the arrow at the near end
                            // pointing back; the circle is drawn after the strokes.
                            component = new AxonoVector(pointF3D, ipointF3D);
                            if (graphics != null)
                                component.Draw(graphics, pen);
                            if (graphics != null)
                                component.Draw(graphics, penBlue);
                            if (graphics != null)
                                DrawArrow(graphics, penBlue, component);
                            
                            
                            ipointF3D = pointF3D;
                            pointF3D =
                                new PointF3D(ipointF3D.x + paintDir3D.x,
                                             ipointF3D.y + paintDir3D.y,
                                             ipointF3D.z + paintDir3D.z);

                            component = new AxonoVector(ipointF3D, pointF3D);
                            if (graphics != null)
                                component.Draw(graphics, pen);
                            if (graphics != null)
                                component.Draw(graphics, penBlue);
                            if (graphics != null)
                                DrawCircle(graphics, pen, number, ref pointF3D, paintDir3D);
                        }
                     }

                    // Only the end point of the last stroke of each step is added to the extents;
                    // the start point is assumed to be covered already by the previous step or by
                    // the caller.
                    if (fragmentExtence.lt.X > component.outPoint.X) fragmentExtence.lt.X = component.outPoint.X;
                    if (fragmentExtence.lt.Y > component.outPoint.Y) fragmentExtence.lt.Y = component.outPoint.Y;
                    if (fragmentExtence.rb.X < component.outPoint.X) fragmentExtence.rb.X = component.outPoint.X;
                    if (fragmentExtence.rb.Y < component.outPoint.Y) fragmentExtence.rb.Y = component.outPoint.Y;


                }

         }
        
        /// <summary>
        /// The end point is stored, while the start point is always read from backPath, so the two
        /// stay consistent only while backPath is linked.
        /// </summary>
        public override PointF3D outPointF3D
        {
            get {return _outPointF3D; }
        }
        
        public override PointF3D inPointF3D
        {
            get { return backPath.outPointF3D; }
        }
        
        public override PointF outPoint
        {
            get {return axonoVector.outPoint; }
        }
        
        /// <summary>
        /// Finds the 3D point on this segment whose 2D projection lies at the same distance from
        /// the projected end as intersectPoint does, using a halving search. f is the distance back
        /// from the end point; it starts at half the length and the step halves each round. For
        /// length 4: f is 2, then 3 when the projection is too near, then 2.5 when it is too far,
        /// and so on.
        /// </summary>
        public PointF3D GetOverlapPointF3D(PointF intersectPoint)
        {

            float f = length / 2;
            PointF3D pt;
            float lengthDifference;
            float inc = f;
            float convention = SVent.conventionApproximation;
            do
            {
                // The candidate is computed before f is adjusted, so the returned point is the
                // last one tested; it is within tolerance unless the step has shrunk to 0.
                pt = new PointF3D(-f * dir3D.x + outPointF3D.x, -f * dir3D.y + outPointF3D.y, -f * dir3D.z + outPointF3D.z);
                PointF projectedPoint = SVent.ConvertPointF3DTo2D(pt);
                 
                lengthDifference =
                  (float)(
                  Math.Sqrt(
                  Math.Pow(projectedPoint.X - outPoint.X, 2) + Math.Pow(projectedPoint.Y - outPoint.Y, 2)) -
                  Math.Sqrt(
                  Math.Pow(intersectPoint.X - outPoint.X, 2) + Math.Pow(intersectPoint.Y - outPoint.Y, 2))
                  );
                // A projection nearer to the end than intersectPoint moves the candidate farther
                // back; one that is farther moves it nearer. The loop ends when the distances
                // agree within conventionApproximation or the step underflows to 0.
                if (lengthDifference < -convention)
                {
                    inc = inc / 2;
                    f = f + inc;
                }
                else if (lengthDifference > convention)
                {
                    inc = inc / 2;
                    f = f - inc;
                }

            } while (inc != 0 && convention < Math.Abs(lengthDifference));

            return pt;
        }
        
        /// <summary>
        /// A straight segment has the same direction at both ends, so both backDir3D and forthDir3D
        /// return dir3D.
        /// </summary>
        public override Dir3D backDir3D 
        {
            get {return dir3D; }
        }
        
        public override Dir3D forthDir3D
        {
            get {return dir3D; }
        }

        public int IntersectionsCount
        {
        get
            {
                return _IntersectionsCount;
            }
            set
            {
                _IntersectionsCount = value;
                // The flag is set and then toggled back off when the count is 0, so Intersected3D
                // ends up set exactly when the count is non-zero.
                conditionType |= ConditionType.Intersected3D;
                if (_IntersectionsCount == 0)
                {
                    conditionType ^= ConditionType.Intersected3D;
                }
                Valid = false;
            }
        }
        
        public int ClosenessCount
        {
        get
            {
                return _ClosenessCount;
            }
            set
            {
                _ClosenessCount = value;
                // Same pattern as IntersectionsCount: Closeness3D ends up set exactly when the
                // count is non-zero.
                conditionType |= ConditionType.Closeness3D;
                if (_ClosenessCount == 0)
                {
                    conditionType ^= ConditionType.Closeness3D;
                }
                Valid = false;
            }
        }
        /// <summary>
        /// Ориентация сегмента
        /// </summary>
        public override Dir3D dir3D
        {
            get { return _dir3D; }
            // Setting the direction only clears Valid; unlike SetDir3D, it does not move the end
            // point or the projection.
            set
            {
                 _dir3D = value;
                Valid = false;
            }
        }
        /// <summary>
        /// Длина сегмента в в.е.
        /// </summary>
        public override float length
        {
            get { return _length; }
            // Moves the end point and the 2D projection to match the new length, starting from
            // backPath's end, but does not update the forward path; SetLength does that as well.
            set
            {
                Valid = false;
                _length = value;
                _outPointF3D = new PointF3D(_length * dir3D.x + inPointF3D.x, _length * dir3D.y + inPointF3D.y, _length * dir3D.z + inPointF3D.z);
                axonoVector = new AxonoVector(inPointF3D, _outPointF3D);
            }
        }
        /// <summary>
        /// Changes the length and then repositions every element further along the path.
        /// </summary>
        public void SetLength(float length_)
        {
            length = length_;
            pathP.ResetOutPointsForth(outPointF3D);
        }

        /// <summary>
        /// Changes the direction, rebuilds the end point and the projection from the current start
        /// point, and repositions everything further along the path.
        /// </summary>
        public void SetDir3D(Dir3D dir3D_)
        {
			// Both end knots are flagged UnRedefKnot before the turn; this method never clears
			// that flag.
			backPath.backMK.conditionType |= ConditionType.UnRedefKnot;
			pathP.forthMK.conditionType|=ConditionType.UnRedefKnot;
				
			PointF3D inPoint= backPath.outPointF3D;
			dir3D=dir3D_;
			_outPointF3D = new PointF3D(length * dir3D.x + inPoint.x, length * dir3D.y + inPoint.y, length * dir3D.z + inPoint.z);
			axonoVector = new AxonoVector(inPoint, outPointF3D);
			pathP.ResetOutPointsForth(outPointF3D);


		}
        
        /// <summary>
        /// Raises VNumber to VNumber_ and carries the same value backward through the chain.
        /// Propagation stops at the first segment already numbered at least as high, so walks from
        /// several branches leave every segment with the largest value that reached it.
        /// </summary>
        public override void VNumerize(ref int VNumber_)
        {
            if (VNumber < VNumber_)
            {
                VNumber = VNumber_;
                backPath.VNumerize(ref VNumber_);
            }
        }

        /// <summary>
        /// Writes a report form of this segment. Unlike OutXMLElement2, it writes no SegmentID,
        /// Dir3D or MaterialID, so the XmlTextReader constructor cannot fully rebuild a segment
        /// from it.
        /// </summary>
        public void OutXMLElement(object p)
        {
            NumberFormatInfo n = Chief.numberFormatInfo;
            XmlWriter xmlWriter = p as XmlWriter;
            // Any XmlWriter is accepted here, whereas OutXMLElement2 requires an XmlTextWriter.
            if (xmlWriter == null) { throw new ExProgrammer("Должен быть передан xmlWriter"); }
            xmlWriter.WriteStartElement("Segment");
            xmlWriter.WriteAttributeString("number", number.ToString()); 
            xmlWriter.WriteAttributeString("subNumber", subNumber().ToString()); 
            xmlWriter.WriteAttributeString("q", q.ToString(n)); 
            xmlWriter.WriteAttributeString("Pfull", Pfull.ToString(n)); 
            xmlWriter.WriteAttributeString("R", r.ToString(n)); 
            // Reading Z also writes "Poteri" entries into the neighbouring knots.
            xmlWriter.WriteAttributeString("Z", Z.ToString(n)); 
            xmlWriter.WriteAttributeString("RL", RL.ToString(n)); 
            xmlWriter.WriteAttributeString("Vfact", Vfact.ToString(n));  
            xmlWriter.WriteAttributeString("length", length.ToString(n));

            {
                // The cut-out element and the Material element are written as children of Segment.
                cutOut.OutXMLElement(xmlWriter); 
                xmlWriter.WriteStartElement("Material"); 
                DataRow row = Chief.Instance.materialsHolder.GetMaterial(materialID);
                xmlWriter.WriteAttributeString("Description", row["Description"].ToString()); 
                // Only the gage lookup is inside this try. A closest-section row with no Gage
                // value writes no Gage attribute, no row writes "?", and an exception is reported
                // while both elements are still closed.
                try
                {
                    row = Chief.Instance.materialsHolder.GetCloseCutOut(materialID, cutOut.isCircle, cutOut.D, cutOut.B, cutOut.H);
                    if (row != null)
                    {
                        if (row["Gage"] != DBNull.Value)
                        {
                            float value = Convert.ToSingle(row["Gage"], n);
                            xmlWriter.WriteAttributeString("Gage", value.ToString(n));
                        }
                    }
                    else
                    {
                        xmlWriter.WriteAttributeString("Gage",
                                              "?");
                    }
                }
                catch (Exception eh)
                {
                    CtrlUser.Instance.RaiseStatusMessageOccur(@"Ошибка при составлении отчета " + eh.Message);
                }
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }
        }
         
        /// <summary>
        /// Rebuilds a segment from a Segment element written by OutXMLElement2. Attributes that are
        /// computed (subNumber, Pfull, RLfull, Z, RL, Vfact) are ignored. Child elements are then
        /// read until the closing Segment tag.
        /// </summary>
        public Segment(XmlTextReader xmlReader)
        {
            NumberFormatInfo n = Chief.numberFormatInfo;
            string name;
            if (xmlReader.HasAttributes)
            {
                xmlReader.MoveToFirstAttribute();
                do
                {
                    name = xmlReader.Name;
                    switch (name)
                    {
                        case "SegmentID":
                            _TwoBindID = xmlReader.Value; 
                            // The per-set cache Kmc exists only for a real parameter set; "0"
                            // means none.
                            if (_TwoBindID != "0") Kmc = new ListDictionary();
                            break;
                        case "number":
                            _number = Convert.ToUInt32(xmlReader.Value, n); 
                            break;
                        case "q":
                            _q = Convert.ToSingle(xmlReader.Value, n); 
                            break;
                        case "R":
                            _r = Convert.ToSingle(xmlReader.Value, n); 
                            break;
                        case "length":
                            _length = Convert.ToSingle(xmlReader.Value, n);
                             break; 
                    }

                }
                while (xmlReader.MoveToNextAttribute());
            }
            // Moves the reader back from the attributes to the element so that Read continues into
            // its children.
            xmlReader.MoveToElement();
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        name = xmlReader.Name;
                        switch (name)
                        {
                            case "CutOutD":
                            case "CutOutBxH":
                            case "Dir3D":
                                // The section and direction children are parsed by
                                // SVent.ReadXml__, which is given this segment to fill.
                                SVent.ReadXml__(xmlReader, this);                                
                                break;
                            case "Material":
                                xmlReader.MoveToAttribute("MaterialID");
                                // Assigned through the property, which also clears Valid and the
                                // roughness cache.
                                materialID = Convert.ToInt32(xmlReader.Value, n);
                                break;
                            
				case  "ExtraParamList": 
				if(!xmlReader.IsEmptyElement)ExtraParamList=SVent.ExtraParamList(xmlReader);	
				break;
				
                        }

                        break;
                    // End tags of nested elements are ignored; only the closing Segment tag ends
                    // the read.
                    case XmlNodeType.EndElement:
                        switch (xmlReader.Name)
                        {
                            case "Segment":
                               
                                // A stored set ID of "0" is replaced with the default "Segment"
                                // set, and Kmc is created if that default is not "0" either.
                                if (_TwoBindID=="0")
                                {
                                    _TwoBindID = PRESENTATION.Chief.Instance.oddsHolder.getDefaultID("Segment"); 
                                    if (_TwoBindID!="0") Kmc = new ListDictionary();
                                }
                                
                                return;

                        }

                        break;
                }
            }
            // Running out of input before the closing Segment tag is treated as a damaged file;
            // the message reports the segment number and the reader's line.
            throw new SVException("Нарушена структура считываемого файла для секции Segment number=\"" + number + "\", строка " + xmlReader.LineNumber);

        }

        /// <summary>
        /// Writes the full saved form: the same data as OutXMLElement plus SegmentID, RLfull, the
        /// Dir3D element, the material ID and the extra parameter list. These are the pieces the
        /// XmlTextReader constructor reads back.
        /// </summary>
        public void OutXMLElement2(object p)
        {
            NumberFormatInfo n =  Chief.numberFormatInfo;

            XmlTextWriter xmlWriter = p as XmlTextWriter;
            if (xmlWriter != null)
            {
                xmlWriter.WriteStartElement("Segment");
                 
                xmlWriter.WriteAttributeString("SegmentID", TwoBindID); 
                xmlWriter.WriteAttributeString("number", number.ToString()); 
                xmlWriter.WriteAttributeString("subNumber", subNumber().ToString()); 
                xmlWriter.WriteAttributeString("q", q.ToString(n));
                xmlWriter.WriteAttributeString("Pfull", Pfull.ToString(n)); 
                xmlWriter.WriteAttributeString("RLfull", RLfull.ToString(n));
                xmlWriter.WriteAttributeString("R", r.ToString(n)); 
                xmlWriter.WriteAttributeString("Z", Z.ToString(n)); 
                xmlWriter.WriteAttributeString("RL", RL.ToString(n)); 
                xmlWriter.WriteAttributeString("Vfact", Vfact.ToString(n));  
                xmlWriter.WriteAttributeString("length", length.ToString(n));
                
                {
                    cutOut.OutXMLElement(xmlWriter); 
                    dir3D.OutXMLElement(xmlWriter); 
                    xmlWriter.WriteStartElement("Material");
                    xmlWriter.WriteAttributeString("MaterialID", materialID.ToString());
                    DataRow row = Chief.Instance.materialsHolder.GetMaterial(materialID);
                    xmlWriter.WriteAttributeString("Description", row["Description"].ToString()); 
					try{
                    row = Chief.Instance.materialsHolder.GetCloseCutOut(materialID, cutOut.isCircle, cutOut.D, cutOut.B, cutOut.H);
                    if (row != null)
                    {
                        if (row["Gage"] != DBNull.Value)
                        {
                            float value = Convert.ToSingle(row["Gage"], n);
                            xmlWriter.WriteAttributeString("Gage", value.ToString(n));
                        }
                    }
                    else
                    {
                        xmlWriter.WriteAttributeString("Gage",
                                              "?");
                    }
					}
                    catch (Exception eh)
                    {
                        CtrlUser.Instance.RaiseStatusMessageOccur(@"Ошибка при составлении отчета " + eh.Message);
                    }
                    xmlWriter.WriteEndElement();

                    
		      // ExtraParamList is written after Material, still inside the Segment element, so the
		      // reader can find it as an ExtraParamList child.
		      SVent.OutListDic(xmlWriter, ExtraParamList);
		      xmlWriter.WriteEndElement();
                }
            }
            else
            {
                throw new ExProgrammer("Должен быть передан XmlTextWriter");
            } 
        }
        
        /// <summary>
        /// Writes the axonometric line to the DXF stream through the projection; p must be a
        /// StreamWriter.
        /// </summary>
        public void OutDXFElementAx0(object p)
        {
            StreamWriter sw = p as StreamWriter;
            if (sw != null)
            {
                axonoVector.OutDXFElementAx0(sw, true); 
            }
            else
            {
                throw new ExProgrammer("Должен быть передан StreamWriter");
            }
        }

        /// <summary>
        /// Builds an AutoLISP quoted extended-data list under the "SVent" application name. It
        /// holds string entries (group code 1000) with block name, side, width, section text, the
        /// segment and parent numbers, and a flow label.
        /// </summary>
        private string edata(string Side)
        {
            NumberFormatInfo n =  Chief.numberFormatInfo;
            // Width is D for round sections and B otherwise, never below 1. The flow label is "L="
            // followed by '-' in a suck system or '+' otherwise, then q; for example, q 500 in a
            // supply system gives "L=+500".
            string result = string.Format(n, @"'((-3(""SVent""(1000 . ""BlockName"")(1000 . ""{0}"")(1000 . ""SubBlockName"")(1000 . ""{1}"")(1000 . ""Side"")(1000 . ""{2}"")(1000 . ""Width"")(1000 . ""{3}"")(1000 . ""ATTR2"")(1000 . ""{4}"")(1000 . ""Number"")(1000 . ""{5}"")(1000 . ""subNumber"")(1000 . ""{6}"")(1000 . ""ParentNumber"") (1000 . ""P{7}.{8}"")(1000 . ""ATTR3"")(1000 . ""L={9}{10}""))))", "Attrs", "Num", Side, Math.Max(1, cutOut.isCircle ? cutOut.D : cutOut.B), cutOut.lsp(), number, subNumber(), backPath.backTwoBind.number, backPath.backTwoBind.subNumber(), SVent.selectedSystemType == SystemType.SuckSystem ? '-' : '+', q);
            return result;
        }
        /// <summary>
        /// Gives a quoted 2D LISP point scaled by MultiplyUnits, dropping z; for example, scale
        /// 1000 and (1.5, 2) give '(1500 2). Separators follow Chief.numberFormatInfo.
        /// </summary>
        protected string _lsppoint(PointF3D pointF3D)
        {
            NumberFormatInfo n = Chief.numberFormatInfo;
            return string.Format(n, "'({0} {1})", SVent.MultiplyUnits * pointF3D.x, SVent.MultiplyUnits * pointF3D.y);
        }
        /// <summary>
        /// Writes the plan-view AutoLISP commands for this segment. p must be a ListDictionary
        /// holding "srLSP" (the output StreamWriter) and "ZFloors", which maps a z rounded to 2
        /// decimals to a floor layer name.
        /// </summary>
        public void OutLSPElementPlan0(ref object p)
        {
            try
            {
                string sout = string.Empty;
                string name;

                ListDictionary dd = p as ListDictionary;
                StreamWriter srLSP = dd["srLSP"] as StreamWriter;
                ListDictionary ZFloors = dd["ZFloors"] as ListDictionary;

                TwoBindPointElement neighbour;
                // Both ends at the same height: a horizontal run, or a run with no vertical
                // extent.
                if (CommonUse.FSingle.F1EqualF2(inPointF3D.z, outPointF3D.z))
                {
                    // Equal end heights with a direction along Z mean no vertical extent. A hidden
                    // "kv0VertHid" block is inserted at the start point, sized by the larger and
                    // smaller of H and B and turned to match the back neighbour.
                    if (dir3D.poluOs == PoluOs.nZ || dir3D.poluOs == PoluOs.pZ)
                    {
                        name = ZFloors[Math.Round(inPointF3D.z, 2)].ToString();
                        sout += string.Format(Chief.numberFormatInfo, @"(sv-makelayer ""{0}"")", name);
                        neighbour = backPath.backTwoBind;
                        sout += string.Format(Chief.numberFormatInfo, @"(ru-block-insert-obj ""{0}"" (append {1} '(0)) {2} {3} 1 (angle {4} {5})) ", "kv0VertHid", _lsppoint(inPointF3D), Math.Max(cutOut.H, cutOut.B), Math.Min(cutOut.H, cutOut.B), _lsppoint(neighbour.inPointF3D), _lsppoint(neighbour.outPointF3D));
                        sout += string.Format(Chief.numberFormatInfo, @"(entmod (append (entget (entlast)) {0}))", edata("Any"));

                        sout += string.Format(Chief.numberFormatInfo, @"(vlax-put-property (vlax-ename->vla-object (entlast)) 'Layer ""{0}"")", name);
                        sout += string.Format(Chief.numberFormatInfo, @"(vlax-put-property (vlax-ename->vla-object (entlast)) 'Linetype ""{0}"")", "HIDDEN");
                        sout += string.Format(Chief.numberFormatInfo, @"(vlax-put-property (vlax-ename->vla-object (entlast)) 'LinetypeScale ""{0}"")", 1);

                    }
                    else
                    {
                        // Horizontal run: sv-2lineAndAxes draws the duct on the floor's layer, and
                        // the mapcar attaches "Left" and "Right" extended data to the two lines it
                        // returns, in that order.
                        name = ZFloors[Math.Round(inPointF3D.z, 2)].ToString();
                        sout +=
                        string.Format(Chief.numberFormatInfo,
                                      @"(mapcar '(lambda (itemline itemdata) (entmod (append itemline itemdata))) (sv-2lineAndAxes ""{0}"" {1} {2} {3}) (list {4} {5}) )", name, _lsppoint(inPointF3D), _lsppoint(outPointF3D), cutOut.isCircle ? cutOut.D : cutOut.B, edata("Left"), edata("Right"));
                    }
                }
                else
                {
                    // Vertical run: up is the end with the smaller z, name is the floor of the
                    // higher end, and downFloorName is the floor of the lower end. A rising run
                    // takes its orientation from the back neighbour; a falling run takes it from
                    // the forward neighbour, or from the back neighbour when there is none.
                    PointF3D up;
                    string downFloorName;
                    if (inPointF3D.z < outPointF3D.z)
                    {
                        up = inPointF3D;
                        neighbour = backPath.backTwoBind;
                        name = ZFloors[Math.Round(outPointF3D.z, 2)].ToString();
                    }
                    else
                    {
                        up = outPointF3D;
                        neighbour = pathP.forthTwoBind;
                        if (neighbour == null) neighbour = backPath.backTwoBind;
                        name = ZFloors[Math.Round(inPointF3D.z, 2)].ToString();
                    }

                    sout += string.Format(Chief.numberFormatInfo, @"(sv-makelayer ""{0}"")", name);

                    downFloorName = ZFloors[Math.Round(up.z, 2)].ToString();
                    sout += string.Format(Chief.numberFormatInfo, @"(sv-makelayer ""{0}"")", downFloorName);

                    // A visible "kvVert" block goes on the lower floor's layer and a hidden
                    // "kvVertHid" block at the same point goes on the upper floor's layer, both at
                    // least 1 × 1.
                    sout +=
                         string.Format(Chief.numberFormatInfo, @"(ru-block-insert-obj ""{0}"" (append {1} '(0)) {2} {3} 1 (angle {4} {5})) ", "kvVert", _lsppoint(up), Math.Max(cutOut.H, 1), Math.Max(cutOut.B, 1), _lsppoint(neighbour.inPointF3D), _lsppoint(neighbour.outPointF3D)
);
                    sout +=
                        string.Format(Chief.numberFormatInfo, @"(entmod (append (entget (entlast)) {0}))", edata("Any"));


                    sout += string.Format(Chief.numberFormatInfo, @"(vlax-put-property (vlax-ename->vla-object (entlast)) 'Layer ""{0}"")", downFloorName);
                    sout +=
                            string.Format(Chief.numberFormatInfo, @"(ru-block-insert-obj ""{0}"" (append {1} '(0)) {2} {3} 1 (angle {4} {5})) ", "kvVertHid", _lsppoint(up), Math.Max(cutOut.H, 1), Math.Max(cutOut.B, 1), _lsppoint(neighbour.inPointF3D), _lsppoint(neighbour.outPointF3D)
    );
                    sout +=
                        string.Format(Chief.numberFormatInfo, @"(entmod (append (entget (entlast)) {0}))", edata("Any"));


                    sout += string.Format(Chief.numberFormatInfo, @"(vlax-put-property (vlax-ename->vla-object (entlast)) 'Layer ""{0}"")", name);
                    sout += string.Format(Chief.numberFormatInfo, @"(vlax-put-property (vlax-ename->vla-object (entlast)) 'Linetype ""{0}"")", "HIDDEN");
                    sout += string.Format(Chief.numberFormatInfo, @"(vlax-put-property (vlax-ename->vla-object (entlast)) 'LinetypeScale ""{0}"")", 1);

                }
                
                // The whole command string is built before this single Write, so a failure
                // earlier, such as a height missing from ZFloors, writes nothing for this segment
                // and is only reported.
                srLSP.Write(sout);

            }
            catch (Exception ex)
            {
                CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Ошибка при выводе в сценарий AutoCAD участка {0}.{1}: {2}", number, subNumber(), ex.Message));
            }
        }

        /// <summary>
        /// Writes the axonometric line to the LISP stream, then stores this segment's extended data
        /// in the LISP variable edata for the commands that follow.
        /// </summary>
        public void OutLSPElementAx0(ref object p)
        {
            StreamWriter sw = p as StreamWriter;
            if (sw != null)
            {
                axonoVector.OutDXFElementAx0(sw, false);
                sw.Write(string.Format("(setq edata {0})", edata("Axono")));
            }
            else
            {
                throw new ExProgrammer("Должен быть передан StreamWriter");
            }
        }
        
        
        /// <summary>
        /// Applied through a traversal to stamp one number on every segment of a chain; p must be a
        /// boxed uint.
        /// </summary>
        public void AffectNumber(ref object p)
        {
            number = (uint)p;
             
        }
        
        /// <summary>
        /// Scales the cross-section area by the factor in p; for example, area 0.1 with factor 1.2
        /// gives 0.12. The scaled CutOut is assigned through the cutOut setter, so this segment and
        /// both end knots are invalidated.
        /// </summary>
        public void MultiplyCutOut(ref  object p)
        {
            float multiply = Convert.ToSingle(p);
            float value;
            CutOut fform = new CutOut(cutOut); 
            value = fform.Area;
            value *= multiply;

            fform.SetArea(value);
            cutOut = fform;
        }
        
        /// <summary>
        /// Sets the allowed area range from the velocity bands for this segment's VNumber and
        /// starts the section at the middle of that range. For example, q 3600, minimum velocity 2
        /// and maximum velocity 4 give FMax 0.5, FMin 0.25 and an area of 0.375. Fixed sections are
        /// left alone.
        /// </summary>
        public void DefineMinMaxF(ref  object p)
        {
            if (IsFixed) return;

            // p must be a VKoef array: element 0 supplies the minimum velocity and element 1 the
            // maximum.
            VKoef[] bands = p as VKoef[];
            FMax = q / (3600 * bands[0].VMIN(VNumber));
            FMin = q / (3600 * bands[1].VMAX(VNumber));
            CutOut newCutOut = new CutOut(cutOut); 
            newCutOut.SetArea((FMin + FMax) / 2);
            cutOut = newCutOut;
        }

        /// <summary>
        /// Assigns the CutOut in p, replacing each zero dimension with 50 one at a time while
        /// keeping the others; for example, (0, 0, 200, round) becomes (50, 50, 200, round).
        /// </summary>
        public void AffectCutOut(ref object p)
        {
            CutOut iform = (CutOut)p;
            if (iform.B == 0) { iform = new CutOut(50, iform.H, iform.D, iform.isCircle); }
            if (iform.H == 0) { iform = new CutOut(iform.B, 50, iform.D, iform.isCircle); } 
            if (iform.D == 0) { iform = new CutOut(iform.B, iform.H, 50, iform.isCircle); } 
            cutOut = iform;
             
        }

        /// <summary>
        /// Tries the CutOut in the ListDictionary p on this segment and clears p["Succes"] when it
        /// fails. The flag is never set back to true here, so one failing segment marks the whole
        /// walk as failed.
        /// </summary>
        public void AffectCutOut2(ref object p)
        {
            try
            {
                ListDictionary d_ = p as ListDictionary;
                // A direction coplanar with pX and pY lies in the horizontal XY plane; only such
                // segments are checked against the height limit.
                Dir3D[] directions = new Dir3D[] { new Dir3D(PoluOs.pX), dir3D, new Dir3D(PoluOs.pY) };
                bool isHorizontal = Direction.Complanar(directions);

                CutOut iform = (CutOut)d_["CutOut"];

                // With SwapBxH set, the section's B and H are exchanged and the swapped section is
                // stored back in p["CutOut"], so the caller works with the swapped section.
                if (SwapBxH)
                {
                    iform.SwapBxH();
                    d_["CutOut"] = iform;
                }

                cutOut = iform;
                
                 // A section with NaN area counts as a failure.
                 if ((bool) d_["Succes"]) // еслиуже не true, то изменять нельзя
                 {
                     d_["Succes"] = (!float.IsNaN(cutOut.Area));
                 }

                if (isHorizontal)
                {
                    // The height limit comes from this segment's "HTo" parameter or, if absent,
                    // from the configuration's maxH. Round sections compare D and rectangular ones
                    // compare H; for example, HTo 400 and H 500 fail.
                    uint HTo = this["HTo"] != null ? Convert.ToUInt32(this["HTo"]) : MyConfig.Instance.maxH;
                    if (cutOut.isCircle && (bool)d_["Succes"])
                        d_["Succes"] = (cutOut.D <= HTo);
                    else if ((bool)d_["Succes"])
                        d_["Succes"] = (cutOut.H <= HTo);
                }
             

            }
            catch (Exception)
            {

                // Exceptions end the method quietly, and any section already assigned stays
                // assigned.
                return;
            }
        }

        /// <summary>
        /// Turns a horizontal direction a quarter turn, stepping through pX, nY, nX, pY and back to
        /// pX; vertical directions are left unchanged. Only the direction property is set, so the
        /// end point is not moved.
        /// </summary>
        public void RotateHalfPi(ref  object p)
        {
            Dir3D dir3D1;
            PoluOs poluOs ;
            switch (dir3D.poluOs)
            {
                case PoluOs.pX: poluOs = PoluOs.nY;
                    break;
                case PoluOs.nY: poluOs = PoluOs.nX;
                    break;
                case PoluOs.nX: poluOs = PoluOs.pY;
                    break;
                case PoluOs.pY: poluOs = PoluOs.pX;
                    break;
                default:
                    return;
            }
            Dir3D.GetDir3D(poluOs, out dir3D1);
            dir3D = dir3D1;
        }

        public void AffectMaterialID(ref  object p)
        {
            Valid = false;

            // n is cleared here, and the materialID setter clears Valid and the roughness cache,
            // so both are recomputed for the new material.
            _n = float.NaN;
            materialID = (int)p;
        }

        public void ResetNumber(ref object p)
        {
            number =(uint) p;
        }
              
        /// <summary>
        /// Gives an unnumbered segment (number 0) the next free number and stamps it on this
        /// segment and the rest of its chain going forward. For example, LastOccupied 7 gives the
        /// chain number 8, and 8 is stored back. p["LastOccupied"] must be a boxed uint.
        /// </summary>
        public void ResetIncNumber(ref object p)
        {
            if (number == 0)
            {
                ListDictionary d = p as ListDictionary;

                uint LastOccupied = (uint) d["LastOccupied"];
                LastOccupied++;

                number = LastOccupied;

                // Forward walk with invokeSegment, calling AffectNumber on each segment reached.
                SVent.AffectElement2 dg = SVent.invokeSegment;
                object newNumber = number;
                DoUntilEndOfCutOut(false, "AffectNumber", dg, ref  newNumber);
                d["LastOccupied"] = LastOccupied;
            }
        }
        
        /// <summary>
        /// Collects this segment into the ArrayList passed in p.
        /// </summary>
        public void AddToTempArrayList(ref object p)
        {
            ArrayList ar = p as ArrayList;
            if (p != null)
            {
                ar.Add(this);
            }
        }

        /// <summary>
        /// A segment never reports itself as the last element; callers test pathP.IsLast() instead.
        /// </summary>
        public override bool IsLast()
        {
            return false;
        }
        
        /// <summary>
        /// Material 4 is the type-size material; GetCutOutList refreshes its section list from the
        /// forward knot before using it.
        /// </summary>
        public override bool IsTypoRazmer
        {
            get { return materialID == 4; }
        }
        
        /// <summary>
        /// Uses the projected start and end points; any non-zero result from SVent.V_CSclip counts
        /// as an intersection.
        /// </summary>
        public override bool IsIntersectsWith()
        {
            return (0 != SVent.V_CSclip(axonoVector.inPoint.X, axonoVector.inPoint.Y, axonoVector.outPoint.X, axonoVector.outPoint.Y));

        }
         
        public AxonoVector axonoVector
        {
            get { return _axonoVector; }

            set { _axonoVector = value; }

        }

        /// <summary>
        /// Counts this segment's position within its run as one more than its predecessor's. For
        /// example, a predecessor returning 2 gives 3. Any exception, such as a missing backPath,
        /// gives 1.
        /// </summary>
        public override UInt32 subNumber()
        {
            try
            {
                return 1 + backPath.subNumber();
            }
            catch (Exception)
            {

                return 1;
            }
        }
        
        /// <summary>
        /// Length and direction are set first so that the end point can be computed from the given
        /// start point, without reading backPath.
        /// </summary>
        public Segment(ref Dir3D dir3D_, CutOut cutOut_, int materialID_, PointF3D inPointF3D_, float q_, float l_)
        {
            _length = l_;
            dir3D = dir3D_;
            _outPointF3D = new PointF3D(l_ * dir3D.x + inPointF3D_.x, l_ * dir3D.y + inPointF3D_.y, l_ * dir3D.z + inPointF3D_.z);
            // cutOut is assigned before _q, so correctCutOut cannot use the flow here; with zero
            // length and no pathP yet, the area becomes NaN.
            cutOut = cutOut_;
            materialID = materialID_;
            axonoVector = new AxonoVector(inPointF3D_, _outPointF3D);
            _q = q_;
        }
        
        /// <summary>
        /// Draws the segment's projected line and then the forward knot's symbol group, starting at
        /// the end point in this segment's direction. At the last segment of a path, it also draws
        /// the flow rounded to a whole number at the end point, over a filled background.
        /// </summary>
        public override void DrawSelf(Graphics graphics)
        {
            // The pen returned by SVent.pens for this segment is disposed in the finally block,
            // whether drawing succeeds or fails.
            Pen pen =SVent.pens[this];
            try
            {

                if (this.pathP.IsLast())
                {

                    string text = q.ToString("0");
                    // The font size is multiplied by reverseScale, the scale factor SVent keeps
                    // for text.
                    Font fnt = new Font("Arial", SVent.reverseScale * 12f, GraphicsUnit.Pixel);
                    Brush brush = new SolidBrush(pen.Color);
                    SizeF sf = graphics.MeasureString(text, fnt);
                    graphics.FillRectangle(new SolidBrush(SystemColors.Control), axonoVector.outPoint.X, axonoVector.outPoint.Y, sf.Width, sf.Height); 
                    graphics.DrawString(text, fnt, brush, new PointF(axonoVector.outPoint.X, axonoVector.outPoint.Y));

                }
                axonoVector.Draw(graphics, pen);
                ExtenceF localExtence = new ExtenceF();
                PointF3D pointF3D1 = outPointF3D;

                // localExtence is a throwaway here; only the drawing matters.
                pathP.forthMK.DrawInGroup(graphics, ref pointF3D1, dir3D, pen, ref localExtence, false, 1, false);
                
            }  
            catch (Exception)
            {
            }
            finally
            {
                // Exceptions during drawing are swallowed, so a failure just leaves this segment
                // partly drawn.
                pen.Dispose();
            }

        }
        
        /// <summary>
        /// Segments cannot be rotated about a semi-axis; every call throws.
        /// </summary>
        public override void Rotate(PoluOs poluOs)
        {
            throw SVent.NewExConstruction("Сегмент не предусмотрено вращать вокруг полуоси", 0);
        }

        /// <summary>
        /// Propagates a flow change along the chain. Backward: this segment adopts Q, records in
        /// chgQ whether its q actually changed, and passes both on through backPath. Forward: the
        /// rest of the path updates Q first and this segment then adopts the result, while the last
        /// segment supplies its own q and reports no change.
        /// </summary>
        public override void setQ(bool Backward, ref float Q, ref object chgQ)
        {
            if (Backward)
            {
                // A null chgQ marks the first call of a backward walk; only then is the forward
                // knot invalidated.
                if (chgQ == null)
                      pathP.forthMK.Valid = false;

                // Values equal within F1EqualF2 count as unchanged, so Valid is cleared only on a
                // real change.
                chgQ =
                     !CommonUse.FSingle.F1EqualF2(_q, Q);
                if ((bool)chgQ)
                {
                    _q = Q;
                    Valid = false;
                }
                backPath.setQ(Backward, ref Q, ref chgQ);
            }
            else
            {
                if (!pathP.IsLast())
                {
                     pathP.setQ(Backward, ref Q, ref chgQ);
                    chgQ =
                         !CommonUse.FSingle.F1EqualF2(_q, Q);
                    if ((bool)chgQ)
                    {
                        _q = Q;
                        Valid = false;
                    }

                }
                else
                {
                    // The end of the path is the source of Q on a forward walk.
                    Q = q;
                    chgQ = false;
                }
            }
        }
        
        /// <summary>
        /// Recurses to the end of the path first, then adds this segment's P and RL to the
        /// downstream totals on the way back. For example, P 10 before a last segment with P 5
        /// gives Pfull 5 for the last segment and 15 for this one. The totals go out through forthP
        /// and forthRL, and each segment raises InnerCurrentChanged.
        /// </summary>
        public override void SimpleCalc(out float forthP, out float forthRL, int pass)
        {
            if (!pathP.IsLast())
            {
                pathP.SimpleCalc(out forthP, out forthRL, pass);
            }
            else forthP = forthRL = 0;

            _Pfull = P + forthP;
            _RLfull = RL + forthRL;
            forthP = _Pfull;
            forthRL = _RLfull;

            CtrlUser.Instance.RaiseInnerCurrentChanged(this);
        }

        /// <summary>
        /// Lists the standard sections of this segment's material and shape that fit its limits,
        /// and throws ExCalculation with a status message when none fit. A zero-length segment
        /// (bulkHead) accepts every listed size, but only for a material with zero roughness. Other
        /// segments keep sections whose side ratio and area are within range.
        /// </summary>
        public override ArrayList GetCutOutList()
        {
            ArrayList al = new ArrayList();
            CutOut iform;
            float fMax = float.MaxValue;
            float fMin = float.MinValue;

            Dir3D[] directions = new Dir3D[] { new Dir3D(PoluOs.pX), dir3D, new Dir3D(PoluOs.pY) };
            bool isHorizontal = Direction.Complanar(directions);

            bool bulkHead = CommonUse.FSingle.F1EqualF2(length, 0.0);

            Knot knot = pathP.forthMK;

            // For type-size material 4, the size list is first refreshed from the forward knot's
            // database entry.
            if (materialID == 4)
            {
                Chief.Instance.materialsHolder.UpdDBHListForMaterial4(knot.KnotDB, knot.DBHConnectID);
            }


            foreach (DataRow row in Chief.Instance.materialsHolder.GetD_Or_BH(materialID, cutOut.isCircle))
            {

                uint d = 0;
                uint b = 0, h = 0;
                if (cutOut.isCircle)
                {
                    // The unboxing casts require the D, B and H columns to hold uint values.
                    d = (uint)row["D"];
                    iform = new CutOut(0, 0, d, true);

                }
                else
                {
                    b = (uint)row["B"];
                    h = (uint)row["H"];
                    iform = new CutOut(b, h, 0, false);
                }

                bool isRatioAllowed = true;

                if (bulkHead)
                {
                    // A zero-length opening needs a roughness-free material such as a grille or
                    // nozzle size list; any other material stops the calculation.
                    if (Asperity != 0f)
                    {
                         CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Для бокового проема {0}, необходимо установить в качестве материала список типоразмеров решеток или диаметров патрубков статических камер воздухораспределителей...", number.ToString()));
                         throw new ExCalculation("Расчет остановлен.");
                    }
                    al.Add(iform);
                }                    
                 else
                {
                    if (!cutOut.isCircle)
                    {
                        float HBTo = this["HBTo"] != null ? (float)this["HBTo"] : MyConfig.Instance.maxHDivBBDivH;

                        // The side ratio counts both ways; for example, 500 × 250 gives 2, which
                        // must not exceed "HBTo" or the configured maximum.
                        isRatioAllowed = (Math.Max((float)h / (float)b, (float)b / (float)h) <= HBTo);
                    }

                    if (isRatioAllowed)
                    {

                        // The area limits come from the "UchFrom"/"UchTo" velocities when they are
                        // set, as q / (3600 · V); otherwise FMax/FMin are used. For example, q
                        // 3600, UchFrom 2 and UchTo 5 keep areas from 0.2 to 0.5.
                        fMax = this["UchFrom"] != null ? q / (3600 * (float)this["UchFrom"]) : FMax;

                        fMin = this["UchTo"] != null ? q / (3600 * (float)this["UchTo"]) : FMin;

                        if (iform.Area <= fMax && iform.Area >= fMin)
                        {
                            al.Add(iform);
                        }
                    }
                }
            }

            if (al.Count == 0)
            {
                if (bulkHead)
                {
                    CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Не найдено типовых сечений присоединенных решеток для бокового проема {0}", number.ToString()));
                    throw new ExCalculation("Расчет остановлен.");
                }
                else
                { 
                    // The message turns the area limits back into the velocity range: the lower
                    // velocity comes from fMax and the upper from fMin.
                    CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Не найдено стандартных сечений для участка {0}, удовлетворяющих расчетной скорости {1}<=V<={2}", number, q / (3600 * fMax), q / (3600 * fMin)));
                    throw new ExCalculation(string.Format("Расчет остановлен, требуется изменить расчетный диапазон скоростей на участке {0}.", number), this);
                }
                
            }
            return al;
        }

        /// <summary>
        /// Sets, clears or flips the Selected flag according to the SelectVariant in p; other
        /// variants leave it unchanged.
        /// </summary>
        public void AffectCondition(ref  object p)
        {
            PRESENTATION.SelectVariant selectVariant = (PRESENTATION.SelectVariant)p;
            switch (selectVariant)
            {
                case PRESENTATION.SelectVariant.Select:
                    conditionType |= ConditionType.Selected;
                    break;
                case PRESENTATION.SelectVariant.Unselect:
                    // Setting the flag and then toggling it clears it whatever its previous state.
                    conditionType |= ConditionType.Selected;
                    conditionType ^= ConditionType.Selected;
                    break;
                case PRESENTATION.SelectVariant.Invert:
                    // Invert jumps to Select or Unselect depending on the current flag.
                    if ((conditionType & ConditionType.Selected) == ConditionType.Selected)
                        goto case PRESENTATION.SelectVariant.Unselect;
                    else
                        goto case PRESENTATION.SelectVariant.Select;
            }
        }
        
        /// <summary>
        /// Filter predicates: each compares the filter value from the dictionary with a property of
        /// this segment and returns true when the segment passes.
        /// </summary>
        private delegate bool dgXCast1(object p);
        
        private bool QfromCast(object p) { return (float)p <= q; }
        private bool QtoCast(object p) { return (float)p >= q; }
        /// <summary>
        /// Percent filters compare this segment's share of its back neighbour's flow. For example,
        /// 50 with q 200 after q 500 tests 0.5 ≤ 0.4 and fails.
        /// </summary>
        private bool QtoQfromCast(object p)
        {
            return (float)p / 100 <= q / backPath.backTwoBind.q;
        }
        private bool QtoQtoCast(object p)
        {
            return (float)p / 100 >= q / backPath.backTwoBind.q;
        }
        private bool FarfromCast(object p) { return (int)p <= VNumber; }
        private bool FartoCast(object p) { return (int)p >= VNumber; }
        /// <summary>
        /// Passes when the segment's fixed state matches the filter value.
        /// </summary>
        private bool FixedCutOutCast(object p) { return IsFixed == Convert.ToBoolean(p); }
        /// <summary>
        /// Passes when the forward knot's parameters contain the given text.
        /// </summary>
        private bool KnotContainTextCast(object p)
        {
            string text = p.ToString();
            Knot knot = pathP.forthMK;
            return knot.IsParamContainText(text);

        }
        /// <summary>
        /// Applies a selection filter to this segment and updates the running results in the
        /// ListDictionary p. Each filter present must hold, unless "All" is set. Matches are
        /// counted in "ApplyCount" and appended to "NumberList". Depending on "Select" and
        /// "AddToSelection", the segment is then selected, unselected or left as it is.
        /// </summary>
        public void ApplyFilter(ref object p)
        {
            bool last = false;
            ListDictionary d = p as ListDictionary;

            // Further segments with the same number as the last one decided repeat that decision
            // without being tested again.
            if (d.Contains("LastNumber") && number == (uint)d["LastNumber"])
            {
                p = d["SelectVariant"];
                AffectCondition(ref p);
                return;
            }
            // Name and predicate pairs: keys at even indexes, predicates right after them. The
            // KnotContainText key sits at index 14.
            object[] conditions = new object[]{
                "Qfrom", new dgXCast1(QfromCast),
                "Qto", new dgXCast1(QtoCast),
                "QtoQfrom", new dgXCast1(QtoQfromCast),
                "QtoQto", new dgXCast1(QtoQtoCast),
                "Farfrom", new dgXCast1(FarfromCast),
                "Farto", new dgXCast1(FartoCast),
                "FixedCutOut", new dgXCast1(FixedCutOutCast), 
                "KnotContainText", new dgXCast1(KnotContainTextCast)
            };
            bool condition = true;
            if (!(bool)d["All"])
            {
                for (int i = conditions.GetLowerBound(0); i <= conditions.GetUpperBound(0); i += 2)
                {
                    string key = conditions[i].ToString();
                    dgXCast1 predicate = conditions[i + 1] as dgXCast1;
                    if (d.Contains(key) && !predicate(d[key]))
                    {
                        // A failure on the knot-text filter does not record LastNumber, so later
                        // segments with the same number are still tested on their own.
                        if (i == 14) last = true;
                        condition = false;
                        break;
                    }
                }
            }

            // NumberList grows as a comma list; for example, "5" becomes "5,6" after the next
            // match.
            if (condition)
            {
                int applyCount;
                applyCount = (int)d["ApplyCount"];
                d["ApplyCount"] = applyCount + 1;
                d["NumberList"] = d["NumberList"].ToString() + (applyCount == 0 ? "" : ",") + number;
            }

            PRESENTATION.SelectVariant selectVariant = PRESENTATION.SelectVariant.Nothing;
            // In select mode, a match selects the segment, and a non-match unselects it unless the
            // selection is being extended.
            if ((bool)d["Select"])
            {
                if (condition) selectVariant = PRESENTATION.SelectVariant.Select;
                else if (!(bool)d["AddToSelection"])
                     selectVariant = PRESENTATION.SelectVariant.Unselect;
            }
            else if (!(bool)d["Select"])
            {
                // In unselect mode, only matching segments are unselected; the others are left as
                // they are.
                if (condition) selectVariant = PRESENTATION.SelectVariant.Unselect;
            }

            if (selectVariant != PRESENTATION.SelectVariant.Nothing)
            {
                // The decision is stored in "SelectVariant" and normally under "LastNumber", so
                // later segments with the same number reuse it.
                if (!last) 
                    d["LastNumber"] = number;
                d["SelectVariant"] = selectVariant;
                object selectVariantOb = d["SelectVariant"];
                AffectCondition(ref selectVariantOb);
            }



        }

        /// <summary>
        /// When set, the B and H of an assigned section are swapped in AffectCutOut2; the setter
        /// clears Valid.
        /// </summary>
        protected bool _SwapBxH;
        public bool SwapBxH { get { return _SwapBxH; } 
            set
            {
                _SwapBxH = value;
                Valid = false; 
            }
        }

        /// <summary>
        /// Decides SwapBxH from the direction array of the back neighbour stored in the map passed
        /// in p, then stores an updated array under this segment. The back neighbour's entry must
        /// already exist, so segments have to be processed from the back of the chain forward.
        /// </summary>
        public override void ResetSwapBxH(ref object p)
        {
            ListDictionary map = p as ListDictionary;
            SwapBxH = false;
            Dir3D[] dirs = (Dir3D[])map[backPath.backTwoBind];
            // When the stored pair of directions and this direction do not share a plane, the pair
            // is replaced with the neighbour's direction and this one.
            if (!Direction.Complanar(new Dir3D[]{ dirs[0], dirs[1], dir3D}))
            {
                dirs[0] = dirs[2];
                dirs[1] = dir3D;
            }
            // The swap applies to a horizontal segment whose predecessor direction lies in both
            // the XZ and the YZ plane, which means it points along Z: a horizontal run following a
            // vertical one.
            if (Direction.Complanar(new Dir3D[] { new Dir3D(PoluOs.pX), new Dir3D(PoluOs.pY), dir3D }))
                if (Direction.Complanar(new Dir3D[] { new Dir3D(PoluOs.pX), new Dir3D(PoluOs.pZ), dirs[2] }))
                    if (Direction.Complanar(new Dir3D[] { new Dir3D(PoluOs.pY), new Dir3D(PoluOs.pZ), dirs[2] }))
                    {
                        SwapBxH = true;
                     }

            dirs[2] = dir3D;
            // The same array object is stored under this key, not a copy, so these updates also
            // change the back neighbour's entry.
            map[this] = dirs;
         }




    }
    
}
