/*
 * Ventilator models a fan as the root element of an air-duct tree. It holds one Ulitka3D and one
 * CutOut per system type and uses SVent.selectedSystemType to pick which one, and which stored
 * path, every call works on. Geometry, direction and drawing go to the selected Ulitka3D. Flow,
 * pressure calculation and attaching segments go down pathP to the element attached after the fan.
 * Calls that would look past the fan or remove it throw, so the tree cannot get a parent above the
 * fan or lose its root.
 */
namespace ZENNEFEN
{
    using System;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    [Serializable]
    public class Ventilator : TwoBindPointElement
    {
        /// <summary>
        /// Passed by reference to both Ulitka3D constructors, so the inflate and suck shapes are
        /// built against the same field.
        /// </summary>
        protected Cozhuh cozhuh;

        /// <summary>
        /// Two slots indexed by (int)SVent.selectedSystemType; the constructor fills both, and
        /// cutOut reads and writes the slot of the active system type.
        /// </summary>
        protected object[] _cutOut = new object[2];

        /// <summary>
        /// Two slots indexed the same way as _cutOut, holding separately shaped Ulitka3D objects
        /// for the inflate and suck systems.
        /// </summary>
        protected object[] _ulitka3D = new object[2];

        /// <summary>
        /// The fan reports its own resistance as Z4, and P returns this same value.
        /// </summary>
        public override float Z
        {
            get
            {
                return this.Z4;
            }
        }
        public override float Z0
        {
            get
            {
                return 0f;
            }
        }
        public override float P
        {
            get
            {
                return this.Z;
            }
        }
        public override float RL
        {
            get
            {
                return 0f;
            }
        }
        public override IConnect backPath
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// In an inflate system the forward path is _pathP; in a suck system _backPath stands in as
        /// the forward path, so each system type keeps its own attached branch.
        /// </summary>
        public override IConnect pathP
        {
            get
            {
                switch (SVent.selectedSystemType)
                {
                    case SystemType.InflateSystem:
                        return this._pathP;
                    case SystemType.SuckSystem:
                        return this._backPath;
                    default:
                        throw new ExProgrammer("Не обработан неопознанный тип системы.");
                }
            }
            // Writes go to the slot of the active system type and mark the fan invalid, so the
            // next calculation recomputes it.
            set
            {
                switch (SVent.selectedSystemType)
                {
                    case SystemType.InflateSystem:
                        this._pathP = value;
                        break;
                    case SystemType.SuckSystem:
                        this._backPath = value;
                        break;
                    default:
                        throw new ExProgrammer("Не обработан неопознанный тип системы.");
                }
                this.Valid = false;
            }
        }
        public override bool setIsAffectNumber(bool newAffectNumber)
        {
            return false;
        }
        public override bool IsLast()
        {
            throw new ExProgrammer("IsLast не может быть вызван для вентилятора");
        }
        /// <summary>
        /// The fan has a fixed length of 0.6, and assignments are ignored.
        /// </summary>
        public override float length
        {
            get
            {
                return 0.6f;
            }
            set
            {
            }
        }
        public override void ResetOutPointsForth(PointF3D inPointF3D_)
        {
            throw new ExProgrammer("ResetOutPointsForth не может быть вызван для вентилятора");
        }
        /// <summary>
        /// The array has three IConnect slots with lower bound 2 (indices 2 to 4); the forward path
        /// fills it through forthMKInclude, and index 2 is then set to the fan itself.
        /// </summary>
        public override void GetGroup(out Array elements)
        {
            elements = Array.CreateInstance(typeof(IConnect), new int[]
                         {
                            3
                         }, new int[]
                         {
                            2
                         });
            this.pathP.forthMKInclude(ref elements);
            elements.SetValue(this, 2);
        }
        /// <summary>
        /// Scales the fan drawing to a quarter about its own 2D position: it translates that point
        /// to the origin, scales, then translates back, all appended. The container restores the
        /// caller's transform afterwards. If graphics is null, nothing is drawn.
        /// </summary>
        public override void DrawInGroup(System.Drawing.Graphics graphics, ref PointF3D pointF3D, Dir3D paintDir3D, System.Drawing.Pen pen, ref ExtenceF fragmentExtence, bool isCurrent, int first, bool IsFragmentWindow)
        {
            PointF pointF = SVent.ConvertPointF3DTo2D(pointF3D);
            if (graphics != null)
            {
                GraphicsContainer gc = graphics.BeginContainer();
                graphics.TranslateTransform(-pointF.X, -pointF.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
                graphics.ScaleTransform(0.25f, 0.25f, System.Drawing.Drawing2D.MatrixOrder.Append);
                graphics.TranslateTransform(pointF.X, pointF.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
                new AxonoUlitka(this.ulitka3D.axonoUlitka, pointF.X, pointF.Y).Draw(graphics, pen);
                graphics.EndContainer(gc);
            }
        }
        /// <summary>
        /// A fan has nothing behind it, so the back neighbourhood is always empty.
        /// </summary>
        public override void GetBackNeighbourhood(out TwoBindPointElement[] elements)
        {
            elements = new TwoBindPointElement[0];
        }
        /// <summary>
        /// The outgoing point follows the airflow: the outlet of the shape for inflate and its
        /// inlet for suck.
        /// </summary>
        public override PointF3D outPointF3D
        {
            get
            {
                switch (SVent.selectedSystemType)
                {
                    case SystemType.InflateSystem:
                        return this.ulitka3D.outPointF3D;
                    case SystemType.SuckSystem:
                        return this.ulitka3D.inPointF3D;
                    default:
                        throw new ExProgrammer("Не обработан неопознанный тип системы.");
                }
            }
        }
        public override PointF3D inPointF3D
        {
            get
            {
                return this.ulitka3D.inPointF3D;
            }
        }
        public override System.Drawing.PointF outPoint
        {
            get
            {
                return this.ulitka3D.axonoUlitka.outPoint;
            }
        }
        /// <summary>
        /// Reading returns backDir3D. Setting only rotates the active shape toward value.poluOs, so
        /// the next read gives the shape's direction for the active system type.
        /// </summary>
        public override Dir3D dir3D
        {
            get
            {
                return this.backDir3D;
            }
            set
            {
                this.ulitka3D.RotateTo(value.poluOs);
                this.Valid = false;
            }
        }
        public override Dir3D backDir3D
        {
            get
            {
                switch (SVent.selectedSystemType)
                {
                    case SystemType.InflateSystem:
                        return this.ulitka3D.dir3DOut;
                    case SystemType.SuckSystem:
                        return this.ulitka3D.dir3DIn;
                    default:
                        throw new ExProgrammer("Не обработан неопознанный тип системы.");
                }
            }
        }
        public override Knot forthMK
        {
            get
            {
                throw new ExProgrammer("Не должен запрашиваться этот метод, сзади вентилятора никогда ничего нет.");
            }
        }
        public override Dir3D forthDir3D
        {
            get
            {
                throw new ExProgrammer("Не должен запрашиваться этот метод, сзади вентилятора никогда ничего нет.");
            }
        }
        public override void forthNeighbourhood(ref TwoBindPointElement[] elements)
        {
            throw new ExProgrammer("Не должен был быть послан запрос вперед к вентилятору, т.к. он первый в дереве");
        }
        /// <summary>
        /// Walks consecutive point pairs of the 2D outline and returns true at the first segment
        /// for which SVent.V_CSclip gives a nonzero result. An outline with zero or one point runs
        /// no iterations and gives false.
        /// </summary>
        public override bool IsIntersectsWith()
        {
            for (int i = this.ulitka3D.axonoUlitka.ulitkaPoints.GetLowerBound(0); i < this.ulitka3D.axonoUlitka.ulitkaPoints.GetUpperBound(0); i++)
            {
                if (SVent.V_CSclip(this.ulitka3D.axonoUlitka.ulitkaPoints[i].X, this.ulitka3D.axonoUlitka.ulitkaPoints[i].Y, this.ulitka3D.axonoUlitka.ulitkaPoints[i + 1].X, this.ulitka3D.axonoUlitka.ulitkaPoints[i + 1].Y) != 0)
                {
                    return true;
                }
            }
            return false;
        }
        public override CutOut cutOut
        {
            get
            {
                return (CutOut)this._cutOut[(int)SVent.selectedSystemType];
            }
            set
            {
                this._cutOut[(int)SVent.selectedSystemType] = value;
                this.Valid = false;
            }
        }
        protected Ulitka3D ulitka3D
        {
            get
            {
                return (Ulitka3D)this._ulitka3D[(int)SVent.selectedSystemType];
            }
            set
            {
                this._ulitka3D[(int)SVent.selectedSystemType] = value;
                this.Valid = false;
            }
        }
        /// <summary>
        /// Assigning through the property fills the current type's slot and marks Valid false.
        /// Slots 0 and 1 are then set directly with an inflate and a suck shape and identical
        /// CutOut defaults.
        /// </summary>
        public Ventilator()
        {
            this.ulitka3D = new Ulitka3D(ref this.cozhuh, SystemType.InflateSystem);
            this._ulitka3D[0] = new Ulitka3D(ref this.cozhuh, SystemType.InflateSystem);
            this._ulitka3D[1] = new Ulitka3D(ref this.cozhuh, SystemType.SuckSystem);
            this._cutOut[0] = new CutOut(100u, 100u, 630u, true);
            this._cutOut[1] = new CutOut(100u, 100u, 630u, true);
            this.number = 0u;
        }
        /// <summary>
        /// A fan may have at most two neighbours after a removal; a tee would make three. After the
        /// base removal, the fan turns to match the direction of the element now attached after it,
        /// if there is one.
        /// </summary>
        public override void ContinueRemovement(ref TwoBindPointElement twoBindPointElement, ref TwoBindPointElement[] neighbourhood)
        {
            if (neighbourhood.Length > 2)
            {
                throw SVent.NewExConstruction("WrongKnotAfterDel", new object[]
	        {
	            "К вентилятору не допускается присоединять тройник"
	        });
            }
            base.ContinueRemovement(ref twoBindPointElement, ref neighbourhood);
            if (this.pathP.forthTwoBind != null)
            {
                this.dir3D = this.pathP.forthTwoBind.dir3D;
            }
        }
        /// <summary>
        /// Removing the fan itself is always rejected, since it is the root of the tree.
        /// </summary>
        public override void BeginRemovement(ref TwoBindPointElement twoBindPointElement)
        {
            throw SVent.NewExConstruction("WrongOp", new object[]
	        {
	            "<удалить вентилятор>"
	        });
        }
        public override void BeginRemovementBranch(ref TwoBindPointElement twoBindPointElement)
        {
            throw SVent.NewExConstruction("WrongOp", new object[]
	        {
	            "<удалить вентилятор>"
	        });
        }
        /// <summary>
        /// Only one segment may leave the fan, so a second one is rejected. Inserting before the
        /// fan throws after handing back the fan's direction in dir3D.
        /// </summary>
        public override void BeginAddment(ref Dir3D dir3D, ref Segment newSegment, ref object isInsertBefore)
        {
            if (this.pathP.forthTwoBind != null)
            {
                throw SVent.NewExConstruction("WrongBranch", new object[]
	            {
	                " не должно выходить более одного участка из вентилятора "
	            });
            }
            if (isInsertBefore != null)
            {
                dir3D = this.dir3D;
                throw new ExConstruction("не предусмотрено вставлять сегмент, если текущий элемент - вентилятор");
            }
            else
            {
                // The shape is turned to the requested direction first, so outPointF3D below gives
                // the start point of the new segment on that side.
                if (this.dir3D != dir3D)
                {
                    this.ulitka3D.RotateTo(dir3D.poluOs);
                }
                // With no segment supplied, a default one is built from the convention material,
                // flow and length and starts at the fan's outgoing point. A Gate knot is connected
                // as its previous element, and that knot gets the default ID for its convention.
                if (newSegment == null)
                {
                    newSegment = new Segment(ref dir3D, cutOut, SVent.conventionMaterialID, outPointF3D, SVent.conventionQ, SVent.conventionLength);
                    newSegment.TwoBindID = PRESENTATION.Chief.Instance.oddsHolder.getDefaultID("Segment");
                    Knot gate = new Gate();
                    newSegment.CallConnectPrev(gate, null);
                    gate.resetWhoIsID(PRESENTATION.Chief.Instance.knotsHolder.getDefaultID(gate.knotConvention().ToString()));
                }
                this.ContinueAddment(ref newSegment, ref isInsertBefore);
                // If ContinueAddment leaves isInsertBefore unset, it is set to boxed true for the
                // caller.
                if (isInsertBefore == null)
                {
                    isInsertBefore = true;
                }
            }
        }
        public override void Rotate(PoluOs poluOs)
        {
            this.ulitka3D.Rotate(poluOs);
        }
        /// <summary>
        /// Draws the shape with the pen registered for this fan in SVent.pens, scaled by three
        /// times SVent.reverseScale. Width 0 makes GDI+ draw the thinnest line at any scale. The
        /// pen is disposed at the end.
        /// </summary>
        public override void DrawSelf(System.Drawing.Graphics graphics)
        {
            System.Drawing.Pen pen = SVent.pens[this];
            pen.StartCap = LineCap.NoAnchor;
            System.Drawing.Drawing2D.GraphicsContainer gc = graphics.BeginContainer();
            graphics.ScaleTransform(SVent.reverseScale * 3F, SVent.reverseScale * 3F);
            pen.Width = 0;
            this.ulitka3D.axonoUlitka.Draw(graphics, pen);
            graphics.EndContainer(gc);
            pen.Dispose();
        }
        /// <summary>
        /// Nothing lies behind the fan, so a backward flow update stops here after invalidating; a
        /// forward one goes on down pathP.
        /// </summary>
        public override void setQ(bool Backward, ref float Q, ref object chgQ)
        {
            this.Valid = false;
            if (Backward)
            {
                return;
            }
            this.pathP.setQ(Backward, ref Q, ref chgQ);
        }
        /// <summary>
        /// The totals calculated down the forward path are stored as the fan's full pressure and
        /// RL, and listeners are notified that this element changed.
        /// </summary>
        public override void SimpleCalc(out float forthP, out float forthRL, int pass)
        {
            this.pathP.SimpleCalc(out forthP, out forthRL, pass);
            this._Pfull = forthP;
            this._RLfull = forthRL;
            CtrlUser.Instance.RaiseInnerCurrentChanged(this);
        }
        /// <summary>
        /// When both the inflate and the suck branches have a first element, their flows are
        /// compared and a status message reports any mismatch. The active branch's flow is returned
        /// in any case. With no attached element, the convention flow is used.
        /// </summary>
        public override float q
        {
            get
            {
                if (this._backPath != null && this._backPath.forthTwoBind != null &&
                    this._pathP != null && this._pathP.forthTwoBind != null)
                {
                    if (!CommonUse.FSingle.F1EqualF2(this._pathP.forthTwoBind.q, this._backPath.forthTwoBind.q))
                        CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Не равны расходы воздуха по притоку {0} и по вытяжке {1}", this._pathP.forthTwoBind.q, this._backPath.forthTwoBind.q));
                    return this.pathP.forthTwoBind.q;
                }
                if (this.pathP != null && this.pathP.forthTwoBind != null)
                    return this.pathP.forthTwoBind.q;
                return SVent.conventionQ;
            }
        }

        /// <summary>
        /// p must be a ListDictionary. The entry stored under this fan gives the X and Y axes plus
        /// the fan direction when these three are coplanar; otherwise it gives the X and Z axes
        /// plus the fan direction. Any earlier entry for the fan is replaced.
        /// </summary>
        public override void ResetSwapBxH(ref object p)
        {
            ListDictionary ld = p as ListDictionary;
            Dir3D[] dir3Ds;
            if (Direction.Complanar(new Dir3D[] { new Dir3D(PoluOs.pX), new Dir3D(PoluOs.pY), this.dir3D }))
                dir3Ds = new Dir3D[] { new Dir3D(PoluOs.pX), new Dir3D(PoluOs.pY), this.dir3D };
            else
                dir3Ds = new Dir3D[] { new Dir3D(PoluOs.pX), new Dir3D(PoluOs.pZ), this.dir3D };
            ld[this] = dir3Ds;
        }
        /// <summary>
        /// Area limits come from the flow divided by 3600 and by a configured speed raised by 3.
        /// For example, q=3600 with VOtherVentilatorFrom=2 gives FMax=3600/(3600*5)=0.2, and with
        /// VOtherVentilatorTo=7 gives FMin=0.1. A copy of the cutout is set to the mean area 0.15
        /// and stored back through the property, which invalidates the fan.
        /// </summary>
        public void DefineMinMaxF(ref object p)
        {
            this.FMax = this.q / (3600f * (CommonUse.MyConfig.Instance.VOtherVentilatorFrom + 3));
            this.FMin = this.q / (3600f * (CommonUse.MyConfig.Instance.VOtherVentilatorTo + 3));
            CutOut cutOut = new CutOut(this.cutOut);
            cutOut.SetArea((this.FMin + this.FMax) / 2f);
            this.cutOut = cutOut;
        }
        /// <summary>Рассчитывает потерю на местном сопротивлении</summary>
        public override ListDictionary dzetaShot(string TwoBindID, bool SetTwoBindID)
        {
            // An ID of "0" means no local-resistance parameters are requested.
            if (TwoBindID == "0")
                return null;

            ListDictionary parms;
            // The existing Kmc dictionary is reused only when the ID matches this element's
            // current one. It is cleared either way before GetParams refills it with t and ro.
            if (this.TwoBindID != TwoBindID)
                parms = new ListDictionary();
            else
                parms = this.Kmc;
            parms.Clear();

            parms = PRESENTATION.Chief.Instance.oddsHolder.GetParams(parms, this, TwoBindID, SetTwoBindID, new string[]{"t", "ro"}, "TwoBindPointElement");

            string NotParam = "";
            string prm;
            float prmValue;
            prm = "t";
            prmValue = Convert.ToSingle(parms[prm]);
            if (float.IsNaN(prmValue))
                NotParam += (NotParam == "" ? "" : ",") + prm;
            prm = "ro";
            // Reset first so a missing density leaves NaN rather than an earlier value.
            this._sqrVrodiv2 = float.NaN;
            prmValue = Convert.ToSingle(parms[prm]);
            if (float.IsNaN(prmValue))
                NotParam += (NotParam == "" ? "" : ",") + prm;
            else
                this._sqrVrodiv2 = Convert.ToSingle(Math.Pow(Vfact, 2) * prmValue / 2);

            // The missing-parameter message is suppressed while the EditCQ status flag is set.
            if (!CommonUse.MyConfig.testStatusFlag(CommonUse.StatusFlagType.EditCQ) && NotParam != "")
                CtrlUser.Instance.RaiseStatusMessageOccur("Не удалось посчитать " + NotParam +
                    " для вентилятора " + this.number + "." + this.subNumber());

            return parms;
        }
    }
}
