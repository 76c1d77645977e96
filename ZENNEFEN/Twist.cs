/*
 * A concrete `BaseTwist` with one outgoing path in `paths[1]`, also reachable as `pathO`.
 * `TransformTwist` turns it into a `Grade`, `Shiber` or `Turn`, and it reports itself as
 * "PseudoTwist" when a zero-length segment ends its path. `Balance` builds candidate sections for
 * the outgoing segment on the first pass-0 call, orders them per pass and hands the search to
 * `BaseTwist.Balance2`. `dzetaShot` turns the coefficients loaded for the knot into values on the
 * two neighbouring elements. `GetParam` exposes section sizes named by start and end along the air
 * flow, whose side depends on the system type.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using CommonUse;
using PRESENTATION;
using ZENNEFEN.DataSets;

namespace ZENNEFEN
{
    [Serializable()]
    public class Twist : BaseTwist
    {
		public Twist(System.Xml.XmlTextReader xmlReader, string knotconvention)
            : base(xmlReader,knotconvention)
		{
		}

		public Twist():base()
		{
		}

        /// <summary>
        /// Gives the forth element only while `knotConvention` reports "PseudoTwist", and null
        /// otherwise.
        /// </summary>
        public override TwoBindPointElement sidelineTwoBind
        {
            get { return knotConvention().ToString() == "PseudoTwist" ? forthTwoBind : null; }
        }

		/// <summary>
		/// `paths` is still null while the base constructors run, so calls made then get "Twist".
		/// "PseudoTwist" needs the forth element to be a `Segment` whose `pathP` reports `IsLast`
		/// and whose length is exactly 0.
		/// </summary>
		public override object knotConvention()
		{
			if (paths==null) return "Twist";
            Segment seg = forthTwoBind as Segment;
            return seg != null && seg.pathP.IsLast() && seg.length == 0 ? "PseudoTwist" : "Twist";
		}

        /// <summary>
        /// Returns null for `KnotID` "0". Otherwise it loads Kmc0, Kmc1 and descriptive fields for
        /// `KnotID` into a dictionary, reusing `Kmc` when the ID is unchanged. It then adds z = kmc
        /// × `sqrVrodiv2` under each neighbouring element object as key, plus a "Z()" summary
        /// string. `Iteration` is reset to 0 on every call.
        /// </summary>
        public override ListDictionary dzetaShot(String KnotID, bool SetKnotID)
        {
            Iteration=0;
            if (KnotID=="0")
                return null;
            ListDictionary KmcDictionary;
            if (this.KnotID != KnotID)
                KmcDictionary = new ListDictionary();
            else
                KmcDictionary = Kmc;
            // The reused `Kmc` dictionary is cleared as well, so no old entries survive into the
            // result.
            KmcDictionary.Clear();
            KmcDictionary = ((ComplectsHolder)Chief.Instance.knotsHolder).GetParams(KmcDictionary, this, KnotID,
                SetKnotID, new string[] { "Kmc0", "Kmc1", "Subscript", "KnotPic", "Description", "Specification" }, "Knot");
            // Inflate applies Kmc0 to the back element and Kmc1 to the forth element; suck swaps
            // the two.
            string[] kmcKeys=new string[]{"qq","ww"};
            switch (SVent.selectedSystemType)
            {
                case SystemType.InflateSystem:
                    kmcKeys = new string[] { "Kmc0", "Kmc1" };
                    break;
                case SystemType.SuckSystem:
                    kmcKeys = new string[] { "Kmc1", "Kmc0" };
                    break;
            }
            bool kmcMissing=false;
            string sZ="";
            for (int qq=0; qq<=1; qq++)
            {

                // `Convert.ToSingle` turns a missing key (null) into 0, so only a stored NaN sets
                // `kmcMissing`.
                float kmc = Convert.ToSingle(KmcDictionary[kmcKeys[qq]]);
                if (Single.IsNaN(kmc))
                    kmcMissing=true;//не надо паниковать- у вставных заглушек или у узлов исключенных в расчет могут быть не заполнены кмс
                float z;
                // Example: kmc 0.5 and `sqrVrodiv2` 20 on the back element give z = 10, added to
                // the dictionary under that element.
                if (qq == 0)
                {
                    z = kmc * paths[qq].backTwoBind.sqrVrodiv2;
                    KmcDictionary.Add(paths[qq].backTwoBind, z);
                }
                else
                {
                    z = kmc * paths[qq].forthTwoBind.sqrVrodiv2;
                    KmcDictionary.Add(paths[qq].forthTwoBind, z);
                }
                if (z != 0)
                {
                    // Example: z = 12.34 on segment 5.1 gives "12.3(5.1)". Entries are joined with
                    // ";".
                    // Номер - того участка, на котором посчитана потеря (для qq == 0 - заднего).
                    TwoBindPointElement side = qq == 0 ? paths[qq].backTwoBind : paths[qq].forthTwoBind;
                    sZ += (sZ != "" ? ";" : "") + string.Format(CommonUse.MyConfig.numberFormatInfo,
                        "{0}({1}.{2})", z.ToString("0.0", CommonUse.MyConfig.numberFormatInfo), side.number, side.subNumber());
                }
            }
            KmcDictionary.Add("Z()", sZ);
            // The missing-coefficient warning is skipped while the PRODUCTIVE_proizv status flag
            // is set.
            if (!CommonUse.MyConfig.testStatusFlag(CommonUse.StatusFlagType.PRODUCTIVE_proizv))
                if (kmcMissing)
                        ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(String.Format("Не посчиталось КМС отвода спереди участка {0}.{1}", this.backTwoBind.number, this.backTwoBind.subNumber()));
            return KmcDictionary;
        }

        /// <summary>
        /// Alias for the outgoing slot `paths[1]`.
        /// </summary>
        protected virtual IConnect pathO
        {
            get{return paths[1];}
            set{paths[1]=value;}
        }

		/// <summary>
		/// With the same back and forth direction, the result is a `Grade` when the neighbouring
		/// segment numbers differ and a `Shiber` when they match. A real turn becomes a `Turn` only
		/// when both sides share a segment number; with different numbers, null keeps this knot as
		/// a `Twist`.
		/// </summary>
		protected override IConnect TransformTwist(Dir3D[] dirs3D)
		{
			if (dirs3D[0]==dirs3D[1])
			{
				if (backTwoBind.number != forthTwoBind.number)
					return new Grade();
				return new Shiber();
			}
			else
			{
				if (backTwoBind.number !=forthTwoBind.number)
					return null;
				return new Turn();
			}
		}

        /// <summary>
        /// The s getters read the back element and the f getters the forth element; `GetParam` maps
        /// them to the 0 and 1 names.
        /// </summary>
        public virtual object GetDekvs()
        {
            return backTwoBind.cutOut.Dg();
        }
        public virtual object GetDekvf()
        {
            return forthTwoBind.cutOut.Dg();
        }

        public virtual object GetBs()
        {
            return backTwoBind.cutOut.B;
        }

        public virtual object GetBf()
        {
            return forthTwoBind.cutOut.B;
        }

        public virtual object GetHs()
        {
            return backTwoBind.cutOut.H;
        }

        public virtual object GetHf()
        {
            return forthTwoBind.cutOut.H;
        }

        public virtual object GetFs()
        {
            return backTwoBind.cutOut.Area;
        }

        public virtual object GetFf()
        {
            return forthTwoBind.cutOut.Area;
        }

        public virtual object GetIsCircleForth()
        {
            return forthTwoBind.cutOut.isCircle;
        }

		/// <summary>
		/// Index 0 names the start and 1 the end along the air flow. For an inflate system 0 reads
		/// the back element; for any other system type 0 reads the forth element. For example, B0
		/// in a suck system returns the forth section's B.
		/// </summary>
		public override bool GetParam(string name, out object dg)
		{
			switch (name)
			{
                case "IsCircleForth":
                    dg = new dgGetParam(GetIsCircleForth);
                    break;
                case "Dekv0":
                    dg = SVent.selectedSystemType != SystemType.InflateSystem ?
                        new dgGetParam(GetDekvf) : new dgGetParam(GetDekvs);
                    break;
                case "Dekv1":
                    dg = SVent.selectedSystemType != SystemType.InflateSystem ?
                        new dgGetParam(GetDekvs) : new dgGetParam(GetDekvf);
                    break;
                case "B0":
                    dg = SVent.selectedSystemType != SystemType.InflateSystem ?
                        new dgGetParam(GetBf) : new dgGetParam(GetBs);
                    break;
                case "B1":
                    dg = SVent.selectedSystemType != SystemType.InflateSystem ?
                        new dgGetParam(GetBs) : new dgGetParam(GetBf);
                    break;
                case "H0":
                    dg = SVent.selectedSystemType != SystemType.InflateSystem ?
                        new dgGetParam(GetHf) : new dgGetParam(GetHs);
                    break;
                case "H1":
                    dg = SVent.selectedSystemType != SystemType.InflateSystem ?
                        new dgGetParam(GetHs) : new dgGetParam(GetHf);
                    break;
                case "F0":
                    dg = SVent.selectedSystemType != SystemType.InflateSystem ?
                        new dgGetParam(GetFf) : new dgGetParam(GetFs);
                    break;
                case "F1":
                    dg = SVent.selectedSystemType != SystemType.InflateSystem ?
                        new dgGetParam(GetFs) : new dgGetParam(GetFf);
                    break;
				default: if (!base.GetParam(name, out dg))
					{
						dg = new dgGetParam(GetAllowedParameters);
						return false;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// Each line has the form name:description, and the base class list is appended at the end.
		/// </summary>
		public override object GetAllowedParameters()
		{
			return
                "Dekv0:[мм] эквивалентный диаметр, начального сечения по ходу движения воздуха\n" +
                "B0:[мм] ширина (для прямоугольных)начального сечения по ходу движения воздуха\n" +
                "H0:[мм] высота (для прямоугольных)начального сечения по ходу движения воздуха\n" +
                "Dekv1:[мм] эквивалентный диаметр, конечного сечения по ходу движения воздуха\n" +
                "B1:[мм] ширина (для прямоугольных)конечного сечения по ходу движения воздуха\n" +
                "H1:[мм] высота (для прямоугольных)конечного сечения по ходу движения воздуха\n" +
                "F0:[м2] площадь начального сечения по ходу движения воздуха\n" +
                "F1:[м2] площадь конечного сечения по ходу движения воздуха\n" +
                "IsCircleForth воздуховод спереди круглый\n" +
				base.GetAllowedParameters();
		}

		/// <summary>
		/// Counts this knot, then continues numbering backward through `backPath`.
		/// </summary>
		public override void VNumerize(ref int VNumber_)
		{
			VNumber_++;
			backPath.VNumerize(ref VNumber_);
		}

		/// <summary>
		/// With a handler, `dg` is applied to this knot and the walk stops here, returning null.
		/// Without one, the call is passed on unchanged to `backPath` or `paths[1]`, depending on
		/// `Backward`.
		/// </summary>
		public override object DoUntilEndOfCutOut(bool Backward, string name,SVent.AffectElement2 dg,ref object p)
		{
			if (dg!=null)
			{
				dg(name, this,ref p);
				return null;
			}
			if (Backward)
				return backPath.DoUntilEndOfCutOut(Backward, name, dg, ref p);
			else
				return paths[1].DoUntilEndOfCutOut(Backward, name, dg, ref p);
		}

        /// <summary>
        /// Always false in this class.
        /// </summary>
        protected virtual bool IsAllowIncrease
        {
            get{return false;}
        }

        /// <summary>
        /// `this.pass` makes the set-up run once per pass value. On the first pass-0 call of a
        /// fresh knot (`this.pass == -1`), one combination per candidate section is built and
        /// sorted with `CompareCutOutComb(0, 1, null)`. On the first pass-1 call with
        /// `MostFraught`, the list is re-sorted using the back flow q. Repeated calls with the same
        /// pass go straight to `Balance2` with the list as it has been pruned.
        /// </summary>
        public override bool Balance(int pass, bool MostFraught, ref GuiltyKnot guiltyKnot)
        {
            // Fresh per call: `isGuilty` starts true, so the first success in `Balance2` bumps the
            // guilty knot count.
            int savePresentCount = 0;
            bool isGuilty = true;
            CutOut[] cutOuts = null;
            if (pass == 0 &&
                this.pass!=pass)
            {
                if (this.pass == -1)
                {
                    ArrayList cutOutList;
                    // A fixed or branch-fixed forth element offers only its current section;
                    // otherwise the candidates come from `GetCutOutList`.
                    if (!paths[1].forthTwoBind.IsFixed &&
                        !paths[1].forthTwoBind.IsBranchFixed)
                        cutOutList = paths[1].forthTwoBind.GetCutOutList();
                    else cutOutList = new ArrayList(new CutOut[] { paths[1].forthTwoBind.cutOut });
                    foreach (CutOut cut in cutOutList)
                    {
                        // Each combination has one slot per path: slot 1 holds the candidate, and
                        // slot 0 is filled with the incoming section later in `Balance2`.
                        cutOuts = (CutOut[])Array.CreateInstance(typeof(CutOut), new int[] { this.paths.Length });
                        cutOuts[1] = cut;
                        this.CutOutCombination.Add(cutOuts);
                    }
                }
                this.pass = pass;
                this.CutOutCombination.Sort(new CompareCutOutComb(0, 1, null));
            }
            else if (pass == 1 &&
                this.pass != pass)
            {
                this.pass = pass;
                if (MostFraught)//первый проход во вторую сторону.
                {
                    this.CutOutCombination.Sort(new CompareCutOutComb(2, 1, new float[] { 0, backTwoBind.q }));
                }
            }
            return Balance2(pass, MostFraught, ref guiltyKnot, ref savePresentCount,ref isGuilty, ref cutOuts);
        }

    }
}
