/*
 * Abstract base for a network section that sits between two connection points and carries an air
 * flow. It holds the flow, pressure and resistance values, links to the element behind (backPath)
 * and ahead (pathP), and a dictionary of extra per-section parameters. Setting the identifier, an
 * extra parameter or the added resistance clears Valid, and any change of Valid also marks the
 * whole SVent calculation invalid, so the full pressure and resistance read as NaN until the
 * calculation is valid again. Readers such as ro and t call query, which reruns dzetaShot to
 * reload Kmc before they look values up. DoUntilEnd and Balance walk forward through pathP, the
 * removal and insertion methods rewire links through Gate and Shiber knots with CallConnectPrev,
 * and UpdateProp and TestProp exchange values with a dictionary of panel controls keyed "pfk" and
 * "cb" plus a parameter name.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;

using CommonUse;
using PRESENTATION;
using ZENNEFEN.DataSets;

namespace ZENNEFEN
{
	#region TwoBindPointElement Class
	/// <summary>
	///Элемент, находящийся между двумя соединениями.
	/// </summary>
	[Serializable]
	public abstract class TwoBindPointElement : IConnect, IPresent, IGetParams
	{

		#region Класс - Fields
		/// <summary>отладка
		/// </summary>
        public string _deb=string.Empty;
		/// <summary>допустимость расчёта
		/// </summary>
        protected bool      _Valid       = false;
		/// <summary>коммуникативный коллектор
		/// </summary>
        protected ListDictionary
                            Kmc=null;
		/// <summary>Список дополнительных параметров
		/// </summary>
        protected ListDictionary
                            ExtraParamList=null;
		/// <summary>Вентиляторная ветвь
		/// </summary>
        public bool         IsBranchFixed;
		/// <summary>само давление
		/// </summary>
        protected float     _P;
		/// <summary>полное сопротивление
		/// </summary>
        protected float     _RLfull;
		/// <summary>полное давление
		/// </summary>
        protected float     _Pfull;
		/// <summary>расход
		/// </summary>
        protected float     _q;
		/// <summary>дополнительные сопротивления
		/// </summary>
        protected float     _r;
		/// <summary>фактическая скорость
		/// </summary>
        protected float     _Vfact;
		/// <summary>Квадрат относительной скорости
		/// </summary>
        protected float     _sqrVrodiv2=0;
		/// <summary>учёт расхода и площади поперечного сечения
		/// </summary>
        protected CutOut          e;
		/// <summary>номер
		/// </summary>
        protected uint _number         = 0;
		/// <summary>указатель на нижележащий элемент
		/// </summary>
        protected IConnect  _pathP     = null;
		/// <summary>указатель на вышележащий элемент
		/// </summary>
        protected IConnect  _backPath  = null;
		/// <summary>сквозной номер вентагрегата
		/// </summary>
        [ NonSerialized()]
        public int VNumber;
        /// <summary>
        /// Smallest cross-section area, the divisor in UchToCast; being skipped by serialization,
        /// it reads 0 after deserialization until set again.
        /// </summary>
        [ NonSerialized()]
        public float FMin;
        /// <summary>
        /// Largest cross-section area, the divisor in UchFromCast; like FMin it is skipped by
        /// serialization.
        /// </summary>
        [ NonSerialized()]
        public float FMax;
		/// <summary>	TwoBindPointElementDB	 </summary>
        [ NonSerialized()]
        protected XmlElement  TwoBindPointElementDB_ = null;
		#endregion

        #region Массивы символов
        /// <summary>
        /// XPath pattern with a {0} slot for an identifier, selecting a TwoBindPointElement node by
        /// its TwoBindID attribute; getParamsDic hands it by ref to the odds holder.
        /// </summary>
        protected static string DzetaQuery="TwoBindPointElement[@TwoBindID=\"{0}\"]";
        #endregion

		/// <summary>
		/// значение коэффициента местного сопротивления
		/// </summary>
		/// <returns></returns>
        public abstract ListDictionary dzetaShot(string TwoBindID,bool SetTwoBindID);

        #region abstract members
        /// <summary>
        /// Members left to derived sections; the base code relies on DrawSelf (HideSelf, ShowSelf),
        /// backDir3D (BeginRemovement), and outPointF3D with ResetOutPointsForth
        /// (ContinueRemovement, ContinueAddment).
        /// </summary>
        public abstract float P { get; }
        public abstract float Z { get; }
        public abstract float RL { get; }
        public abstract void setQ(bool Backward, ref float Q, ref Object chgQ);
        public abstract float length { get; set; }
        public abstract void DrawInGroup(Graphics graphics, ref PointF3D pointF3D, Dir3D paintDir3D, Pen pen, ref ExtenceF fragmentExtence, bool isCurrent, int first, bool IsFragmentWindow);
        public abstract PointF3D outPointF3D { get; }
        public abstract PointF3D inPointF3D { get; }
        public abstract PointF outPoint { get; }
        public abstract void DrawSelf(Graphics graphics);
        public abstract Dir3D backDir3D { get; }
        public abstract Dir3D forthDir3D { get; }
        public abstract Dir3D dir3D { get; set; }
        public abstract bool IsIntersectsWith();
        public abstract void BeginAddment(ref Dir3D dir3D, ref Segment newSegment, ref Object isInsertBefore);
        public abstract void Rotate(PoluOs poluOs);
        public abstract void ResetOutPointsForth(PointF3D inPointF3D_);
        public abstract bool IsLast();
        public abstract void SimpleCalc(out float forthP, out float forthRL, int pass);
        #endregion

		#region propertyes
        public string deb
        {
            get { return _deb; }
            set { _deb = value; }
        }
        
        /// <summary>              Valid             </summary>
		/// <value>?</value>
        public virtual bool Valid
        {
            get { return _Valid; }
            set
            {
                // Any change of the flag, to true or to false, marks the whole SVent calculation
                // invalid, which makes RLfull and Pfull return NaN; assigning the value the flag
                // already holds leaves SVent alone.
                if (value != _Valid) SVent.Valid = false;
                _Valid = value;
                // The message names the section as number.subNumber, for example 12.0 for a base
                // section, and is raised only when MyConfig.debug is set and the section becomes
                // invalid.
                if (MyConfig.debug != null && !value) CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("\r\nИзменения в параметрах участка {0}.{1}", this.number, this.subNumber()));
            }
        }
        public void ResetValid(ref Object p)
        {
            // Sets the flag directly, bypassing the Valid setter, so SVent.Valid is not touched
            // and no message is raised; p must hold a boxed bool or the cast throws.
            this._Valid = (bool)p;
        }
        /// <summary>
        /// Loads lookup data on demand: while invalid it reruns dzetaShot with the current
        /// identifier, marks the section valid and reports whether Kmc exists.
        /// </summary>
        public bool query(string where)
        {
            if (!Valid)
            {
                try
                {
                    dzetaShot(TwoBindID,false);
                    Valid = true;
                    // Valid is already true here even when Kmc is null, so a later call returns
                    // true without reloading; an exception from dzetaShot returns false and leaves
                    // the section invalid, so the next call tries again.
                    if (Kmc != null) return true;
                    return false;
                }
                catch { return false; }
            }
            return true;
        }
        public virtual string TwoBindID
        {
            get { return _TwoBindID; }
            set
            {
                // Invalidating first means even assigning the same identifier forces a reload.
                // Going from "0" to a real value creates an empty Kmc, going to "0" drops Kmc and
                // returns before any lookup, and a change between two real values keeps the
                // existing Kmc.
                Valid = false;
                string oldID = _TwoBindID;
                _TwoBindID = value;
                if (oldID == "0" && value != "0")
                    Kmc = new ListDictionary();
                else if (value == "0")
                {
                    Kmc = null;
                    return;
                }

				// Extra parameters belong to the previous identifier, so they are cleared before
				// the new lookup.
				if (ExtraParamList != null)
					ExtraParamList.Clear();

                // Loads coefficients for the new identifier with true as the second argument
                // (query passes false), then the identifier is recorded in the odds holder as the
                // default for this runtime type name.
                dzetaShot(_TwoBindID,true);

                ((ComplectsHolder)Chief.Instance.oddsHolder).setDefaultID(this.GetType().ToString(), _TwoBindID);
            }
        }
        public virtual string AltWhoIsIDTag
        {
            // Attribute name for the alternative identifier; getParamsDic hands it to the holder.
            get { return "AltTwoBindID"; }
        }
        public virtual string WhoIsIDTag
        {
            // Key under which the indexer returns TwoBindID instead of an extra parameter.
            get { return "TwoBindID"; }
        }
        /// <summary>   Альтернативный идентификатор   </summary>
        public virtual object GetAltTwoBindID()
        {
            return "-1";
        }
        /// <summary>    Входные параметры для запросов    </summary>
        /// <value></value>
        public virtual object GetAllowedParameters()
        {
            return "AllowedParameters:выдать список допустимых параметров\nAltTwoBindID:вернуть альтернативный идентификатор\nt:[град]температура воздуха на участке\nro:[кг/м3]плотность воздуха на участке\nQ:[м3/ч]расход воздуха на участке\n";
        }
        /// <summary>
        /// Returns a dgGetParam delegate rather than a value, so the value is read only when the
        /// caller invokes it; "tIn" maps to GetTIn and "Q" to GetQ.
        /// </summary>
        public virtual bool GetParam(string name, out object dg)
        {
            switch (name)
            {
                case "AllowedParameters":
                    dg = new dgGetParam(GetAllowedParameters);
                    break;
                case "AltTwoBindID":
                    dg = new dgGetParam(GetAltTwoBindID);
                    break;
                case "Q":
                    dg = new dgGetParam(GetQ);
                    break;
                case "tIn":
                    dg = new dgGetParam(GetTIn);
                    break;
                default:
                    // An unknown name still yields the AllowedParameters delegate, but the method
                    // returns false.
                    dg = new dgGetParam(GetAllowedParameters);
                    return false;
            }
            return true;
        }
        public virtual Object GetTIn()
        {
            // Fixed value for every base section; callers of the tIn delegate receive it as a
            // boxed float.
            return 21.0f;
        }
        public virtual Object GetQ()
        {
            return q;
        }
        public virtual ListDictionary getParamsDic(string QueryName, string WhoIsID)
        {
            // Identifier "0" yields no dictionary, and only the query name "TwoBindPointElement"
            // is served; any other name returns null.
            if (WhoIsID == "0") return null;
            switch (QueryName)
            {
                case "TwoBindPointElement":
                    // Both the section's identifier and the literal "Any" go to the holder as
                    // keys, with DzetaQuery, the alternative-identifier tag and the cached XML
                    // node; the node goes by ref, so the holder can assign it.
                    string[] keys = new string[] { WhoIsID, "Any" };
                    return ((ComplectsHolder)Chief.Instance.oddsHolder).getParamsDic(ref DzetaQuery, ref keys, this.AltWhoIsIDTag, ref TwoBindPointElementDB_);
            }
            return null;
        }
        /// <summary>
        /// Sets the identifier without the TwoBindID setter's work: Kmc is neither created nor
        /// dropped, no lookup runs and no default is recorded; the next query reloads because Valid
        /// is cleared.
        /// </summary>
        public virtual void resetWhoIsID(string TwoBindID)
        {
            if (ExtraParamList != null)
                ExtraParamList.Clear();
            _TwoBindID = TwoBindID;
            Valid = false;
        }
        protected string _TwoBindID = "0";

        public virtual Object this[string ExtraParamName]
        {
            get
            {
                // The identifier tag always reads TwoBindID, so that name never comes from
                // ExtraParamList; any other missing name gives null.
                if (ExtraParamName == this.WhoIsIDTag) return TwoBindID;
                if (ExtraParamList != null && ExtraParamList.Contains(ExtraParamName))
                    return ExtraParamList[ExtraParamName];
                return null;
            }
            set
            {
                // Writes to the identifier tag are ignored; only TwoBindID changes it.
                if (ExtraParamName == this.WhoIsIDTag) return;
                // The list is created on the first write, and every write, even of an equal value,
                // clears Valid.
                if (ExtraParamList == null) ExtraParamList = new ListDictionary();
                ExtraParamList[ExtraParamName] = value;
                Valid = false;
            }
        }
        protected virtual void RemoveExtraParam(string ParamToRemove)
        {
            // Without a stored extra parameter there is nothing to remove (the IsFixed setter
            // reaches it without a prior read).
            if (ExtraParamList != null) ExtraParamList.Remove(ParamToRemove);
        }
        /// <summary> неуказан
        /// </summary>
        /// <value></value>
        public bool IsFixed
        {
            get
            {
                // No entry, or a value that converts to true, means not fixed.
                object ufco = this["UnFixedCutOut"];
                if (ufco == null) return false;
                if (Convert.ToBoolean(ufco)) return false;
                return true;
            }
            // Fixing stores 0f (a float, as the panel stores it), which Convert.ToBoolean reads as
            // false, giving IsFixed true.
            set { if (value) this["UnFixedCutOut"] = 0f;else RemoveExtraParam("UnFixedCutOut"); }
        }

        /// <summary>fullRL
        /// </summary>
        /// <value> полное сопротивление участка </value>
        public virtual float RLfull
        {
            // The stored full resistance is given only while the whole SVent calculation is valid
            // or the isUndead status flag is set; otherwise NaN.
            get { if (SVent.Valid || MyConfig.testStatusFlag(StatusFlagType.isUndead)) return _RLfull; else return float.NaN; }
        }
        /// <summary>fullP
        /// </summary>
        /// <value> полное давление</value>
        public virtual float Pfull
        {
            // Same rule as RLfull, for the full pressure.
            get { if (SVent.Valid || MyConfig.testStatusFlag(StatusFlagType.isUndead)) return _Pfull; else return float.NaN; }
        }
        /// <summary>расход воздуха
        /// </summary>
        /// <value> задать расход</value>
        public virtual float q
        {
            // No setter here; Vfact, GetQ and the Uch casts read this value.
            get { return _q; }
        }
        /// <summary>дополнительные сопротивления
        /// </summary>
        /// <value></value>
        public virtual float r
        {
            get { return _r; }
            set
            {
                // Changing the added resistance invalidates the section, and through Valid the
                // whole calculation.
                Valid = false;
                _r = value;
            }
        }
        /// <summary>задать дополнительные сопротивления
        /// </summary>
        public virtual void setR(float R, IConnect self)
        {
            // Goes through the r setter, so the section and the calculation are invalidated.
            r = R;
        }

		/// <summary>фактическая скорость
		/// </summary>
		/// <value>?</value>
        public virtual float Vfact
        {
            get
            {
                // A valid section returns the cached velocity; otherwise it is recomputed from the
                // flow in m3/h over the area, e.g. q = 7200 and Area = 0.5 give 7200 / 1800 = 4.
                // Recomputing does not set Valid, so it repeats on each read until something else
                // validates the section.
                if (Valid) return _Vfact;
                try
                {
                    _Vfact = Convert.ToSingle(q / (3600 * cutOut.Area));
                }
                catch
                {
                    // An exception in the computation, such as one from a null cutOut, leaves NaN
                    // and raises a status message with the section number.
                    _Vfact = float.NaN;
                    CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Ошибка при вычислении скорости воздуха на участке {0}", this.number));
                }
                return _Vfact;
            }

        }
        /// <summary>   плотность воздуха кг/м3                       </summary>
        public virtual float ro
        {
            get
            {
                // query reloads Kmc first when the section is invalid; a failed load, a null Kmc
                // or a missing "ro" key all give NaN.
                if (!this.query("ro")) return float.NaN;
                if (Kmc != null && Kmc.Contains("ro"))
                    return Convert.ToSingle(Kmc["ro"]);
                return float.NaN;
            }
        }
        /// <summary>   температура воздуха град.Ц                    </summary>
        public virtual float t
        {
            get
            {
                // Same pattern as ro, with the "t" key.
                if (!this.query("t")) return float.NaN;
                if (Kmc != null && Kmc.Contains("t"))
                    return Convert.ToSingle(Kmc["t"]);
                return float.NaN;
            }
        }
        /// <summary>   относительная скорость в квадрате поделен на 2 </summary>
        public virtual float sqrVrodiv2
        {
            get
            {
                // Only the reload is triggered; the value is the _sqrVrodiv2 field, which starts
                // at 0 and is not assigned anywhere in this class.
                if (!this.query("sqrVrodiv2")) return float.NaN;
                return _sqrVrodiv2;
            }
        }
        /// <summary>   давление на предыдущем колене                 </summary>
        public virtual float Z0
        {
            get
            {
                // Asks backPath for its backMK knot and reads that knot's value for this section;
                // backPath must be set or the call throws.
                return backPath.backMK.getZ(this);
            }
        }
        /// <summary>   давление на следующем колене                  </summary>
        public virtual float Z4
        {
            get
            {
                // Mirror of Z0, through pathP and its forthMK knot.
                return pathP.forthMK.getZ(this);
            }
        }

        /// <summary>базовый класс для e
        /// </summary>
        /// <value> базовый класс</value>
        public virtual CutOut cutOut
        {
            get { return e; }
            // Assignments are ignored; only code writing the e field changes what this returns.
            set { }
        }
        /// <summary>   установка признака ChangeNumber - влияние на число сегментов   </summary>
        public virtual bool setIsAffectNumber(bool newAffectNumber)
        {
            // Forwarded to the knot ahead, so pathP must already be connected.
            return pathP.forthMK.setIsAffectNumber(newAffectNumber);
        }

		/// <summary>   номер-ноль, продолжения нет.   </summary>
		/// <returns></returns>
        public virtual uint subNumber()
        {
            // Base sections have no sub-number, so messages show them as number.0.
            return 0;
        }
        /// <summary>обход до указанного элемента
        /// </summary>
        /// <param name="This"> искомый элемент</param>
        /// <param name="dg"> посылка параметра</param>
        /// <param name="p">параметр</param>
        /// <returns>обход до указанного элемента</returns>
        public virtual void DoUntilThis(Object This, string name, SVent.AffectElement2 dg, ref Object p)
        {
        }
        /// <summary>
        /// Обход до конца
        /// </summary>
        /// <param name="dg">посылка параметра</param>
        /// <param name="p">параметр</param>
        /// <returns></returns>
        public virtual Object DoUntilEnd(string[] name, SVent.AffectElement2[] dg, ref Object p)
        {
            Object ret;
            try
            {
                // dg and name must each have at least three entries, any dg entry may be null. The
                // first two delegates run on this section before the walk moves on through pathP;
                // the third runs after the rest of the chain has returned, so it visits sections
                // from the far end back.
                if (dg[0]!=null) dg[0](name[0], this, ref p);
                if (dg[1]!=null) dg[1](name[1], this, ref p);
                ret = pathP.DoUntilEnd(name, dg, ref p);
                if (dg[2] != null) dg[2](name[2], this, ref p);
                // A result from further along wins; this section is returned only when nothing
                // ahead returned a value.
                return (ret == null) ? this : ret;
            }
            catch (ExProgrammer ex)
            {
                // An ExProgrammer from further along keeps its message without this section being
                // added, so the message names only the section where the original error was
                // wrapped.
                throw new ExProgrammer(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception, including a null pathP at the end of a base-class chain or
                // short dg/name arrays, becomes an ExProgrammer naming this section.
                throw new ExProgrammer(string.Format("DoUntilEnd: {0}, участок <{1}.{2}>", ex.Message, this.number, this.subNumber()));
            }
        }
        /// <summary>   Обход до конца сечения   </summary>
        /// <param name="dg">посылка параметра</param>
        /// <param name="p">параметр</param>
        /// <returns></returns>
        public virtual Object DoUntilEndOfCutOut(Boolean Backward, string name, SVent.AffectElement2 dg, ref Object p)
        {
            // The base class ends the walk at itself and leaves p unchanged.
            return this;
        }
        #region Change Condition
        /// <summary>
        /// Flag set combined bitwise: HideSelf and ShowSelf toggle Invisible, and the PToolX
        /// methods test Selected.
        /// </summary>
        public ConditionType    conditionType
        {
            get { return _conditionType; }
            set { _conditionType = value; }
        }
        protected ConditionType _conditionType = ConditionType.Usual;
        #endregion
        #endregion

		#region метод - Constructor
        public TwoBindPointElement()
        {
        }
		#endregion


		#region IShowable members
		/// <summary>	HideSelf	 </summary>
		/// <param name="graphics"></param>
        public void HideSelf(Graphics graphics)
        {
            // Sets the Invisible bit and redraws with it in conditionType; other bits are kept.
            conditionType|=ConditionType.Invisible;
            DrawSelf(graphics);
        }
		/// <summary>	ShowSelf	 </summary>
		/// <param name="graphics"></param>
        public void ShowSelf(Graphics graphics)
        {
            // OR then XOR clears Invisible whatever its previous state: a set bit stays set then
            // clears, a clear bit is set then cleared; other bits are kept.
            conditionType |= ConditionType.Invisible;
            conditionType ^= ConditionType.Invisible;
            DrawSelf(graphics);
        }
		#endregion


		#region IConnect Members
		#region Original Methods
		/// <summary>Номер участка до расщепления на параллельные ветви
		/// </summary>
		/// <value>Номер</value>
        public uint number // номер участка  до расщепления на параллельные ветви 
        {
            get{ return _number; }
            set{ _number=value; }
        }
		/// <summary>
		/// Узел, с которым связан участок
		/// спереди
		/// </summary>
		/// <value></value>
        public virtual Knot forthMK 
        {
            // The base class returns null here, so code such as Z0 and Z4 asks the neighbouring
            // element for its knot.
            get{ return null; }
        }
		/// <summary>
		/// Узел, с которым связан участок
		/// сзади
		/// </summary>
		/// <value></value>
        public virtual Knot backMK
        {
            get{ return null; }
        }

		/// <summary>
		/// Получение соседей. Получить задний и передний соседи данного объекта
		/// </summary>
		/// <param name="neighbourhood"></param>
        public virtual void GetNeighbourhood(out TwoBindPointElement[] neighbourhood) 
        {
            TwoBindPointElement [] backNeighb;
            TwoBindPointElement [] forthNeighb;

            // The back group comes first, then the forward group; each starts as an array holding
            // only this section, which the neighbour on that side may replace through the ref
            // argument.
            GetBackNeighbourhood (out backNeighb);
            GetForthNeighbourhood (out forthNeighb);

            // Lengths add up: a back group of 2 and a forward group of 1 give 3 slots, with the
            // forward group starting at index 2.
            neighbourhood = new TwoBindPointElement [backNeighb.Length + forthNeighb.Length];

            backNeighb.CopyTo (neighbourhood, 0);
            forthNeighb.CopyTo (neighbourhood, backNeighb.Length);

        }
        /// <summary>
		/// Получить соседей, находящихся за данным объектом
		/// </summary>
		/// <param name="elements"></param>
        public virtual void GetBackNeighbourhood(out TwoBindPointElement[] elements) 
        {
            // With no backPath the group is just this section.
            elements = new TwoBindPointElement [1] {this};
            
            if (backPath != null) backPath.backNeighbourhood (ref elements);
            
        }
        /// <summary>
		/// Получить соседей, находящихся параллельно данному объекту
		/// </summary>
		/// <param name="elements"></param>
        public virtual void GetParallelNeighbourhood(out TwoBindPointElement[] elements) 
        {
            GetBackNeighbourhood (out elements);
            // The neighbour array always holds this element, so this guard does not fire here; the
            // result has one slot less, for the element behind, when there is a back path.
            if (elements.Length == 0) return;
            // With a back path the result is one slot shorter because the element behind
            // (backPath.backTwoBind) is dropped; this relies on that element occurring exactly
            // once in the group.
            TwoBindPointElement [] parallelNeighb = new TwoBindPointElement[(backPath == null)? elements.Length : elements.Length-1];
            TwoBindPointElement backElement = (backPath == null)? null : backPath.backTwoBind;
            int parInd=0;
            foreach (TwoBindPointElement backNeighb in elements)
	    	{
                // Reference comparison, so only that very object is dropped.
                if (!object.ReferenceEquals(backElement, backNeighb))
                {
                    parallelNeighb[parInd]=backNeighb;
                    ++parInd;
                }
			}
            elements = parallelNeighb;
        }
        /// <summary>
		/// Получить соседей, находящихся перед данным объектом
		/// </summary>
		/// <param name="elements"></param>
        public virtual void GetForthNeighbourhood (out TwoBindPointElement[] elements) 
        {
            elements = new TwoBindPointElement[1]{this};

            if (pathP != null) pathP.forthNeighbourhood (ref elements);

        }
        /// <summary>
		/// Получить соседей, находящихся за данным объектом
		/// </summary>
		/// <param name="elements"></param>
        public virtual void backNeighbourhood (ref TwoBindPointElement[] elements) 
        {
            // A plain section answering a neighbour query puts itself in slot 0 of the caller's
            // array and leaves its length alone.
            elements[0] = this;
        }
        /// <summary>
		/// Получить соседей, находящихся перед данным объектом
		/// </summary>
		/// <param name="elements"></param>
        public virtual void forthNeighbourhood (ref TwoBindPointElement[] elements) 
        {
            // The same answer on either side: forward queries reuse the back one.
            backNeighbourhood (ref elements);
        }

        /// <summary>
        /// Обойти элементы включённые в группу точек присоединения узла спереди
        /// </summary>
        /// <param name="elements">элементы</param>
        public virtual void forthMKInclude(ref Array elements) { }
        /// <summary>
        /// Обойти элементы включённые в группу точек присоединения узла сзади
        /// </summary>
        /// <param name="elements">элементы</param>
        public virtual void backMKInclude(ref Array elements) { }
        /// <summary>
        /// Получить выделяемую группу элементов при щелчке мыши.
        /// Эти элементы участвуют при определении каких-либо общих характеристик группы.
        /// </summary>
        /// <param name="elements">группа</param>
        public virtual void GetGroup(out Array elements)
        {
            // Five IConnect slots: the knot behind fills some through backMKInclude, the knot
            // ahead through forthMKInclude, and this section is written to the middle slot 2 last,
            // so it stays there whatever the include calls wrote. Both backPath and pathP must be
            // set.
            elements = Array.CreateInstance(typeof(IConnect),5);
            backPath.backMKInclude(ref elements);
            pathP.forthMKInclude(ref elements);
            elements.SetValue(this, 2);
        }
        /// <summary>
		/// Ссылка на следующий элемент - обязательно устанавливать при добавлении в коллекцию
		/// спереди
		/// </summary>
		/// <value>спереди</value>
        public virtual IConnect pathP 
        {
            get{ return _pathP; }
            set{ _pathP=value;}
        }
		/// <summary>
		/// Ссылка на предыдущий элемент - обязательно устанавливать при добавлении в коллекцию
		/// сзади
		/// </summary>
		/// <value>сзади</value>
        public virtual IConnect backPath
        {
            get{ return _backPath; }
            set{ _backPath=value;}
        }
        /// <summary>
		/// Представить в виде перед труба
		/// Если возвращяемое значение равно null - значит участок является каким-либо узлом
		/// </summary>
		/// <value>перед труба</value>
        public virtual TwoBindPointElement forthTwoBind  
        {
            get{ return this; }
        }
		/// <summary>
		/// Представить в виде зад труба
		/// Если возвращяемое значение равно null - значит участок является каким-либо узлом
		/// </summary>
		/// <value>зад труба</value>
        public virtual TwoBindPointElement backTwoBind  
        {
            get{ return this; }
        }
        /// <summary>
        /// Соединить с предыдущим элементом
        /// </summary>
        /// <param name="backPath_"></param>
        public void ConnectPrev(IConnect backPath_)
        {
            // Sets only this side of the link; CallConnectPrev uses it to link both sides.
            this.backPath = backPath_;
        }
        #endregion

        #region Remove-Add More Twobind's From Knot
        /// <summary>
        /// Удаление участка соединённого узлом
        /// </summary>
        /// <param name="twoBindPointElement">удаляемый двухточечный элемент</param>
        public virtual void BeginRemovement(ref TwoBindPointElement twoBindPointElement)
        {
            // The ref argument is first set to this section; ContinueRemovement later sets it to
            // the element it runs on.
            twoBindPointElement = this;

            TwoBindPointElement[] neighbourhood; GetNeighbourhood(out neighbourhood);

            #region Почка
            // More than three neighbours would leave a four-way cross junction, which is refused
            // with a WrongKnotAfterDel error.
            if (neighbourhood.Length > 3)
                throw SVent.NewExConstruction("WrongKnotAfterDel", new object[] { "не допускается создание крестовины" });
            #endregion
            #region Бросок
            // With two or three neighbours their back directions must pass BaseTwist.Validate; its
            // ExConstruction is rewrapped under the same WrongKnotAfterDel key.
            if (neighbourhood.Length > 1)
            {
                Dir3D[] dir3dCollection = new Dir3D[neighbourhood.Length];
                for (int ind = 0; ind < neighbourhood.Length; ++ind)
                    dir3dCollection[ind] = neighbourhood[ind].backDir3D;
                try { BaseTwist.Validate(dir3dCollection); }
                catch (ExConstruction ex) { throw SVent.NewExConstruction("WrongKnotAfterDel", new object[] { ex.Message }); }
            }
            #endregion
            
            // The first entry, the head of the back group, carries out the removal.
            neighbourhood[0].ContinueRemovement(ref twoBindPointElement, ref neighbourhood);
        }

        public virtual void BeginRemovementBranch(ref TwoBindPointElement twoBindPointElement)
        {
            // Branch removal skips the junction checks and passes only the back group.
            twoBindPointElement = this;

            TwoBindPointElement[] neighbourhood; GetBackNeighbourhood(out neighbourhood);
            neighbourhood[0].ContinueRemovement(ref twoBindPointElement, ref neighbourhood);
        }
        /// <summary>
        /// Продолжение удаления участка
        /// </summary>
        /// <param name="twoBindPointElement">Удаляемый участок</param>
        /// <param name="neighbourhood">Соседи участка</param>
        public virtual void ContinueRemovement(ref TwoBindPointElement twoBindPointElement, ref TwoBindPointElement[] neighbourhood)
        {
            twoBindPointElement = this;

            #region Завязаться узелком
            // A new Gate knot becomes this section's pathP, with this section as the gate's
            // backPath, cutting it off from the old forward chain before the other neighbours are
            // reattached.
            Knot intoComplect = new Gate();//создание
            twoBindPointElement.CallConnectPrev(intoComplect, null);//соединение с предыдущим участком

            // The gate takes the knots holder's default identifier for its knot convention.
            intoComplect.resetWhoIsID(((ComplectsHolder)Chief.Instance.knotsHolder).getDefaultID(intoComplect.knotConvention( ).ToString()));

            // Numbering is affected when three or more neighbours meet, or two with different
            // section numbers: numbers 4 and 4 leave it off, 4 and 5 turn it on. The flag goes to
            // the gate's forward knot through pathP.
            if (neighbourhood.Length > 2 ||
                                   neighbourhood.Length > 1 && neighbourhood[0].number != neighbourhood[1].number) 
                twoBindPointElement.setIsAffectNumber(true);
            #endregion
            #region Прицепить остальные
            Object dirInsertBefore = null;
            // Walks from the last neighbour down to index 1; slot 0 is the section this runs on
            // and stays attached.
            for (int ind = neighbourhood.Length - 1; ind > 0; --ind)
            {
                // Every other neighbour must be a Segment, or the cast throws.
                Segment newSegment = (Segment)neighbourhood[ind];
                // Each neighbour is moved to start at this section's end point before being
                // attached ahead of it.
                newSegment.ResetOutPointsForth(twoBindPointElement.outPointF3D);
                try
                {
                    // dirInsertBefore stays null, so each goes through the forward knot's
                    // AddSegment; a failure to attach one neighbour is swallowed and the loop
                    // continues with the next.
                    twoBindPointElement.ContinueAddment(ref newSegment, ref dirInsertBefore);
                }
                catch (System.Exception) { }
            }
            #endregion
        }
        /// <summary>
        /// Стыкует новый сегмент и наращивает уже стыкованную трубу
        /// </summary>
        /// <param name="newSegment"></param>
        public void ContinueAddment(ref Segment newSegment, ref Object isInsertBefore)
        {
            IConnect intoComplect;
            // Null attaches newSegment ahead through pathP's forward knot, rewrapping
            // ExConstruction as AddErrorSource with this section's number; true inserts it before
            // this section; false does nothing. A non-null value must be a boxed bool.
            if (isInsertBefore != null)
			{
                if ((bool)isInsertBefore)
                {
                    // Insertion builds the chain old back knot, newSegment, new Shiber knot, this
                    // section.
                    intoComplect = new Shiber();
                    newSegment.CallConnectPrev(intoComplect, null);
                    // backPath is read here, before the next call replaces it with the Shiber; in
                    // the other order newSegment would be hooked to the new knot instead of the
                    // old back knot.
                    backPath.backMK.CallConnectPrev(newSegment, this);
                    intoComplect.CallConnectPrev(this, null);
                    ((Knot)intoComplect).resetWhoIsID(((ComplectsHolder)Chief.Instance.knotsHolder).getDefaultID(((Knot)intoComplect).knotConvention().ToString()));
                    // This section then starts at newSegment's end point.
                    ResetOutPointsForth(newSegment.outPointF3D);
                }
            }
            else try { pathP.forthMK.AddSegment(newSegment, this, out intoComplect); }
                catch (ExConstruction ex) { throw SVent.NewExConstruction("AddErrorSource", new object[] { ex.Message + " спереди участка ",  this.number, this.subNumber() }); }
        }

        public void CallConnectPrev(IConnect nextElement, IConnect oldElement)
        {
            // Links both directions: the next element's backPath becomes this, and this section's
            // pathP becomes the next element.
            nextElement.ConnectPrev(this);
            this.pathP = nextElement;
        }
		#endregion
		#endregion


		#region методы VNumerize
        /// <summary>
        /// формирует ли участок типоразмеры для вентиляторов в списке
        /// </summary>
        public virtual bool IsTypoRazmer
        {
            get { return false; }
        }
        /// <summary>   нумерация элементов   </summary>
        public virtual void VNumerize(ref int VNumber_) { }

		#endregion

        #region методы ListDictionaryLibrary
        /// <summary>
        /// возвращает список станлартных элементов для перечня элеменов
        /// </summary>
        public virtual ArrayList GetCutOutList()
        {
            // A one-item list holding cutOut, which may be null.
            ArrayList cutOutList = new ArrayList();
            cutOutList.Add(cutOut);
            return cutOutList;
        }
        #endregion

        #region методы разлинковки
        /// <summary>
        /// Балансировка ветви, начиная с данного участка
        /// </summary>
        public virtual bool Balance(int pass, bool MostFraught, ref GuiltyKnot guiltyKnot)
        {
            // A fan branch counts as balanced and the walk stops here without touching what lies
            // ahead.
            if (IsBranchFixed) return true;
            bool result = pathP.Balance(pass, MostFraught, ref guiltyKnot);
            // The change notice for this section is raised after everything ahead has balanced, so
            // notices arrive from the far end back to the start.
            CtrlUser.Instance.RaiseInnerCurrentChanged(this);
            return result;
        }
        #endregion

        #region Методы блокировки и восстановления

        public bool IsIntersectsWith(float x0, float y0, float x1, float y1)
        {
            // Any non-zero result from SVent.V_CSclip counts as intersecting.
            return (0 == SVent.V_CSclip(x0, y0, x1, y1)) ? false : true;
        }
        /// <summary>
        /// Сброс признака обмена B и H местами
        /// </summary>
        /// <param name="p"></param>
        public virtual void ResetSwapBxH(ref Object p) { }
        #endregion

        #region FlowCast-методы PToolX
        private delegate float dgXCast();
        /// <summary>
        /// Flow in m3/h over the largest area: q = 3600 and FMax = 0.5 give 3600 / 1800 = 2. With
        /// FMax still 0 the float division gives infinity or NaN instead of throwing.
        /// </summary>
        private float UchFromCast() { return q / (3600 * FMax); }
        /// <summary>
        /// Same formula over the smallest area FMin.
        /// </summary>
        private float UchToCast () { return q / (3600 * FMin); }
        private float HBToCast  () { return MyConfig.Instance.maxHDivBBDivH; }
        private float HToCast   () { return MyConfig.Instance.maxH; }
        /// <summary>
        /// 0 for a fixed section and 1 otherwise, matching how UnFixedCutOut is read: no entry
        /// means not fixed, so the default is 1.
        /// </summary>
        private float FixedCutOutCast() { if (IsFixed) return 0; return 1; }
        #endregion
        #region PToolX UpdateProp
        public void UpdatePropSelected(ref Object p)
        {
            // Only sections carrying the Selected flag take the panel values.
            if ((conditionType & ConditionType.Selected) == ConditionType.Selected) UpdateProp(ref p);
        }
        public void UpdateProp(ref Object p)
        {
            #region Массивы
            // Pairs of parameter name and default calculator; each name is an extra-parameter key
            // and, with the "pfk" and "cb" prefixes, a control key.
            object[] pArray = 
            {
                "UchFrom",new dgXCast(UchFromCast),
                "UchTo",new dgXCast(UchToCast),
                "HBTo",new dgXCast(HBToCast),
                "HTo",new dgXCast(HToCast),
                "UnFixedCutOut",new dgXCast(FixedCutOutCast)
            };
            #endregion
            // p must be a ListDictionary; anything else leaves controls null and the first
            // Contains throws.
            ListDictionary controls = p as ListDictionary;
            // The array holds ten items, upper bound 9, so ind takes 0, 2, 4, 6, 8 and all five
            // pairs are visited even with <.
            for (int ind = pArray.GetLowerBound(0); ind < pArray.GetUpperBound(0); ind += 2)
            {
                string pno = ("pfk" + pArray[ind]);
                string cb = ("cb" + pArray[ind]);
                dgXCast xCast = pArray[ind + 1] as dgXCast;

                if (controls.Contains(cb))
                {
                    // A checked box means use the default, so any stored extra parameter is
                    // removed. Unchecked, the pfk value, which must be a boxed float, or else the
                    // calculated default is stored, which also clears Valid.
                    if ((bool)controls[cb])
                    {
                        if (this[pArray[ind].ToString()] != null)
                            RemoveExtraParam(pArray[ind].ToString());
                    }
                    else
                    {
                        if (controls.Contains(pno))
                            this[pArray[ind].ToString()] = (float)controls[pno];
                        else
                            this[pArray[ind].ToString()] = xCast();
                    }
                }
            }
        }
        #endregion
        #region PToolX TestProp
        public void TestPropSelected(ref Object p)
        {
            // Only selected sections are merged into the shared panel values.
            if ((conditionType & ConditionType.Selected) == ConditionType.Selected) TestProp(ref p);
        }
        public void TestProp(ref Object p)
        {
            #region Массивы
            // Merges this section into the panel dictionary: the first section seeds each pfk/cb
            // pair, and later ones turn any value that differs into the varies marker.
            object[] pArray =
            {
                "UchFrom",new dgXCast(UchFromCast),
                "UchTo",new dgXCast(UchToCast),
                "HBTo",new dgXCast(HBToCast),
                "HTo",new dgXCast(HToCast),
                "UnFixedCutOut",new dgXCast(FixedCutOutCast)
            };
            #endregion
            // Marker written into controls when sections disagree; entries are compared with it
            // through ToString.
            string varies = MyConfig.varies;
            ListDictionary controls = p as ListDictionary;
            for (int ind = pArray.GetLowerBound(0); ind <= pArray.GetUpperBound(0); ind += 2)
            {
                string pno = ("pfk" + pArray[ind]);
                string cb = ("cb" + pArray[ind]);
                dgXCast xCast = pArray[ind + 1] as dgXCast;
                
                // First section seen for this name: a stored value is copied with the box false,
                // otherwise the calculated default with the box true.
                if (!controls.Contains(pno))
                {
                    if (this[pArray[ind].ToString()] != null)
                    {
                        controls[pno] = this[pArray[ind].ToString()];
                        controls[cb] = false;
                    }
                    else
                    {
                        controls[pno] = xCast();
                        controls[cb] = true;
                    }
                }
                else
                {
                    float inSeg; bool cbInSeg;
                    // This section's own value and box state, worked out as in the seeding branch;
                    // a stored value must be a float for the cast.
                    if (this[pArray[ind].ToString()] != null)
                    {
                        inSeg = (float)this[pArray[ind].ToString()];
                        cbInSeg = false;
                    }
                    else
                    {
                        inSeg = xCast();
                        cbInSeg = true;
                    }

                    if (controls[pno].ToString() != varies)
                    {
                        float inPFK = (float)controls[pno];
                        // Compared with FSingle.F1EqualF2, not ==; a mismatch such as 2 against 3
                        // replaces the panel value with the marker, and later sections then skip
                        // the comparison.
                        if (!FSingle.F1EqualF2(inPFK, inSeg))
                            controls[pno] = varies;
                    }
                    // The box state is merged the same way: one section with a stored value and
                    // one without give the marker.
                    if (controls[cb].ToString() != varies)
                    {
                        bool cbInPFK = (bool)controls[cb];
                        if (cbInPFK != cbInSeg)
                            controls[cb] = varies;
                    }
                }
            }
        }
#endregion
        #region PToolX TwoBindPointElementDB property
        public XmlElement TwoBindPointElementDB
        {
            // Cached XML node that getParamsDic passes by ref to the holder; it is not serialized.
            get { return TwoBindPointElementDB_; }
            set { TwoBindPointElementDB_ = value; }
        }
        #endregion
    }
	#endregion
}
