/*
 * Models air-duct tees as knots that join one trunk segment to two outlet segments. The tees sit
 * in a three-slot paths array, and slots 1 and 2 hold the outlets. BaseBranch holds the shared
 * work: imbalance statistics, XML attributes, size rules for outlet cut-outs against the trunk,
 * the balancing passes that rank outlet cross-section combinations, and Validate, which asks a
 * subclass whether the geometry needs another tee type and rewires the neighbours to it. Branch
 * treats slot 1 as the straight pass and slot 2 as the bend, while TBranch keeps two bends ordered
 * by direction. Both compute local-resistance losses in dzetaShot from coefficients fetched
 * through the knots holder and expose named parameters as delegates through GetParam.
 */
using System.Collections.Specialized;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml;
using System;
using CommonUse;
using ZENNEFEN.DataSets;
using System.Collections;
using PRESENTATION;

namespace ZENNEFEN
{
    [System.Serializable]
    public abstract class BaseBranch : BaseTwist
    {
        /// <summary>
        /// Decides from the trunk and outlet directions, passed in that order, whether this tee
        /// must be replaced. It returns the replacement knot, or null to keep this one. Validate is
        /// the only caller here.
        /// </summary>
        protected abstract IConnect TransformBranch(Dir3D[] dirs3D);

        public BaseBranch(XmlTextReader xmlReader, string knotconvention)
            : base(xmlReader, knotconvention)
        {
            // Three slots are allocated; the code in this file reads the outlets only from indexes
            // 1 and 2.
            this.paths = new IConnect[3];
        }

        public BaseBranch()
        {
            this.paths = new IConnect[3];
        }

        /// <summary>
        /// Adds this tee's imbalance figures for one balancing pass into a shared ListDictionary.
        /// The pass index comes from the "Pass" key, and the three running totals are keyed
        /// "SummDisbalance", "RatingSummDisbalance" and "Count". Any exception, such as a missing
        /// pass row or a stored total that is not a boxed float, is swallowed, so that tee adds
        /// nothing.
        /// </summary>
        public override void Stat(ref object p)
        {
            try
            {
                ListDictionary stat = p as ListDictionary;
                int Pass = Convert.ToInt32(stat["Pass"]);
                string[] vect = { "SummDisbalance", "RatingSummDisbalance", "Count" };
                // Imbalance as a percentage of the larger of the two outlet pressures: outlets at
                // 100 and 80 give |100-80|*100/100 = 20. Equal pressures (both zero too) give 0 without
                // dividing, not NaN.
                float disb = PFull[Pass][2] == PFull[Pass][1] ? 0 : Math.Abs(PFull[Pass][2] - PFull[Pass][1]) * 100f / Math.Max(PFull[Pass][2], PFull[Pass][1]);
                // Ratio of the smaller outlet flow to the larger, in the range 0..1, so that the
                // weighted sum counts imbalance at tees with evenly split flow more heavily. Flows
                // 300 and 600 give 0.5. Equal flows (both zero too) give 1.
                float dq = this.paths[1].forthTwoBind.q == this.paths[2].forthTwoBind.q ? 1 : (Math.Min(this.paths[1].forthTwoBind.q, this.paths[2].forthTwoBind.q)) / Math.Max(this.paths[1].forthTwoBind.q, this.paths[2].forthTwoBind.q);
                // A tee counts as unbalanced only when its imbalance exceeds 15 percent; exactly
                // 15 does not count.
                float unbalanced = disb > 15 ? 1 : 0;
                float[] value = { disb, disb * dq, unbalanced };
                for (int i = 0; i < vect.Length; i++)
                {
                    object x = stat[vect[i]];
                    // A missing key starts its total at zero. The unboxing cast needs the stored
                    // value to be a float, which is the type written back below.
                    float st = x != null ? (float)x : 0;
                    stat[vect[i]] = value[i] + st;
                }
            }
            catch (Exception)
            {
            }

        }
        
        /// <summary>
        /// Writes the trunk and outlet segment numbers. When pressures exist, it also writes the
        /// outlet with the higher pressure on the last balancing pass, the absolute pressure
        /// difference and the imbalance percentage rounded to a whole number.
        /// </summary>
        protected override void OutSpecificXML(XmlWriter xmlWriter)
        {
            xmlWriter.WriteAttributeString("Back", this.backTwoBind.number.ToString());
            xmlWriter.WriteAttributeString("One", this.paths[1].forthTwoBind.number.ToString());
            xmlWriter.WriteAttributeString("Two", this.paths[2].forthTwoBind.number.ToString());
            if (PFull != null)
            {
                float delta = (PFull[SVent.BalancePassCount - 1][2] - PFull[SVent.BalancePassCount - 1][1]);
                uint mainOutlet = 0;
                // With outlet pressures 120 and 90, delta is -30, so outlet 1 is main. Equal
                // pressures also pick outlet 1.
                if (delta > 0)
                {
                    mainOutlet = 2;
                }
                else
                {
                    mainOutlet = 1;
                }
                // If any write in the try block throws, Disbalance is still written as "?", though
                // Main or Delta may then be missing from the element.
                string disb = "?";
                try
                {
                    xmlWriter.WriteAttributeString("Main", this.paths[mainOutlet].forthTwoBind.number.ToString());
                    xmlWriter.WriteAttributeString("Delta", Math.Abs(delta).ToString(Chief.numberFormatInfo));
                    disb = (Math.Abs(PFull[SVent.BalancePassCount - 1][2] - PFull[SVent.BalancePassCount - 1][1]) * 100f / Math.Max(PFull[SVent.BalancePassCount - 1][2], PFull[SVent.BalancePassCount - 1][1])).ToString("0");
                }
                catch (Exception)
                {
                }
                xmlWriter.WriteAttributeString("Disbalance", disb);
            }
        }

        public override bool setIsAffectNumber(bool newAffectNumber)
        {
            throw SVent.NewExConstruction("WrongOp", " <объединить участки> ");
        }

        /// <summary>
        /// Tees always report true here, and changing the flag through setIsAffectNumber throws.
        /// </summary>
        public override bool isAffectNumber
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The tee takes one number from the running counter and then hands the counter on to its
        /// back path. The numbering therefore continues through the trunk side after this knot.
        /// </summary>
        public override void VNumerize(ref int VNumber_)
        {
            VNumber_++;
            this.backPath.VNumerize(ref VNumber_);
        }

        /// <summary>
        /// A tee already has both outlets, so adding a segment here is refused with the WrongOp
        /// construction exception.
        /// </summary>
        public override bool AddSegment(TwoBindPointElement newSegment, TwoBindPointElement currentSegment, out IConnect newKnot)
        {
            throw SVent.NewExConstruction("WrongOp", " <создать крестовину> ");
        }

        /// <summary>
        /// Tees are not replaced through the twist transform. Validate uses TransformBranch
        /// instead.
        /// </summary>
        protected override IConnect TransformTwist(Dir3D[] dirs3D)
        {
            return null;
        }

        public override void Validate()
        {
            // The array order of trunk, then outlet 1, then outlet 2 is the order both
            // TransformBranch overrides index into.
            Dir3D[] dirs3D = new Dir3D[] { backDir3D, this.paths[1].forthDir3D, this.paths[2].forthDir3D };
            BaseTwist.Validate(dirs3D);
            IConnect trans = TransformBranch(dirs3D);
            // A replacement takes over this tee's links. The back path is pointed at it first, and
            // then both outlets are attached to it, so the new knot's CallConnectPrev sorts them
            // into its own slots.
            if (trans != null)
            {
                this.backPath.CallConnectPrev(trans, null);
                trans.CallConnectPrev(this.paths[1], null);
                trans.CallConnectPrev(this.paths[2], null);
                ((Knot)trans).resetWhoIsID(((ComplectsHolder)Chief.Instance.knotsHolder).getDefaultID(((Knot)trans).knotConvention().ToString()));
            }
            else
            {
                // Setting the flag and then toggling it leaves UnRedefKnot cleared, whatever its
                // previous state.
                this.conditionType |= ConditionType.UnRedefKnot;
                this.conditionType ^= ConditionType.UnRedefKnot;
            }
        }

        #region IGetParams Members

        /// <summary>
        /// Resolves a parameter name to a delegate that reads the value on demand. Unknown names go
        /// to the base class. If the base also fails, dg is set to the allowed-parameter listing
        /// and false is returned, so the caller can show which names exist.
        /// </summary>
        public override bool GetParam(string name, out object dg)
        {
            switch (name)
            {
                case "Fc":
                    dg = new dgGetParam(this.GetFc);
                    break;
                case "Qc":
                    // Qc is served by GetLc, which returns the trunk flow, not a length.
                    dg = new dgGetParam(this.GetLc);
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

        public override object GetAllowedParameters()
        {
            return "Qc:[м3/ч] расход воздуха в стволе для данного тройника\n"
                + "Fс:[м2] площадь сечения ствола для данного тройника\n"
                + base.GetAllowedParameters();
        }

        /// <summary>
        /// Fc is the trunk cross-section area and Qc (through GetLc) the trunk flow. Both are read
        /// from the segment behind the tee.
        /// </summary>
        public virtual object GetFc()
        {
            return this.backTwoBind.cutOut.Area;
        }

        public virtual object GetLc()
        {
            return this.backTwoBind.q;
        }

        #endregion

        ///<summary>
        ///Метод распределения невязки по массиву возможных комбинаций сечений
        ///</summary>
        ///<param name="pass">Номер прохода балансировки</param>
        ///<param name="MostFraught">Метка обязательной балансировки хотя бы одного сечения</param>
        ///<param name="guiltyKnot">Узел-источник/Узел в котором следует продолжить балансировку</param>
        ///<returns>Успешном или нет оказалось производство балансировки</returns>
        public override bool Balance(int pass, bool MostFraught, ref GuiltyKnot guiltyKnot)
        {
            bool success = true;
            int i = 0;
            CutOut[] currentCut = null;
            // The pass guards make repeated calls within one pass skip rebuilding and re-sorting,
            // so only the first call of a pass prepares the combination list.
            if (pass == 0 && this.pass != pass)
            {
                int count = 0;
                // The candidate list is built only once, while pass is still -1. Later passes
                // reuse and re-sort the same CutOutCombination list.
                if (this.pass == -1)
                {
                    ArrayList listI;
                    // A segment that is fixed, or fixed by a branch, offers only its current
                    // cut-out. Otherwise every cut-out from its list is tried against every option
                    // for the other outlet.
                    if (!this.paths[1].forthTwoBind.IsFixed && !this.paths[1].forthTwoBind.IsBranchFixed) listI = this.paths[1].forthTwoBind.GetCutOutList(); else listI = new ArrayList(new object[] { this.paths[1].forthTwoBind.cutOut });
                    foreach (CutOut cutI in listI)
                    {
                        ArrayList listJ;
                        if (!this.paths[2].forthTwoBind.IsFixed && !this.paths[2].forthTwoBind.IsBranchFixed) listJ = this.paths[2].forthTwoBind.GetCutOutList(); else listJ = new ArrayList(new object[] { this.paths[2].forthTwoBind.cutOut });
                        foreach (CutOut cutJ in listJ)
                        {
                            // A pair is dropped when outlet 1 carries more flow than outlet 2 but
                            // its size is under 90 percent of outlet 2's. Dq is compared for mixed
                            // round and rectangular shapes, and Dg in every case. Example with Dg
                            // 200 against 250: 0.9*250 = 225, and 200 < 225, so the pair is
                            // dropped.
                            if (cutI.isCircle != cutJ.isCircle && this.paths[1].forthTwoBind.q > this.paths[2].forthTwoBind.q && cutI.Dq < 0.9f * cutJ.Dq)
                            {
                                count++;
                            }
                            else
                                if (this.paths[1].forthTwoBind.q > this.paths[2].forthTwoBind.q && cutI.Dg() < 0.9f * cutJ.Dg())
                                {
                                    count++;
                                }
                                else
                                {
                                    // Each combination is sized like paths, so cut-outs sit at the
                                    // same indexes as their outlets and index 0 stays null.
                                    currentCut = new CutOut[this.paths.Length];
                                    currentCut[1] = cutI;
                                    currentCut[2] = cutJ;
                                    this.CutOutCombination.Add(currentCut);
                                }
                        }
                    }
                }
                this.pass = pass;
                this.CutOutCombination.Sort(new CompareCutOutComb(0, 1, null));
            }
            else if (pass == 1 && this.pass != pass)
            {
                this.pass = pass;
                // On pass 1 the ordering is driven by the outlet that had the lower pressure on
                // pass 0; equal pressures choose outlet 2.
                int lowerOutlet = PFull[0][1] < PFull[0][2] ? 1 : 2;
                this.CutOutCombination.Sort(new CompareCutOutComb(1, lowerOutlet, null));
            }
            else if (this.pass != pass)
            {
                // From pass 2 on, re-sorting happens only when either outlet pressure changed
                // between the two previous passes. It then uses those pressure rows and the
                // combinations chosen on them. If nothing changed, this.pass is left unchanged, so
                // a later call in the same pass checks again.
                if (!FSingle.F1EqualF2(PFull[pass - 2][1], PFull[pass - 1][1]) ||
                     !FSingle.F1EqualF2(PFull[pass - 2][2], PFull[pass - 1][2]))
                {
                    this.pass = pass;
                    this.CutOutCombination.Sort(new CompareCutOutComb(
                        this.PFull[pass - 2], this.PFull[pass - 1],
                        (CutOut[])CutOutCombinationPos[pass - 2],
                        (CutOut[])CutOutCombinationPos[pass - 1]));
                    this.CutOutCombination.Sort(new CompareCutOutComb(3, 1, null));
                }
            }
            // Balance2 does the actual selection. It gets the counters by reference, and after a
            // pass-0 build currentCut holds the last combination added.
            return this.Balance2(pass, MostFraught, ref guiltyKnot, ref i, ref success, ref currentCut);
        }

        /// <summary>
        /// Tells whether an outlet cut-out fits within the trunk cross-section. The outlet is
        /// straight when its direction equals the trunk's. For a rectangular trunk of 400 x 200 and
        /// a straight rectangular outlet of 300 x 250, B passes (300 &lt;= 400) but H fails (250
        /// &gt; 200), so the cut-out is rejected.
        /// </summary>
        protected override bool AllowCutOut(CutOut segmentcutOut, bool segmentSwapBxH, Dir3D segmentdir3D)
        {
            bool isStraight = this.backTwoBind.dir3D == segmentdir3D;

            bool trunkIsCircle = this.backTwoBind.cutOut.isCircle;
            bool result = true;
            bool segmentIsCircle = segmentcutOut.isCircle;
            // Two round sections compare diameters directly, whatever the direction.
            if (trunkIsCircle && segmentIsCircle)
            {
                result = segmentcutOut.D <= this.backTwoBind.cutOut.D;
            }
            else
                if (isStraight)
                {
                    if (trunkIsCircle)
                    {
                        // For a straight outlet in a round trunk, the larger side of the rectangle
                        // must fit within the diameter. For a round outlet in a rectangular trunk,
                        // the diameter must fit within the smaller side.
                        result = Math.Max(segmentcutOut.B, segmentcutOut.H) <= this.backTwoBind.cutOut.D;
                    }
                    else
                        if (segmentIsCircle)
                        {
                            result = segmentcutOut.D <= Math.Min(this.backTwoBind.cutOut.B, this.backTwoBind.cutOut.H);
                        }
                        else
                        {
                            result =
                                segmentcutOut.B <= this.backTwoBind.cutOut.B &&
                            segmentcutOut.H <= this.backTwoBind.cutOut.H;
                        }
                }
                else
                    if (!isStraight)
                    {
                        // The outlet turns, so its orientation is judged by whether its direction
                        // and the trunk's lie in one plane with the X and Y half-axes.
                        Dir3D[] dir3Ds = new Dir3D[] { new Dir3D(PoluOs.pX), segmentdir3D, new Dir3D(PoluOs.pY), this.backTwoBind.dir3D };

                        bool Complanar = !isStraight && Direction.Complanar(dir3Ds);

                        if (Complanar)
                        {
                            if (trunkIsCircle)
                            {
                                // In the coplanar case only the height of the outlet, or its
                                // diameter when round, is limited by the trunk height or diameter.
                                result = segmentcutOut.H <= this.backTwoBind.cutOut.D;
                            }
                            else
                                if (segmentIsCircle)
                                {
                                    result = segmentcutOut.D <= this.backTwoBind.cutOut.H;
                                }
                                else
                                {
                                    result = segmentcutOut.H <= this.backTwoBind.cutOut.H;
                                }
                        }
                        else
                        {
                            if (trunkIsCircle)
                            {
                                result = segmentcutOut.B <= this.backTwoBind.cutOut.D;
                            }
                            else
                                if (segmentIsCircle)
                                {
                                    // Otherwise the width is checked, or the diameter when round.
                                    // The trunk width applies unless segmentSwapBxH is set, in
                                    // which case the trunk height applies.
                                    result = (segmentSwapBxH) ? segmentcutOut.D <= this.backTwoBind.cutOut.H : segmentcutOut.D <= this.backTwoBind.cutOut.B;
                                }
                                else
                                {
                                    result = (segmentSwapBxH) ? segmentcutOut.B <= this.backTwoBind.cutOut.H : segmentcutOut.B <= this.backTwoBind.cutOut.B;
                                }
                        }
                    }
            return result;
        }

        ///<summary>
        ///Метод опроса mostFraught
        ///</summary>
        ///<param name="pass">Номер прохода балансировки</param>
        ///<param name="MostFraught">Метка обязательной балансировки хотя бы одного сечения</param>
        ///<param name="i">Номер выхода</param>
        ///<returns>Наличие обязательности балансировки</returns>
        private bool mostFraught(int pass, bool MostFraught, int i)
        {
            bool FraughtI = false;
            if (pass == 0)
            {
                FraughtI = MostFraught;
            }
            else
                if (pass == 1)
                {
                    if ((PFull[0][2] > PFull[0][1] && i == 2) || (PFull[0][1] > PFull[0][2] && i == 1))
                    {
                        FraughtI = true;
                    }
                }
            return FraughtI;
        }

        public void ReportMinMaxF(ref object p)
        {

        }

   }

    [System.Serializable]
    public class Branch : BaseBranch
    {
        [System.NonSerialized]
        private string _knotConvention = "Branch";
        public Branch(XmlTextReader xmlReader, string knotconvention) : base(xmlReader, knotconvention)
        {
        }

        public Branch() : base()
        {

        }

        /// <summary>
        /// Builds the loss table for this tee. It fetches the collect, pass and bend coefficients
        /// for KnotID and scales each by its segment's sqrVrodiv2. It then adds one entry keyed by
        /// each segment object and a "Z()" summary string. KnotID "0" returns null without touching
        /// Kmc.
        /// </summary>
        public override ListDictionary dzetaShot(string KnotID, bool SetKnotID)
        {
            Iteration = 0;
            if (KnotID == "0")
            {
                return null;
            }
            ListDictionary kmc;
            // The stored Kmc dictionary is reused only when KnotID matches the current one. Either
            // way it is cleared before GetParams refills it.
            if (this.KnotID != KnotID)
            {
                kmc = new ListDictionary();
            }
            else
            {
                kmc = Kmc;
            }
            kmc.Clear();

            kmc = ((ComplectsHolder)Chief.Instance.knotsHolder).GetParams(kmc, this, KnotID, SetKnotID,
                                new string[] { "KmcPass", "KmcBend", "KmcCollect", "KnotPic", "Description", "Specification" }, "Knot");

            string[] vectName = { "KmcCollect", "KmcPass", "KmcBend" };
            bool err = false;
            String summCalc = "";
            // Index 0 pairs the collect coefficient with the trunk side, and indexes 1 and 2 pair
            // the pass and bend coefficients with the outlets in slot order.
            for (int i = 0; i <= 2; ++i)
            {
                float k;
                k = Convert.ToSingle(kmc[vectName[i]]);
                // A NaN coefficient is still multiplied and stored; it only sets the flag that
                // triggers the status message below.
                if (float.IsNaN(k))
                {
                    err = true;
                }
                float z = k;
                if (i == 0)
                {
                    z = k * this.paths[i].backTwoBind.sqrVrodiv2;
                    // ListDictionary.Add throws on a duplicate key, so each segment may appear
                    // only once per call. That holds because the dictionary was cleared above.
                    kmc.Add(this.paths[i].backTwoBind, z);
                }
                else
                {
                    z = k * this.paths[i].forthTwoBind.sqrVrodiv2;
                    kmc.Add(this.paths[i].forthTwoBind, z);
                }
                if (z != 0)
                {
                    // Entries read as loss(number.subnumber) joined with ";". A coefficient of 0.5
                    // with sqrVrodiv2 of 20 gives 10.0, and zero losses are left out.
                    summCalc += ((summCalc != "") ? ";" : "") + string.Format(CommonUse.MyConfig.numberFormatInfo, "{0}({1}.{2})",
                        z.ToString("0.0", CommonUse.MyConfig.numberFormatInfo), this.paths[i].forthTwoBind.number, this.paths[i].forthTwoBind.subNumber());
                }
            }
            kmc.Add("Z()", summCalc);
            // The missing-loss message is raised only when the debug-information flag is off.
            if (!CommonUse.MyConfig.testStatusFlag(CommonUse.StatusFlagType.WriteDebugInformation))
                if (err)
                {
                    CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Не посчитались потери на местные сопротивления тройника спереди участка {0}.{1}", this.backTwoBind.number, this.backTwoBind.subNumber()));
                }
            return kmc;
        }

        #region IGetParams Members

        /// <summary>
        /// Adds the pass-side names Fn and Qn, the bend-side names Fo and Qo and the shape flags.
        /// All other names go to BaseBranch.GetParam.
        /// </summary>
        public override bool GetParam(string name, out object dg)
        {
            switch (name)
            {
                case "Fn":
                    dg = new dgGetParam(this.GetFn);
                    break;
                case "Qn":
                    dg = new dgGetParam(this.GetLn);
                    break;
                case "Fo":
                    dg = new dgGetParam(this.GetFo);
                    break;
                case "Qo":
                    dg = new dgGetParam(this.GetLo);
                    break;
                case "IsBendCircle":
                    dg = new dgGetParam(this.GetIsBendCircle);
                    break;
                case "IsPassCircle":
                    dg = new dgGetParam(this.GetIsPassCircle);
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

        public virtual object GetIsPassCircle()
        {
            return this.pathP.forthTwoBind.cutOut.isCircle;
        }

        public virtual object GetIsBendCircle()
        {
            return this.pathO.forthTwoBind.cutOut.isCircle;
        }

        public override object GetAllowedParameters()
        {
            return "Qn:[м3/ч] расход воздуха на проход для данного тройника\n"
                + "Fn:[м2] площадь сечения прохода для данного тройника\n"
                + "Qo:[м3/ч] расход воздуха на отвод для данного тройника\n"
                + "Fo:[м2] площадь сечения отвода для данного тройника\n"
                + base.GetAllowedParameters();
        }

        public virtual object GetFn()
        {
            return this.pathP.forthTwoBind.cutOut.Area;
        }

        public virtual object GetLn()
        {
            return this.pathP.forthTwoBind.q;
        }

        public virtual object GetFo()
        {
            return this.pathO.forthTwoBind.cutOut.Area;
        }

        public virtual object GetLo()
        {
            return this.pathO.forthTwoBind.q;
        }

        #endregion

        /// <summary>
        /// Only a PseudoBranch exposes a sideline, and it is its bend path taken as a Segment. That
        /// yields null if the bend is not a Segment.
        /// </summary>
        public override TwoBindPointElement sidelineTwoBind
        {
            get
            {
                if (this.knotConvention().ToString() != "PseudoBranch")
                    return null;
                return this.pathO as Segment;
            }
        }

        /// <summary>
        /// Reports PseudoBranch when the bend outlet is a zero-length Segment whose own pass path
        /// is the last element. Otherwise it reports Branch.
        /// </summary>
        public override object knotConvention()
        {
            // paths is assigned in BaseBranch's constructor body, after the base constructor has
            // run. A call made before that point gets Branch instead of failing.
            if (this.paths == null)
            {
                return "Branch";
            }
            Segment segment = this.pathO as Segment;
            if (segment != null && segment.pathP.IsLast() && segment.length == 0)
            {
                return "PseudoBranch";
            }
            return "Branch";
        }

        /// <summary>
        /// Slot 1 holds the straight pass outlet and slot 2 the bend, as CallConnectPrev and the
        /// parameter getters assume.
        /// </summary>
        protected virtual IConnect pathP
        {
            set
            {
                this.paths[1] = value;
            }
            get
            {
                return this.paths[1];
            }
        }

        protected virtual IConnect pathO
        {
            set
            {
                this.paths[2] = value;
            }
            get
            {
                return this.paths[2];
            }
        }

        /// <summary>
        /// Attaches an outlet to this tee after telling it its predecessor. A replacement takes the
        /// slot whose segment matches oldElement. If there is no old element, or no match, the
        /// outlet goes to the pass slot when its direction continues the back path, and to the bend
        /// slot otherwise.
        /// </summary>
        public override void CallConnectPrev(IConnect nextElement, IConnect oldElement)
        {
            nextElement.ConnectPrev(this);
            if (oldElement != null)
            {
                for (int i = 1; i < this.paths.Length; ++i)
                {
                    if (ReferenceEquals(oldElement, this.paths[i].forthTwoBind))
                    {
                        this.paths[i] = nextElement;
                        return;
                    }
                }
            }
            if (this.backPath.backDir3D == nextElement.forthDir3D)
            {
                this.pathP = nextElement;
            }
            else
            {
                this.pathO = nextElement;
            }
        }

        #region Analize
        protected override IConnect TransformBranch(Dir3D[] dirs3D)
        {
            // When neither outlet continues the trunk direction, the tee becomes a T-tee.
            // Otherwise it stays an ordinary tee: null keeps this one while its pass path still
            // continues the trunk, and a new tee puts the outlets back in order.
            if (dirs3D[0] != dirs3D[1] && dirs3D[0] != dirs3D[2])
            {
                return new TBranch();
            }
            else
            {
                return dirs3D[0] == dirs3D[1] ? null : new Branch();
            }            
        }
        #endregion

    }

    [System.Serializable]
    public class TBranch : BaseBranch
    {
        public TBranch(System.Xml.XmlTextReader xmlReader, string knotconvention)
            : base(xmlReader, knotconvention)
        {
        }

        public TBranch() : base()
        {

        }

        /// <summary>
        /// Same loss table as Branch.dzetaShot, but with two bend coefficients. The fetch is
        /// repeated while Iteration is above 1 after GetParams, with Iteration reset to 0 before
        /// each retry, and the loop ends once Iteration is 0 or 1.
        /// </summary>
        public override ListDictionary dzetaShot(string KnotID, bool SetKnotID)
        {
            Iteration = 0;
            if (KnotID == "0")
            {
                return null;
            }
            // A new dictionary replaces Kmc only for a different knot ID. The loop below clears it
            // before every fetch.
            if (this.KnotID != KnotID)
            {
                Kmc = new ListDictionary();
            }

            do
            {
                Kmc.Clear();
                this.Kmc = ((ComplectsHolder)Chief.Instance.knotsHolder).GetParams(Kmc, this, KnotID, SetKnotID,
                    new string[] { "KmcBend", "NextIteration", "KmcBend", "KmcCollect", "KnotPic", "Description", "Specification" }, "Knot");
                if (Iteration <= 1)
                {
                    break;
                }
                Iteration = 0;

            } while (true);
            // Index 0 pairs the collect coefficient with the trunk side. Indexes 1 and 2 pair the
            // two bend values with outlets pathO and pathO2.
            string[] vectName = { "KmcCollect", "KmcBend", "KmcBend1" };
            bool err = false;
            String summCalc = "";
            for (int i = 0; i <= 2; ++i)
            {
                float k;
                k = Convert.ToSingle(Kmc[vectName[i]]);
                if (float.IsNaN(k))
                {
                    err = true;
                }
                float z = k;
                if (i == 0)
                {
                    z = k * this.paths[i].backTwoBind.sqrVrodiv2;
                    Kmc.Add(this.paths[i].backTwoBind, z);
                }
                else
                {
                    z = k * this.paths[i].forthTwoBind.sqrVrodiv2;
                    Kmc.Add(this.paths[i].forthTwoBind, z);
                }
                if (z != 0)
                {
                    // Each summary entry uses the same loss(number.subnumber) layout as Branch, so
                    // reports read the two tee types alike.
                    summCalc += ((summCalc != "") ? ";" : "") + string.Format(CommonUse.MyConfig.numberFormatInfo, "{0}({1}.{2})",
                       z.ToString("0.0", CommonUse.MyConfig.numberFormatInfo), this.paths[i].forthTwoBind.number, this.paths[i].forthTwoBind.subNumber());
                }
            }
            Kmc.Add("Z()", summCalc);
            if (!CommonUse.MyConfig.testStatusFlag(CommonUse.StatusFlagType.WriteDebugInformation))
                if (err)
                {
                    CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Не посчитались потери на местные сопротивления т-тройника спереди участка {0}.{1}", this.backTwoBind.number, this.backTwoBind.subNumber()));
                }
            return Kmc;
        }

        #region IGetParams Members

        /// <summary>
        /// Beyond the Branch-style names, UchastokNumber reports which outlet the current iteration
        /// describes. There is no IsPassCircle, because both outlets are bends.
        /// </summary>
        public override bool GetParam(string name, out object dg)
        {
            switch (name)
            {
                case "Fn":
                    dg = new dgGetParam(this.GetFn);
                    break;
                case "Qn":
                    dg = new dgGetParam(this.GetLn);
                    break;
                case "Fo":
                    dg = new dgGetParam(this.GetFo);
                    break;
                case "Qo":
                    dg = new dgGetParam(this.GetLo);
                    break;
                case "UchastokNumber":
                    dg = new dgGetParam(this.GetUchastokNumber);
                    break;
                case "IsBendCircle":
                    dg = new dgGetParam(this.GetIsBendCircle);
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

        public override object GetAllowedParameters()
        {
            return "Qo:[м3/ч] расход воздуха на отвод для данного Т-тройника\n"
                + "Fo:[м2] площадь сечения отвода для данного Т-тройника\n"
                + "Qn:[м3/ч] расход воздуха на другой отвод для данного Т-тройника\n"
                + "Fn:[м2] площадь сечения другого отвода для данного Т-тройника\n"
                + "UchastokNumber:№ ответвления, рассматриваемого на данной итерации для данного Т-тройника\n"
                + base.GetAllowedParameters();
        }

        /// <summary>
        /// The getters swap roles by Iteration. At 0, pathO is the bend described and pathO2 the
        /// other outlet. At any other value it is the reverse, so one set of names can describe
        /// each outlet in turn.
        /// </summary>
        public virtual object GetIsBendCircle()
        {
            if (this.Iteration == 0)
            {
                return this.pathO.forthTwoBind.cutOut.isCircle;
            }
            return this.pathO2.forthTwoBind.cutOut.isCircle;
        }

        public virtual object GetFo()
        {
            if (this.Iteration == 0)
            {
                return this.pathO.forthTwoBind.cutOut.Area;
            }
            return this.pathO2.forthTwoBind.cutOut.Area;
        }

        public virtual object GetUchastokNumber()
        {
            if (this.Iteration == 0)
            {
                return this.pathO.forthTwoBind.number;
            }
            return this.pathO2.forthTwoBind.number;
        }

        public virtual object GetLo()
        {
            if (this.Iteration == 0)
            {
                return this.pathO.forthTwoBind.q;
            }
            return this.pathO2.forthTwoBind.q;
        }

        /// <summary>
        /// Fn and Qn read whichever outlet is not the one described by the Fo and Qo getters for
        /// this Iteration.
        /// </summary>
        public virtual object GetFn()
        {
            if (this.Iteration == 0)
            {
                return this.pathO2.forthTwoBind.cutOut.Area;
            }
            return this.pathO.forthTwoBind.cutOut.Area;
        }

        public virtual object GetLn()
        {
            if (this.Iteration == 0)
            {
                return this.pathO2.forthTwoBind.q;
            }
            return this.pathO.forthTwoBind.q;
        }


        #endregion

        public override object knotConvention()
        {
            return "TBranch";
        }

        /// <summary>
        /// Slot 1 holds the outlet with the greater direction, as ordered by CallConnectPrev and
        /// checked by TransformBranch.
        /// </summary>
        protected virtual IConnect pathO
        {
            set
            {
                this.paths[1] = value;
            }
            get
            {
                return this.paths[1];
            }
        }

        protected virtual IConnect pathO2
        {
            set
            {
                this.paths[2] = value;
            }
            get
            {
                return this.paths[2];
            }
        }

        /// <summary>
        /// After a replacement check like Branch's, the first new outlet goes into pathO. The
        /// second is put in order so that pathO keeps the greater direction, moving the earlier
        /// outlet to pathO2 if needed. Once both slots are filled, an element that replaces nothing
        /// is not stored.
        /// </summary>
        public override void CallConnectPrev(IConnect nextElement, IConnect oldElement)
        {
            nextElement.ConnectPrev(this);
            if (oldElement != null)
            {
                for (int i = 1; i < this.paths.Length; ++i)
                {
                    if (ReferenceEquals(oldElement, this.paths[i].forthTwoBind))
                    {
                        this.paths[i] = nextElement;
                        return;
                    }
                }
            }
            if (this.pathO == null)
            {
                this.pathO = nextElement;
            }
            else
            {
                if (this.pathO2 == null)
                {
                    if (this.pathO.forthDir3D > nextElement.forthDir3D)
                    {
                        this.pathO2 = nextElement;
                    }
                    else
                    {
                        this.pathO2 = this.pathO;
                        this.pathO = nextElement;
                    }
                }
            }
        }

        protected override IConnect TransformBranch(Dir3D[] dirs3D)
        {
            // A T-tee whose outlet continues the trunk direction becomes an ordinary tee.
            // Otherwise null keeps this T-tee while pathO still holds the greater direction, and a
            // new T-tee puts the outlets back in order.
            if (dirs3D[0] == dirs3D[1] || dirs3D[0] == dirs3D[2])
            {
                return new Branch();
            }
            else
            {
                return dirs3D[1] > dirs3D[2] ? null : new TBranch();
            }
        }
    }
}
