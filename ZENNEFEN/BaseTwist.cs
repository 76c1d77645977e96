/*
 * Implements a knot with one incoming side and outgoing sides in `paths` from index 1 on. It
 * checks direction geometry, relinks neighbours and chooses cross-sections for the outgoing
 * segments. `Validate` and `AddSegment` apply the angle, distinctness and coplanarity rules of the
 * static `Validate` before splicing in another knot: the one `TransformTwist` returns, or a
 * `Branch` or `TBranch`. During balancing, subclasses call `Balance2`, which walks
 * `CutOutCombination` and applies each candidate section along the outgoing segment through
 * `DoUntilEndOfCutOut`. It filters candidates with `AllowCutOut` and `getZ`, recurses into
 * `paths[j].Balance` and records the winner per pass in `CutOutCombinationPos`, which
 * `ReloadCutOutCombination` can reapply later.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using CommonUse;
using ZENNEFEN.DataSets;
using PRESENTATION;

namespace ZENNEFEN
{
    /// <summary>
    /// The loops in this class run over `paths.Length`, treating entry 0 as the back side and every
    /// later entry as an outgoing side, while `flagSucces` and `flagMetric` in `Balance2` hold
    /// three slots.
    /// </summary>
    [Serializable()]
    public abstract class BaseTwist : Knot
	{
		/// <summary>
		/// Returns the knot that should replace this one for the given back and forth directions,
		/// or null to keep this one; `Validate` splices a non-null result in between `backPath` and
		/// `paths[1]`.
		/// </summary>
		protected abstract IConnect TransformTwist(Dir3D[] dirs3D);

		/// <summary>
		/// Expects `p` to be a `ListDictionary` with an integer "Pass" key. When no combination is
		/// stored for that pass it sets "Succes" to false and returns; otherwise it writes each
		/// stored output section into `p["CutOut"]` and lets the `AffectCutOut2` handler apply it
		/// along the outgoing segment.
		/// </summary>
		public override void ReloadCutOutCombination(Object p)
		{
			ListDictionary p_= p as ListDictionary;
            int i = System.Convert.ToInt32(p_["Pass"]);
            if (CutOutCombinationPos == null || !(CutOutCombinationPos[i] is CutOut[]))
            {
                p_["Succes"] = false;
                return;
            }
            SVent.AffectElement2 AffectElement = new ZENNEFEN.SVent.AffectElement2(ZENNEFEN.SVent.invokeSegment);
            // Index 0 of a stored combination holds the incoming section, so only entries from 1
            // on are reapplied.
            for (int j = 1; j < paths.Length; j++)
            {
                Segment seg = paths[j].forthTwoBind as Segment;
                p_["CutOut"] = ((CutOut[])CutOutCombinationPos[i])[j];
                seg.DoUntilEndOfCutOut(false, "AffectCutOut2", AffectElement, ref p);
            }
		}

		/// <summary>
		/// Writes this knot into slot 0 of the caller's array; other slots are left untouched.
		/// </summary>
		public override void backMKInclude(ref System.Array elements)
		{
			elements.SetValue(this,0);
		}

		/// <summary>
		/// `paths` is assigned only after the base constructor has finished, so code run by that
		/// constructor still sees `paths` as null.
		/// </summary>
		public BaseTwist(System.Xml.XmlTextReader xmlReader, string knotconvention):base(xmlReader,knotconvention)
		{
            paths = new IConnect[2];
        }

		public BaseTwist():base()
		{
            paths = new IConnect[2];
        }

		/// <summary>
		/// Checks that the existing outgoing direction `dirK` and the new direction `dirS` form a
		/// valid junction with the incoming direction `dirE`. It then builds a `Branch` or
		/// `TBranch` that takes over both outgoing sides and returns it in `newKnot`.
		/// </summary>
		public override bool AddSegment(TwoBindPointElement newSegment, TwoBindPointElement currentSegment, out IConnect newKnot)
		{
			Dir3D dirS=newSegment.backDir3D;
			Dir3D dirE=currentSegment.backDir3D;
			Dir3D dirK=paths[1].forthDir3D;
			// Any construction error from the check is rethrown as WrongBranch, carrying the
			// original message.
			try
			{
				Validate(new Dir3D[] {dirE,dirK,dirS});
			}
				catch(ExConstruction ex)
			{
				throw SVent.NewExConstruction("WrongBranch", new Object[] {ex.Message});
			}
			// The split is refused unless `isAffectNumber` is set; the message tells the user to
			// divide the segment first.
			if (!isAffectNumber)
				throw SVent.NewExConstruction("WrongOp", new Object[] {" <создать тройник> (необходимо разделить участок)"});
			//создадим тройник
			if (dirK.opposite==dirS)
				newKnot=new TBranch();
			else newKnot=new Branch();
            // Order of linking: the current segment gets the new knot after it, then the old forth
            // path and the new segment are both attached after the knot, so this twist drops out
            // of the chain. The knot type was chosen just above: `TBranch` when `dirS` is the
            // exact opposite of `dirK`, otherwise `Branch`.
            currentSegment.CallConnectPrev(newKnot, null);
            newKnot.CallConnectPrev(paths[1], null);
            newKnot.CallConnectPrev(newSegment, null);
			//нормальный для attStack
			((Knot)newKnot).resetWhoIsID(((ComplectsHolder)Chief.Instance.knotsHolder).getDefaultID(((Knot)newKnot).knotConvention().ToString()));
			//обновим ближние голубые отвода.
			Object chgQ=null;
			// `setQ` runs on the new segment with the shared `SVent.conventionQ`; the out value
			// `chgQ` is not read afterwards.
			newSegment.setQ(false,ref SVent.conventionQ, ref chgQ);
			return true;
		}

		/// <summary>
		/// Checks this knot's own back and forth directions, then asks `TransformTwist` whether
		/// another knot type fits. A returned knot is linked between `backPath` and `paths[1]` and
		/// given the default ID for its convention.
		/// </summary>
		public override void Validate()
		{
			Dir3D[] dirs3D={backDir3D,forthDir3D};
			Validate(dirs3D);
			IConnect knot=TransformTwist(dirs3D);
			if (knot!=null)
			{
				backPath.CallConnectPrev(knot,null);
				knot.CallConnectPrev(paths[1],null);
				((Knot)knot).resetWhoIsID(((ComplectsHolder)Chief.Instance.knotsHolder).getDefaultID(((Knot)knot).knotConvention().ToString()));
			}
			else 
			{
				// Setting `UnRedefKnot` with `|=` and then toggling it with `^=` always leaves
				// that flag cleared, whatever it was before, and other bits keep their values.
				conditionType|=ConditionType.UnRedefKnot;
				conditionType^=ConditionType.UnRedefKnot;
			}
		}
	
		/// <summary>
		/// `dirs3D[0]` is the reference. Every other direction may make at most 90 degrees with it;
		/// for example, 120 degrees throws AcuteAngle reporting 60. Directions from index 1 on must
		/// be pairwise different, and with `fullValidate` all must be coplanar.
		/// </summary>
		public static void Validate(Dir3D[] dirs3D, bool fullValidate)
		{
			for(int i1=1;i1<dirs3D.Length;i1++)
			{
				double fi=Direction.Angle(dirs3D[0],dirs3D[i1]);
				if (fi>90)
					throw SVent.NewExConstruction("AcuteAngle" ,new Object[] {180-fi});
			}
			// Index 0 is left out of the duplicate check; a later direction equal to the reference
			// gives an angle of 0 in the first loop and passes it.
			for(int i1=1;i1<dirs3D.Length-1;i1++)
				for(int i2=i1+1;i2<dirs3D.Length;i2++)
					if (dirs3D[i1]==dirs3D[i2])
						throw SVent.NewExConstruction("DirExist", new Object[] {});
			if (fullValidate && !Direction.Complanar(dirs3D))
				throw SVent.NewExConstruction("NoComplanar", new Object[] {});
		}

		/// <summary>
		/// Full check, including coplanarity.
		/// </summary>
		public static void Validate(Dir3D[] dirs3D)
		{
			Validate(dirs3D,true);
		}

		/// <summary>
		/// Attaches `nextElement` as the outgoing path in slot 1; `oldElement` is ignored and the
		/// previous slot 1 entry is simply overwritten.
		/// </summary>
		public override void CallConnectPrev(IConnect nextElement, IConnect oldElement)
		{
			nextElement.ConnectPrev(this);
			paths[1]=nextElement;
		}

		/// <summary>
		/// Skips the first entry of `paths` (the back side) and resets the out points of each
		/// outgoing entry with the same start point.
		/// </summary>
		public override void ResetOutPointsForth(PointF3D inPointF3D_)
		{
			IEnumerator e=paths.GetEnumerator();
			e.MoveNext();
			IConnect item=(IConnect)e.Current;
			while(e.MoveNext())
			{
				item=(IConnect)e.Current;
				item.ResetOutPointsForth(inPointF3D_);
			}
		}

		/// <summary>
		/// Asks the first entry of `paths` for its back neighbour and each later entry for its
		/// forth neighbour. A result counts only when the call replaced `elements[0]` with a
		/// different object. The caller's array is then replaced by `tmpArr`, sized `paths.Length -
		/// 1`.
		/// </summary>
		public override void backNeighbourhood(ref TwoBindPointElement[] elements)
		{
			TwoBindPointElement e0=elements[0];
			TwoBindPointElement[] tmpArr=new TwoBindPointElement[paths.Length-1];//маловероятно больше двух элементов
			IEnumerator e=paths.GetEnumerator();
			int i=0;
			e.MoveNext();
			IConnect item=(IConnect)e.Current;
			item.backNeighbourhood(ref elements);
			if(!Object.ReferenceEquals(e0,elements[0]))
			{
				tmpArr[i]=elements[0];
				++i;
			}
			while(e.MoveNext())
			{
				item=(IConnect)e.Current;
				item.forthNeighbourhood(ref elements);
				if (!Object.ReferenceEquals(e0,elements[0]))
				{
					tmpArr[i]=elements[0];
					++i;
				}
			}
			elements=tmpArr;
		}

		/// <summary>
		/// Both directions return the same collected set of neighbours.
		/// </summary>
		public override void forthNeighbourhood(ref TwoBindPointElement[] elements)
		{
			backNeighbourhood(ref elements);
		}

		/// <summary>
		/// The back direction comes from `backPath` and the forth direction from `paths[1]`, so
		/// both need their neighbours connected before use.
		/// </summary>
		public override Dir3D  backDir3D
		{
			get{return  backPath.backDir3D;}
		}

		public override Dir3D forthDir3D
		{
			get{return paths[1].forthDir3D;}
		}

		/// <summary>
		/// Maps a parameter name to a getter delegate. Unknown names go to the base class; if it
		/// doesn't know them either, `dg` lists the allowed parameters and false is returned.
		/// </summary>
		public override bool GetParam(string name, out object dg)
		{
			switch (name)
			{
				case "Q" : dg=new dgGetParam(GetL);
                    break;
                case "TurnIsG":
                    dg = new dgGetParam(TurnIsG);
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
        /// Density is read from the side that `Twist.GetParam` treats as the start of the air flow:
        /// the back element for an inflate system, the forth element for a suck system. Any other
        /// system type throws.
        /// </summary>
        public override object GetRo()
        {
            switch (SVent.selectedSystemType)
            {
                case SystemType.InflateSystem:
                    return backTwoBind.ro;
                case SystemType.SuckSystem:
                    return forthTwoBind.ro;
                default:
                    throw new ExProgrammer("Не обработан неопознанный тип системы.");
            }
        }

        /// <summary>
        /// Temperature uses the same side choice as `GetRo`.
        /// </summary>
        public override object GetT()
        {
            switch (SVent.selectedSystemType)
            {
                case SystemType.InflateSystem:
                    return backTwoBind.t;
                case SystemType.SuckSystem:
                    return forthTwoBind.t;
                default:
                    throw new ExProgrammer("Не обработан неопознанный тип системы.");
            }
        }

        public override object GetAllowedParameters()
        {
            return
                "Q:[м3/ч]расход воздуха на участке\n" +
                "TurnIsG:истина, если отвод горизонтальный\n" +
                base.GetAllowedParameters();
        }
        
        /// <summary>
        /// True when the back direction, the forth direction and the Z axis are not coplanar. A
        /// straight knot, with equal back and forth directions, always gives false.
        /// </summary>
        public virtual object TurnIsG()
        {
            return !Direction.Complanar(new Dir3D[] { backDir3D, forthDir3D, new Dir3D(PoluOs.pZ) });
        }

        /// <summary>
        /// Flow Q is taken from the back element for either system type.
        /// </summary>
        public virtual object GetL()
        {
			return backTwoBind.q;
        }
       
        /// <summary>
        /// Does work only for pass -99 and otherwise returns false at once. For each outgoing
        /// segment marked `IsTypoRazmer`, it refreshes the size list for the knot at the far end of
        /// the segment's path. It then takes the first listed size, keeping the segment's round or
        /// rectangular shape, that `AllowCutOut` accepts as is or with B and H swapped. Afterwards
        /// every outgoing path is balanced with the same pass, and true is returned.
        /// </summary>
        protected bool IsPreBalance(int pass,bool MostFraught,ref GuiltyKnot guiltyKnot)
        {
            if (pass == -99)
            {
                bool allSet=float.IsNaN(getZ(backTwoBind));
                for (int i = 1; i <= paths.Length - 1; i++)
                {
                    if (paths[i].forthTwoBind.IsTypoRazmer)
                    {
                        Segment seg = paths[i].forthTwoBind as Segment;
                        CutOut cO;
                        Knot refKnot = seg.pathP.forthMK;
                        Chief.Instance.materialsHolder.UpdDBHListForMaterial4(refKnot.KnotDB, refKnot.DBHConnectID);
                        bool found = false;
                        foreach (DataRow rw in Chief.Instance.materialsHolder.GetD_Or_BH(seg.materialID,seg.cutOut.isCircle))
                        {
                            uint D = 0;
                            uint B = 0;
                            uint H = 0;
                            if (seg.cutOut.isCircle)
                            {
                                D = (uint)rw["D"];
                                cO = new CutOut(0, 0, D, true);
                            }
                            else
                            {
                                B = (uint)rw["B"];
                                H = (uint)rw["H"];
                                cO = new CutOut(B, H, 0, false);
                            }
                            if (AllowCutOut(cO, seg.SwapBxH, seg.dir3D))
                            {
                                seg.cutOut = cO;
                                found = true;
                                break;
                            }
                            // Second try with B and H swapped. The section is stored as it
                            // fitted, turned.
                            cO.SwapBxH();
                            if (AllowCutOut(cO, seg.SwapBxH, seg.dir3D))
                            {
                                seg.cutOut = cO;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                            allSet = true;
                    }
                    if (float.IsNaN(getZ(paths[i].forthTwoBind)))
                        allSet = true;
                }
                for (int i = 1; i <= paths.Length - 1; i++)
                    paths[i].Balance(pass, MostFraught, ref guiltyKnot);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Searches `CutOutCombination` from index 0 for the first combination whose outgoing
        /// sections fit and let every outgoing path balance. A rectangular section that fails gets
        /// one retry turned (B and H swapped) through `flagMetric` and a jump to `labelWhile`. A
        /// section that fails for good removes later combinations using it. A fully working
        /// combination triggers recursive `Balance` calls downstream, and the winner is stored in
        /// `CutOutCombinationPos[pass]` with true returned. When the list runs out, false is
        /// returned.
        /// </summary>
        protected bool Balance2(int pass,bool MostFraught,ref GuiltyKnot guiltyKnot, ref int savePresentCount, ref bool isGuilty, ref CutOut[] cutOuts)
        {
			ZENNEFEN.SVent.AffectElement2 AffectElement=new ZENNEFEN.SVent.AffectElement2(ZENNEFEN.SVent.invokeSegment);
            // The progress stack gets a "segment number/remaining count" entry that each loop step
            // replaces and that is popped on both exits, so pushes and pops stay balanced.
            CommonUse.MyConfig.stackVariantCount.Push(backTwoBind.number + "/" + this.CutOutCombination.Count);
            ZENNEFEN.CtrlUser.Instance.RaiseCountVariantsChanging(false);
            int[] errorsCount = new int[]{0,0,0};
            int forbiddenPos = -1;
            // `ForbiddenF` is created on the first call and kept, so combinations recorded as
            // unusable stay known to `FindForbiddenF` in later calls.
            if (ForbiddenF == null)
                ForbiddenF = new ArrayList(this.CutOutCombination.Count);

            // `p` is advanced inside the body: by p++ after a failed try, or not at all when the
            // combination at `p` has been removed from the list.
            for (int p = 0; p < this.CutOutCombination.Count; ) 
            {
                CommonUse.MyConfig.stackVariantCount.Pop();
                CommonUse.MyConfig.stackVariantCount.Push(backTwoBind.number + "/" + (this.CutOutCombination.Count - p));
                ZENNEFEN.CtrlUser.Instance.RaiseCountVariantsChanging(false);
                bool flagAllSucces=false;
                // Slots are indexed by output number j from 1, and slot 0 stays unused.
                // `flagSucces` marks outputs already balanced for this combination; `flagMetric`
                // is cleared once a rectangular section should be tried turned.
                bool[] flagSucces = new bool[]
                {
                    false,
                    false,
                    false
                };
                bool[] flagMetric = new bool[]
                {
                    true,
                    true,
                    true
                };
// `labelWhile` restarts the attempt on the same combination `p`; the body always ends in break, so
// the while serves only as the jump target.
labelWhile:
                while(true)
                {
                    //Выбрали сечения на выходах.
                    cutOuts = (CutOut[])CutOutCombination[p];
                    flagAllSucces = false;
                    Boolean isForbidden = false;
                    for (int j = 1; j <= paths.Length - 1; j++)
                    {
                        if (!flagSucces[j])
                        {
                            // The combination array is changed in place, so the turned section
                            // stays in `CutOutCombination` for later attempts and for the stored
                            // winner.
                            if (!flagMetric[j])
                            {
                                ((CutOut[])this.CutOutCombination[p])[j].SwapBxH();
                                cutOuts = (CutOut[])this.CutOutCombination[p];
                            }
                            //спереди участок
                            if (flagMetric[j])
                            {
                                // Slot 0 gets the current incoming section before the lookup, so
                                // forbidden entries are matched together with the section feeding
                                // this knot.
                                cutOuts[0] = backTwoBind.cutOut;
                                forbiddenPos = this.FindForbiddenF(cutOuts, out isForbidden);
                                if (isForbidden)
                                {
                                    goto lFinish;
                                }
                            }
                            Segment s = paths[j].forthTwoBind as Segment;
                            object p1 = new ListDictionary(); // Расчет фактических диаметров в заложенный массив числа
                            ListDictionary lD1 = p1 as ListDictionary;
                            lD1["CutOut"] = cutOuts[j];
                            lD1["Succes"] = true;
                            // The `AffectCutOut2` handler applies the section along the outgoing
                            // segment; its verdict is read back from `lD1["Succes"]` below.
                            s.DoUntilEndOfCutOut(false, "AffectCutOut2", AffectElement, ref p1);
                            ZENNEFEN.CtrlUser.Instance.RaiseCountVariantsChanging(false);
                            CommonUse.MyConfig.ApplicationDoEvents();

                            // The applied section must also fit against the incoming section. A
                            // rectangular section gets one turned retry; otherwise the combination
                            // is skipped by the p++ at `lFinish`.
                            if (!AllowCutOut(s.cutOut, s.SwapBxH, s.dir3D))
                            {
                                if (flagMetric[j] && !((CutOut[])this.CutOutCombination[p])[j].isCircle)
                                {
                                    flagMetric[j] = false;
                                    goto labelWhile;
                                }
                                goto lFinish;
                            }

                            if (!(bool)lD1["Succes"])
                            {
                                if (
                                    flagMetric[j] && !((CutOut[])CutOutCombination[p])[j].isCircle
                                    )
                                {
                                    flagMetric[j] = false;
                                    goto labelWhile;
                                }
                                // Example: with p = 3, and combinations 3 and 5 using the same
                                // failing section at j, both are removed. p-- makes p 2, and the
                                // p++ at `lFinish` brings it back to 3, which now holds the former
                                // entry 4.
                                for (int l = p; l < CutOutCombination.Count;)
                                {
                                    if (cutOuts[j] == ((CutOut[])(CutOutCombination[l]))[j])
                                        CutOutCombination.RemoveAt(l);
                                    else ++l;
                                }
                                p--;
                                goto lFinish;
                            }
                        }
                    }
                    // A combination counts as working only when `getZ` yields a number, not NaN,
                    // for the incoming element and for every outgoing element.
                    if (
                        !float.IsNaN(this.getZ(this.backTwoBind))
                        )
                    {
                        for (int j = 1; j <= paths.Length - 1; j++)
                        {
                            if (
                                float.IsNaN(this.getZ(paths[j].forthTwoBind))
                                )
                            {
                                goto lNext;
                            }
                        }
                        flagAllSucces = true;
                        goto lFinish;
                    }
// A combination with an incomplete result is recorded in `ForbiddenF`, as a copy of the array, at
// the position `FindForbiddenF` returned.
lNext:
                    ForbiddenF.Insert(forbiddenPos, (CutOut[])cutOuts.Clone());
lFinish:

                    if (flagAllSucces)//Не было ошибок
                    {
                        // The first success in this call bumps the guilty knot count and saves
                        // `PresentCount`; later successes revert to that saved count.
                        if (isGuilty)
                        {
                            isGuilty = false;
                            guiltyKnot = guiltyKnot.incCount();
                            savePresentCount = guiltyKnot.PresentCount;
                        }
                        else guiltyKnot = guiltyKnot.revert(savePresentCount);
                        bool allBalanced = true;
                        for (int jq = 1; jq <= paths.Length - 1; jq++)
                        {
                            if (!flagSucces[jq])
                            {
                                // An output whose section equals the one already stored for this
                                // pass is not balanced again.
                                if (CutOutCombinationPos[pass] == null || cutOuts[jq] != ((CutOut[])CutOutCombinationPos[pass])[jq])
                                {
                                    flagSucces[jq] = paths[jq].Balance(pass, mostFraught(pass, MostFraught, jq), ref guiltyKnot);

                                    if (!flagSucces[jq])
                                    {
                                        if (flagMetric[jq] && !((CutOut[])this.CutOutCombination[p])[jq].isCircle)
                                        {
                                            flagMetric[jq] = false;
                                            goto labelWhile;
                                        }
                                        errorsCount[jq]++;
                                        // The current combination sits at index `p` and matches
                                        // its own section, so it is removed too and `p` stays as
                                        // it is. The second operand calls `SwapBxH` on
                                        // `cutOuts[jq]` before comparing.
                                        for (int l = p; l < CutOutCombination.Count; )
                                        {
                                            if (
                                                cutOuts[jq] == ((CutOut[])(CutOutCombination[l]))[jq] ||
                                                cutOuts[jq].SwapBxH() && cutOuts[jq] == ((CutOut[])(CutOutCombination[l]))[jq]
                                                )
                                                CutOutCombination.RemoveAt(l);
                                            else ++l;
                                        }
                                        allBalanced = false;
                                        break;
                                    }
                                }
                            }
                        }
                        if (allBalanced)
                        {
                            CutOutCombinationPos[pass] = CutOutCombination[p];

                            CommonUse.MyConfig.stackVariantCount.Pop();
                            ZENNEFEN.CtrlUser.Instance.RaiseCountVariantsChanging(false);
                            return true;
                        }
                    }
                    else p++;
                    break;
                }
            }
            // When no combination worked in this call, `guiltyKnot` is refreshed from the incoming
            // element. A change of its link is reported to the user and passed on in the progress
            // event.
            bool IsDifGKnots=false;
            if (isGuilty)
            {
                object refLink=guiltyKnot.link;
                guiltyKnot=guiltyKnot.fresh(backTwoBind);
                IsDifGKnots=!object.ReferenceEquals(refLink,guiltyKnot.link);
                if (IsDifGKnots)
                {
                    ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(String.Format("Расчет не продвинулся за узел спереди участка №{0}.{1}",backTwoBind.number,backTwoBind.subNumber()));
                }
            }
            CommonUse.MyConfig.stackVariantCount.Pop();
            ZENNEFEN.CtrlUser.Instance.RaiseCountVariantsChanging(IsDifGKnots);
            return false;
        }

        /// <summary>
        /// Only ever sets "TestForGood" in `p` to false, so the caller must set it to true
        /// beforehand; outgoing entries that are not a `Segment` are skipped.
        /// </summary>
        public override void TestForGood(object p)
        {
            for (int j = 1; j < paths.Length; j++)
            {
                Segment seg = paths[j].forthTwoBind as Segment;
                if (seg != null && !AllowCutOut(seg.cutOut, seg.SwapBxH, seg.dir3D))
                    ((ListDictionary)p)["TestForGood"] = false;
            }
        }

        /// <summary>
        /// A straight continuation always fits. A turn between two round sections fits while the
        /// outgoing D is not above the incoming D. Otherwise, when both directions lie in the plane
        /// of the X and Y axes, heights are compared, with D standing in for a round side. Other
        /// turns compare widths, and `segmentSwapBxH` measures against the incoming H instead of B
        /// when the incoming section is rectangular.
        /// </summary>
        protected virtual bool AllowCutOut(CutOut segmentcutOut, bool segmentSwapBxH, Dir3D segmentdir3D)
        {
            bool isStraight = this.backTwoBind.dir3D == segmentdir3D;
            if (
                this.backTwoBind.cutOut.isCircle && segmentcutOut.isCircle != false
                )
            {
                if (isStraight)
                    return true;
                else return segmentcutOut.D <= this.backTwoBind.cutOut.D;
            }
            // Example: incoming rectangular 500×300 (B×H) and outgoing 400×250. Turning in the X-Y
            // plane compares 250 <= 300, so it fits; the same turn out of that plane without swap
            // compares 400 <= 500.
            if (isStraight)
                return true;
            else
                if (!isStraight
                    && Direction.Complanar(new Dir3D[4]
                    {
                        new Dir3D(PoluOs.pX),
                        segmentdir3D,
                        new Dir3D(PoluOs.pY),
                        this.backTwoBind.dir3D
                    })
                )
            {
                if (this.backTwoBind.cutOut.isCircle)
                    return segmentcutOut.H <= this.backTwoBind.cutOut.D;
                else
                    if (segmentcutOut.isCircle)
                        return segmentcutOut.D <= this.backTwoBind.cutOut.H;
                    else return segmentcutOut.H <= this.backTwoBind.cutOut.H;
            }
            else
            {
                if (this.backTwoBind.cutOut.isCircle)
                    return segmentcutOut.B <= this.backTwoBind.cutOut.D;
                else
                    if (segmentcutOut.isCircle)
                        return (segmentSwapBxH ? segmentcutOut.D <= this.backTwoBind.cutOut.H : segmentcutOut.D <= this.backTwoBind.cutOut.B);
                    else return (segmentSwapBxH ? segmentcutOut.B <= this.backTwoBind.cutOut.H : segmentcutOut.B <= this.backTwoBind.cutOut.B);
            }
        }

		/// <summary>
		/// Passes `MostFraught` through unchanged for every output; `pass` and `i` do not affect
		/// the result.
		/// </summary>
		private bool mostFraught(int pass,bool MostFraught, int i)
		{
			return MostFraught;
		}
	}
}
