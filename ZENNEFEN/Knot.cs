/*
 * Models a junction node in a duct network. The node is read from XML, holds one back path and
 * several forward branches, and looks up its loss coefficients (kept in Kmc) through a knots
 * holder whenever it is marked invalid. The calculation passes (setQ, SimpleCalc, Balance,
 * DoUntilEnd) step through the branches in order and keep per-pass branch pressures in PFull,
 * which Deficit reads afterwards. Changing KnotID, a flow change or an edit resets Valid, so the
 * next query fetches the coefficients again. The file also writes XML and LSP output, copies
 * nodes, and holds a comparer that orders cross-sections by area or by aspect ratio.
 */
using System;
using System.Collections.Specialized;
using System.Collections;
using System.Globalization;
using System.Xml;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using CommonUse;
using PRESENTATION;
using ZENNEFEN.DataSets;


namespace ZENNEFEN
{
	[Serializable]
	public abstract class Knot:IConnect,IGetParams
	{
		/// <summary>
		/// Backing value for Valid. ResetValid writes it directly, which skips the model-wide
		/// invalidation that the Valid setter performs.
		/// </summary>
		public bool _Valid;

		/// <summary>
		/// The id "0" means no node is defined: Kmc stays null and getParamsDic returns null.
		/// </summary>
		protected string _KnotID="0";
		protected ConditionType _conditionType=ConditionType.Usual;

		/// <summary>
		/// Количество итераций вызова данного узла. Поле сбрасывается перед каждым 
		/// вызовом процесса расчета всех узлов и участков.
		/// Используется для идентификации узла для отладчика.
		/// </summary>  
		[NonSerialized]
		protected int Iteration=0;

		/// <summary>
		/// P для перепадов давления на всех итерациях для случаев с более чем 2-мя ответвлениями
		/// </summary>
		protected float[][] PFull=null;
		/// <summary>
		/// Session key/value pairs read from the ExtraParamList XML child and served by the string
		/// indexer. resetWhoIsID clears them.
		/// </summary>
		protected ListDictionary ExtraParamList;

		public string _deb=null;
		/// <summary>
		/// Coefficient dictionary filled by dzetaShot. It is null exactly while KnotID is "0", so
		/// every reader checks it or expects a defined node.
		/// </summary>
		protected ListDictionary Kmc=null;

		/// <summary>
		/// Содержит все исходящие из данного узла участки  Массива (Segment)
		/// </summary>
		protected IConnect[] paths=null;
		/// <summary>
		/// Sorted list of cut-out combinations, searched by FindForbiddenF. It is cleared when a
		/// flow change is reported or the node id is reset.
		/// </summary>
		protected ArrayList ForbiddenF=null;
		[NonSerialized]
		protected int pass=-1;
		[NonSerialized]
		protected ArrayList CutOutCombination=null;
		[NonSerialized]
		protected object[] CutOutCombinationPos=null;

		[NonSerialized]
		protected XmlElement KnotDB_=null;

		//***********   Конструкторы   **********
		public Knot(System.Xml.XmlTextReader xmlReader, string knotconvention)
		{
			// The format info is read here, but the attribute and element parsing below does not
			// use it.
			NumberFormatInfo numberFormatInfo_=Chief.numberFormatInfo;

			#region Чтение атирибутов узла
			// Only the KnotID attribute is recognised. A non-zero id creates an empty Kmc, so
			// later reads can tell a defined node from an undefined one.
			while (xmlReader.MoveToNextAttribute())
			{
				switch (xmlReader.Name)
				{
					case "KnotID":
						_KnotID=xmlReader.Value;
						if (_KnotID!="0") Kmc=new ListDictionary();
						break;
				}
			}

			// Returns the reader from the attribute list to the Knot element, so the
			// IsEmptyElement test and the child read work on the element itself.
			xmlReader.MoveToElement();
			#endregion

			// An empty <Knot/> has no children and no closing tag, so reading on would consume the
			// following sections.
			if (xmlReader.IsEmptyElement) return;

			while (xmlReader.Read())
			{
				switch(xmlReader.NodeType)
				{
					case System.Xml.XmlNodeType.Element:
						switch(xmlReader.Name)
						{
							case "ExtraParamList": //массив ключ-значения сеанса
								if(!xmlReader.IsEmptyElement)
									ExtraParamList=SVent.ExtraParamList(xmlReader);
								break;
						}
						break;
					case XmlNodeType.EndElement:
						// Reaching the matching </Knot> ends construction normally. If the reader
						// runs out first, the exception below reports the section and line.
						if (xmlReader.Name=="Knot") return;
						break;
				}
			}
			string err="Нарушена структура считываемого файла для секции <{0}>,строка {1}";
			throw new SVException(String.Format(err,knotconvention,xmlReader.LineNumber));
		}

		public Knot()
		{}

		public abstract ListDictionary dzetaShot(string KnotID,bool SetKnotID);
		public abstract object knotConvention();
		public abstract void Validate();
		public abstract void backMKInclude(ref System.Array elements);
		public abstract bool AddSegment(TwoBindPointElement newSegment,TwoBindPointElement currentSegment,out IConnect newKnot);
		public abstract void CallConnectPrev(IConnect nextElement,IConnect oldElement);
		public abstract void backNeighbourhood(ref TwoBindPointElement[] elements);
		public abstract void forthNeighbourhood(ref TwoBindPointElement[] elements);

		public string deb
		{
			get {return _deb;}
			set {_deb=value;}
		}

		#region IConnect Members
		/// <summary>
		/// Forward segment of the first branch (paths[1]). Nodes with several branches use the same
		/// first branch here.
		/// </summary>
		public virtual TwoBindPointElement forthTwoBind
		{
			get {return paths[1].forthTwoBind;}
		}

		public virtual TwoBindPointElement sidelineTwoBind
		{
			get {return null;}
		}
		public virtual TwoBindPointElement backTwoBind
		{
			get {return backPath.backTwoBind;}
		}
		#endregion

		/// <summary>
		/// Case-insensitive substring search over the coefficient values. It returns false when Kmc
		/// is null or no value contains the text.
		/// </summary>
		public bool IsParamContainText(string txtToSearch)
		{
			if (Kmc != null)
			{
				IDictionaryEnumerator enumerator=Kmc.GetEnumerator();
				while (enumerator.MoveNext())
				{
					if (enumerator.Value.ToString().IndexOf(txtToSearch,StringComparison.OrdinalIgnoreCase)!=-1)
					{
						return true;
					}
				}
			}
			return false;
		}

		#region Properties
		public virtual bool Valid
		{
			get {return _Valid;}
			set
			{
				// Any real change of state marks the whole model invalid. Setting the same value
				// again leaves the model flag alone.
				if (value!=_Valid)
					SVent.Valid=false;
				_Valid=value;
				// Debug mode reports invalidation, naming the node by the number and sub-number of
				// the segment behind it.
				if (MyConfig.debug!=null && !value)
					CtrlUser.Instance.RaiseStatusMessageOccur(String.Format("\r\nИзменения в узле спереди участка {0}.{1}",backTwoBind.number,backTwoBind.subNumber()));
			}
		}
		public void ResetValid(ref object p)
		{
			_Valid=(bool)p;
		}

		public virtual void Stat(ref object p)
		{
			//do nothing;
		}
		public virtual string KnotID
		{
			get {return _KnotID;}
			// Applies a new id in order. It first resets the state (Kmc, extra params,
			// ForbiddenF), then reloads the coefficients with SetKnotID set. Finally it stores the
			// id as DefaultKnotID on the group of the same convention, so later nodes of that type
			// start with it.
			set
			{
				resetWhoIsID(value);
				dzetaShot(_KnotID,true);
				XmlElement ke=((ComplectsHolder)Chief.Instance.knotsHolder).root.SelectSingleNode("Group[@Type='"+knotConvention()+"']") as XmlElement;
				if (ke!=null)
					ke.SetAttribute("DefaultKnotID",_KnotID);
			}
		}

		public float Vz
		{
			get
			{
				// Query failure gives NaN, and a defined node without a Vz entry gives 0. Callers
				// can therefore tell the two cases apart.
				if(!query("Vz"))
					return Single.NaN;
				if(Kmc!=null && Kmc.Contains("Vz"))
					return Convert.ToSingle(Kmc["Vz"]);
				else
					return 0;
			}
		}
		public string DBHConnectID
		{
			get
			{
				if(!query("DBHConnectID"))
					return "";
				if(Kmc!=null && Kmc.Contains("DBHConnectID"))
					return Kmc["DBHConnectID"].ToString();
				else
					return "";
			}
		}
		/// <summary>
		/// Ensures coefficients are current before a read. When invalid, it refreshes through
		/// dzetaShot() unless the node is flagged UnRedefKnot, in which case the user is asked to
		/// confirm. Either way the node is marked valid. The result is true only if Kmc exists. A
		/// user break (SVBreakException) propagates to stop the calculation. Any other exception is
		/// shown with the where label and yields false.
		/// </summary>
		public bool query(string where)
		{
			if (!Valid)
			{
				try
				{
					if((conditionType & ConditionType.UnRedefKnot)!=0)
						CtrlUser.Instance.RaiseStatusMessageOccur("Требуется подтвердить изменения, нажав кнопку 'подтвердить'");
					else
						dzetaShot();
					Valid=true;
					if (Kmc!=null) 
						return true;
					else
						return false;
				}
				catch(SVBreakException)
				{
					throw;
				}
				catch
				{
					CtrlUser.Instance.RaiseStatusMessageOccur("Возникновение исключения "+where);
					return false;
				}
			}
			else
				return true;
		}
		public ListDictionary dzetaShot()
		{
			ListDictionary res=dzetaShot(KnotID,false);
			// The coefficients are fetched first. Then, if the user has broken the calculation
			// (Esc) or it is waiting for a knot refresh, the break flag is set and the back
			// segment is recorded before throwing. That lets the caller stop the whole calculation
			// at this knot.
			if(MyConfig.testStatusFlag(StatusFlagType.IsUserBreaking|StatusFlagType.WaitingForKnotRefresh))
			{
				MyConfig.setStatusFlag(StatusFlagType.IsAlgoBreaking);
				MyConfig.data=backTwoBind;
				throw new SVBreakException();
			}
			return res;
		}

		/// <summary>
		/// Returns NaN when the query fails, when the node is undefined, or when the stored value
		/// does not convert to a float.
		/// </summary>
		public float getZ(object key)
		{
			if(!query("getZ"))
				return Single.NaN;
			if(Kmc==null)
				return Single.NaN;
			try
			{
				return Convert.ToSingle(Kmc[key]);
			}
			catch
			{
				string s=Kmc[key].ToString();
				return Single.NaN;
			}
		}

		public string Z()
		{
			if(!query("Z()"))
				return "NaN";
			// The key is the literal string "Z()", matching the label passed to query.
			if(Kmc!=null)
				return Convert.ToString(Kmc["Z()"]);
			else
				return System.Single.NaN.ToString();
		}
		public virtual object this[string ExtraParamName]
		{
			set
			{
				// The id tag is read-only through the indexer: writes are ignored, and reads
				// return KnotID instead of an extra parameter.
				if(ExtraParamName==WhoIsIDTag)
					return;
				if(ExtraParamList==null)
					ExtraParamList=new ListDictionary();
				ExtraParamList[ExtraParamName]=value;
			}
			get
			{
				if(ExtraParamName==WhoIsIDTag)
					return KnotID;
				else if(ExtraParamList!=null && ExtraParamList.Contains(ExtraParamName))
					return ExtraParamList[ExtraParamName];
				else
					return null;
			}
		}

		public string AltWhoIsIDTag
		{
			get {return "AltKnotID";}
		}
		public string WhoIsIDTag
		{
			get {return "KnotID";}
		}

		public void resetWhoIsID(string KnotID)
		{
			this.Valid=false;
			string oldKnotID=this._KnotID;
			this._KnotID=KnotID;
			// Kmc is created only on the change from "0" to a real id and dropped on the change
			// back to "0". A change between two real ids keeps the existing dictionary, which the
			// next dzetaShot refills.
			if(oldKnotID=="0" && KnotID!="0")
				Kmc=new ListDictionary();
			else if(KnotID=="0")
				Kmc=null;

			if(ExtraParamList!=null)
				ExtraParamList.Clear();
			if(this.ForbiddenF!=null)
				this.ForbiddenF.Clear();
		}
		#endregion

		public ConditionType conditionType
		{
			get {return _conditionType;}
			set {_conditionType=value;}
		}

		public virtual bool isAffectNumber
		{
			get {return true;}
		}

		#region Run-Time Methods and properties
		/// <summary>
		/// Backward mode sums the current q of each branch's forward segment (a null branch counts
		/// 0) and sends the sum to the back path. Forward mode calls setQ on each branch, keeps the
		/// Q each one returns and adds it to Q_in, so Q leaves as the sum. For example, branches
		/// giving 0.3 and 0.5 yield Q = 0.8. In both modes a reported change invalidates the node
		/// and clears ForbiddenF.
		/// </summary>
		public virtual void setQ(bool Backward, ref float Q, ref object chgQ)
		{
			float Q_in=0;
			if (Backward)
			{
				if((bool)chgQ)
				{
					Valid=false;
					if(ForbiddenF!=null)
						ForbiddenF.Clear();
				}
				for (int i=1;i<=paths.Length-1; i++)
					Q_in+=(paths[i]!=null) ? paths[i].forthTwoBind.q : 0;
				backPath.setQ(Backward,ref Q_in,ref chgQ);
			}
			else
			{
				for (int i=1;i<=paths.Length-1; i++)
				{
					paths[i].setQ(Backward,ref Q,ref chgQ);
					if((bool)chgQ)
					{
						Valid=false;
						if(ForbiddenF!=null)
							ForbiddenF.Clear();
					}
					Q_in+=Q;
				}
				Q=Q_in;
			}
		}

		public PointF3D outPointF3D
		{
			get {return backPath.outPointF3D;}
		}

		public virtual Dir3D backDir3D
		{
			get	{return backPath.backDir3D;}
		}
		public virtual Dir3D forthDir3D
		{
			get {throw new ExProgrammer("Для данного узла невозможно получить направление сегмента спереди");}
		}

		/// <summary>
		/// ForbiddenF must be non-null and sorted with the same comparer. A negative BinarySearch
		/// result is the complement of the insertion point, so -3 becomes 2, the index where the
		/// combination would be inserted.
		/// </summary>
		public int FindForbiddenF(CutOut[] CutOuts,out bool IsFind)
		{
            int pos = ForbiddenF.BinarySearch(CutOuts, new CompareCutOutComb(4, 1));
			IsFind=pos>=0;
			pos = (pos < 0) ? ~pos : pos;
			return pos;
		}

		/// <summary>
		/// Slot 0 of paths is the back path, and slots 1 and up are the forward branches.
		/// ConnectPrev writes this slot, so paths must already be allocated.
		/// </summary>
		public IConnect backPath
		{
			get {return paths[0];}
			set {paths[0]=value;}
		}

		public virtual Knot forthMK
		{
			get {return this;}
		}
		public virtual Knot backMK
		{
			get {return this;}
		}
		#endregion

		#region IGetMethods

		/// <summary>
		/// Return ListDictionary for paramater named QueryName.
		/// </summary>
		/// <param name="QueryName">Назначение запрашиваемого параметра. Для каждого назначения свой набор параметров.</param>
		/// <returns></returns>
		public ListDictionary getParamsDic(string QueryName,string WhoIsID)
		{
			// An undefined node has no coefficient set.
			if(WhoIsID=="0")
				return null;

			switch(QueryName)
			{
				case "Knot":
					string[] KF=new string[2];
					// Builds two filter keys for the holder: one for the current flow direction
					// (Suck or Inflate) and one for entries valid in both. KnotDB_ is passed by
					// reference to the holder's lookup.
					KF[0]=(SVent.selectedSystemType==SystemType.SuckSystem ? "Suck" : "Inflate")+","+WhoIsID;
					KF[1]="Both,"+WhoIsID;
					return ((ComplectsHolder)Chief.Instance.knotsHolder).getParamsDic(
						ref DzetaQuery,ref KF,AltWhoIsIDTag,ref KnotDB_);
				default:
					return null;
			}
		}
		
		
		/// <summary>
		/// Call-back method to get specific parameters
		/// </summary>
		/// <param name="name">Имя запрашиваемого для узла метода</param>
		/// <param name="dg">Делегат на метод заказчика</param>
		/// <returns></returns>
		public virtual bool GetParam(string name, out object dg)
		{
			switch(name)
			{
				case "AllowedParameters":
					dg=new dgGetParam(this.GetAllowedParameters);
					break;
				case "Subscript":
					dg=new dgGetParam(this.SubscriptString);
					break;
				case "Description":
					dg=new dgGetParam(this.DescriptionString);
					break;
				case "Specification":
					dg=new dgGetParam(this.SpecificationString);
					break;
				case "KnotPic":
					dg=new dgGetParam(this.KnotPicString);
					break;
				case "Iteration":
					dg=new dgGetParam(this.GetIteration);
					break;
				case "NextIteration":
					dg=new dgGetParam(this.NextIteration);
					break;
				case "AltKnotID":
					dg=new dgGetParam(this.GetAltKnotID);
					break;
				case "IsCircle":
					dg=new dgGetParam(this.GetIsCircle);
					break;
				case "IsSuck":
					dg=new dgGetParam(this.GetIsSuck);
					break;
				case "IsInflate":
					dg=new dgGetParam(this.GetIsInflate);
					break;
				case "Deficit":
					dg=new dgGetParam(this.Deficit);
					break;
                case "IsRegulating":
                    dg = new dgGetParam(this.GetIsRegulating);
                    break;
                case "IsAffectNumber":
                    dg = new dgGetParam(this.GetIsAffectNumber);
                    break;
                case "Poteri":
                    dg = new dgGetParam(this.GetPoteri);
                    break;
                case "Regulator":
                    dg = new dgGetParam(this.GetRegulator);
                    break;
                case "Vz":
                    dg = new dgGetParam(this.GetVz);
                    break;
                case "ro":
                    dg = new dgGetParam(this.GetRo);
                    break;
                case "t":
                    dg = new dgGetParam(this.GetT);
                    break;
                case "DBHstring":
                    dg = new dgGetParam(this.GetDBH);
			        break;
				// An unknown name still returns the AllowedParameters delegate, with false, so a
				// caller can show the list of valid names.
				default:
					dg=new dgGetParam(this.GetAllowedParameters);
					return false;
			}
			return true;
		}
		

        public virtual object GetDBH()
        {
            // Round ducts give their diameter, and rectangular ones give "BxH", for example
            // "400x200".
            if (backTwoBind.cutOut.isCircle)
                return backTwoBind.cutOut.D.ToString();
            else
                return String.Format("{0}x{1}", backTwoBind.cutOut.B, backTwoBind.cutOut.H);
        }
        public virtual object GetRegulator()
        {
            return "";
        }

        public virtual object GetPoteri()
        {
            return this["Poteri"];
        }

        public virtual object GetVz()
        {
            return backTwoBind.Vfact;
        }
        /// <summary>
        /// Walks back along the cut-out. Knot.DoUntilEndOfCutOut with a null delegate puts the
        /// reached node into p, and the returned segment is the branch the walk came through. Using
        /// the last balance pass, p0 is that branch's pressure and p1 is the largest branch
        /// pressure not equal to p0. With PFull {0,120,80}, arriving through branch 2 gives 120-80
        /// = 40, and through branch 1 gives 80-120 = -40. The result is null when the walk finds no
        /// node and segment.
        /// </summary>
        public virtual object Deficit()
		{
			object p=null;
			object final= backTwoBind.DoUntilEndOfCutOut(true,"",null,ref p);
			Knot TerminalK=p as Knot;
			Segment TerminalS=final as Segment;
			float p0=0;
			float p1=0;

			int passID=SVent.BalancePassCount-1;
			if(TerminalK!=null && TerminalS !=null)
			{
				for(int i=1; i<=TerminalK.paths.GetUpperBound(0);i++)
				{
					if(Object.ReferenceEquals(TerminalK.paths[i],TerminalS))
					{
						p0=TerminalK.PFull[passID][i];
					}
				}
				p1=0;
				for(int i=1; i<=TerminalK.paths.GetUpperBound(0);i++)
				{
					if(p1<TerminalK.PFull[passID][i] && !FSingle.F1EqualF2(p0,TerminalK.PFull[passID][i]))
					{
						p1 = TerminalK.PFull[passID][i];
					}
				}
				return p1-p0;
			}
			return null;
		}

        public virtual object GetIsRegulating()
        {
            return MyConfig.testStatusFlag(StatusFlagType.IsRegulating);
        }
        public virtual object GetIsAffectNumber()
        {
            return isAffectNumber;
        }
        public virtual object GetAllowedParameters()
        {
            return "AllowedParameters:выдать список допустимых параметров\n" +
                "Subscript:подпись узла на чертеже (можно переопределить)\n" +
                "Iteration:номер текущей итерации\n" +
                "NextIteration:увеличить счетчик итераций\n" +
                "AltKnotID:вернуть альтернативный идентификатор\n" +
                "IsInflate:истина, если приток\n" +
                "IsRegulating:выполняется процесс регулирования\n" +
                "IsAffectNumber:допустима смена сечения (сечение решетки не совпадает с сечением прилегающего воздуховода)\n" +
                "IsSuck:истина, если вытяжка\n" +
                "IsCircle:истина, если воздуховод - круглый\n"+
                "ro:плотность среды, кг/м3\nt:температура среды, град.Цельсия\nDBHstring:строковое значение сечения воздуховода в формате D или BxH\n";
        }

        public virtual object GetRo()
		{
			return backTwoBind.ro;
		}
		public virtual object GetT()
		{
			return backTwoBind.t;
		}
		public virtual object GetIsCircle()
		{
			return backTwoBind.cutOut.isCircle;
		}
		public virtual object GetIsSuck()
		{
			return SVent.selectedSystemType==SystemType.SuckSystem;
		}
		public virtual object GetIsInflate()
		{
			return SVent.selectedSystemType==SystemType.InflateSystem;
		}

        public virtual object SubscriptString()
        {
            string filter = "Type='{0}'";
            // Takes the first GroupTable row whose Type equals this node's convention. The same
            // lookup serves SpecificationString and KnotPicString.
            DataRow[] rows = Chief.Instance.knotsHolder.GroupTable.Select(String.Format(filter, knotConvention()));
            return rows[0]["Subscript"].ToString();
        }
        public virtual object SpecificationString()
        {
            string filter = "Type='{0}'";
            DataRow[] rows = Chief.Instance.knotsHolder.GroupTable.Select(String.Format(filter, knotConvention()));
            return rows[0]["Specification"].ToString();
        }

        public virtual object DescriptionString()
		{
			return ""; 
		}
		public virtual object KnotPicString()
        {
            string filter = "Type='{0}'";
            DataRow[] rows = Chief.Instance.knotsHolder.GroupTable.Select(String.Format(filter, knotConvention()));
            return rows[0]["KnotPic"].ToString();
        }
		
		/// <summary>
		/// Увеличить счетчик итерций для данного узла
		/// </summary>
		/// <returns>Текущий номер итерации</returns>
		public virtual object NextIteration()
		{
			// Increments before returning, so the first call returns 1 after a reset to 0.
			Iteration++;
			return Iteration;
		}
		public virtual object GetIteration()
		{
			return Iteration;
		}

		/// <summary>
		/// Для метода воздуховода - функция Z()
		/// Для метода узла - вернуть ид. для запроса в dzetaShot
		/// Для решетки - ид. рамы для таблицы коэффициентов
		/// любой другой вызов - возвращения dzetaShot()
		/// </summary>
		/// <returns>По умолчанию "-1"</returns>
		public virtual object GetAltKnotID()
		{
			return "-1";
		}
		#endregion
		/// <summary>
		/// для AirConditioningNU вернет число перегородок
		/// для остальных - 0
		/// </summary>
		/// <returns>По умолчанию 0</returns>
		public virtual uint subNumber()
		{
			return 0;
		}

		/// <summary>
		/// Applies up to three delegates: dg[0] once before the branches, dg[1] before each branch,
		/// and dg[2] once after them. Between these it recurses into every branch. It returns the
		/// forward segment of the last branch visited.
		/// </summary>
		public virtual object DoUntilEnd(string[] name, SVent.AffectElement2[] dg, ref object p)
		{
			try
			{
				object final=null;

				if (dg[0]!=null)
					dg[0].Invoke(name[0],this,ref p);
				for (int i=1; i<=paths.Length-1; i++)
				{
					if(dg[1]!=null)
						dg[1].Invoke(name[1],this,ref p);

					paths[i].DoUntilEnd(name,dg,ref p);
					final=paths[i].forthTwoBind;
				}
				if(dg[2]!=null)
					dg[2].Invoke(name[2],this,ref p);

				return final;
			}
			catch (ExCalculation)
			{
				// Calculation errors pass through unchanged. ExProgrammer is rethrown with the
				// same message. Any other exception becomes an ExProgrammer that names the segment
				// behind this node.
				throw;
			}
			catch (ExProgrammer Excp)
			{
				throw new ExProgrammer(Excp.Message);
			}
			catch (Exception ex)
			{
				throw new ExProgrammer(String.Format("DoUntilEnd: {0}, узел после участка <{1}.{2}>",
					ex.Message,backTwoBind.number,backTwoBind.subNumber()));
			}
		}

		/// <summary>
		/// Reads Kmc without a null check, so this writer needs a defined node. OutXMLElement2
		/// covers undefined nodes with default attributes and also writes the extra parameters.
		/// </summary>
		public virtual void OutXMLElement(ref object p)
		{
			XmlWriter xmlWriter=p as XmlWriter;

			if (xmlWriter==null)
				throw new ExProgrammer("Должен быть передан xmlWriter");

			xmlWriter.WriteStartElement("Knot");
			xmlWriter.WriteAttributeString ("knotConvention",Convert.ToString(knotConvention()));
			xmlWriter.WriteAttributeString ("KnotID",KnotID);
			xmlWriter.WriteAttributeString ("KnotPic",Convert.ToString(Kmc["KnotPic"]));
			xmlWriter.WriteAttributeString ("Description",Convert.ToString(Kmc["Description"]));
			xmlWriter.WriteAttributeString ("Specification",Convert.ToString(Kmc["Specification"]));
			OutSpecificXML(xmlWriter);

			xmlWriter.WriteEndElement(); 
		}
		public virtual void OutXMLElement2(ref object p)
		{
			XmlTextWriter xmlWriter=p as XmlTextWriter;

			if (xmlWriter==null)
				throw new ExProgrammer("Должен быть передан xmlTextWriter");

			xmlWriter.WriteStartElement("Knot");
			xmlWriter.WriteAttributeString ("knotConvention",Convert.ToString(knotConvention()));
			xmlWriter.WriteAttributeString ("KnotID",KnotID);
			if(Kmc!=null)
			{
				xmlWriter.WriteAttributeString ("KnotPic",Convert.ToString(Kmc["KnotPic"]));
				xmlWriter.WriteAttributeString ("Description",Convert.ToString(Kmc["Description"]));
                xmlWriter.WriteAttributeString("Specification", Convert.ToString(Kmc["Specification"]));
			}
			else
			{
				xmlWriter.WriteAttributeString ("KnotPic","nopic.gif");
				xmlWriter.WriteAttributeString ("Description","узел не задан");
			}
			OutSpecificXML(xmlWriter);

			SVent.OutListDic(xmlWriter,ExtraParamList);
			xmlWriter.WriteEndElement(); 
		}

		protected virtual void OutSpecificXML(XmlWriter xmlWriter)
		{}//do noting
	

		#region IConnect Members
		/// <summary>
		/// With no delegate, the node stores itself in p. Deficit relies on this to find where a
		/// backward walk stopped. The null return ends the walk at this node.
		/// </summary>
		public virtual object DoUntilEndOfCutOut(bool Backward, string name, SVent.AffectElement2 dg, ref object p)
		{
			if(dg!=null)
				dg.Invoke(name,this,ref p);
			else
				p=this;
			return null;
		}

		public virtual void DoUntilThis(object This,string name,SVent.AffectElement2 dg,ref object p)
		{
			// Forwarded to the back path, so the search and the numbering continue from the
			// segment behind the node.
			backPath.DoUntilThis(This,name,dg,ref p);
		}

		public virtual void VNumerize(ref int VNumber_)
		{
			this.backPath.VNumerize(ref VNumber_);
		}

		#endregion

		public virtual bool setIsAffectNumber(bool newAffectNumber)
		{
            return false;
		}

		public virtual void ResetOutPointsForth(PointF3D inPointF3D_)
		{
		}

		public virtual bool IsLast()
		{
			return this.paths[1].IsLast();
		}

        #region Draw Methods

        /// <summary>
        /// Moves pointF3D by paintDir3D and builds the vector for that step. The caller's point
        /// advances even when nothing is drawn. Only in a fragment window does it draw (when
        /// graphics is given) and widen the extent to include the new end point.
        /// </summary>
        public static void drawInGroup(Graphics graphics, out AxonoVector component, ref PointF3D pointF3D, Dir3D paintDir3D, Pen pen, ref ExtenceF fragmentExtence, bool IsFragmentWindow)
        {
            PointF3D inPoint3D = pointF3D;
            pointF3D = new PointF3D(inPoint3D.x + paintDir3D.x,
                inPoint3D.y + paintDir3D.y, inPoint3D.z + paintDir3D.z);
            component = new AxonoVector(inPoint3D, pointF3D);
            if(!IsFragmentWindow)
                return;
            if (graphics != null)
                component.Draw(graphics, pen);
            if (fragmentExtence.lt.X > component.outPoint.X)
                fragmentExtence.lt.X = component.outPoint.X;
            if (fragmentExtence.lt.Y > component.outPoint.Y)
                fragmentExtence.lt.Y = component.outPoint.Y;
            if (fragmentExtence.rb.X < component.outPoint.X)
                fragmentExtence.rb.X = component.outPoint.X;
            if (fragmentExtence.rb.Y < component.outPoint.Y)
                fragmentExtence.rb.Y = component.outPoint.Y;
        }
        public virtual void DrawInGroup(Graphics graphics, ref PointF3D pointF3D, Dir3D paintDir3D, Pen pen, ref ExtenceF fragmentExtence, bool isCurrent, int first, bool IsFragmentWindow)
		{
            AxonoVector component;
            drawInGroup(graphics, out component, ref pointF3D, paintDir3D, pen, ref fragmentExtence, IsFragmentWindow);
		}


		public virtual void forthMKInclude(ref System.Array elements)
		{
			// Slot 4 of the element array holds the forward node. Here this node fills it itself.
			elements.SetValue(this,4);
		}

		#endregion

		public void ConnectPrev(IConnect backPath_) //backPath_ is the nextElement
		{
			backPath=backPath_;
		}

		/// <summary>
		/// Collects the pressure and resistance of each branch and returns the largest pressure
		/// with its resistance. For example, branch 1 (p=120, rl=5) and branch 2 (p=80, rl=3) give
		/// forthP=120, forthRL=5, and store PFull[pass] = {0,120,80}. A NaN from any branch makes
		/// the result NaN from then on, while rl keeps the largest value seen. Because maxP starts
		/// at 0, a branch pressure of 0 or less never becomes the result unless it is NaN.
		/// </summary>
		public void SimpleCalc(out float forthP,out float forthRL, int pass)
		{
			// PFull is allocated lazily, one row per balance pass, for a node with exactly two
			// branches. Each row is replaced at branch 2 with {0, branch-1 result, branch-2
			// pressure}.
			if(this.paths.Length==3 && this.PFull==null)
			{
				this.PFull=new float[SVent.BalancePassCount][];
				for(int i=0;i<SVent.BalancePassCount;i++)
					this.PFull[i]=new float[3];
			}
			float p;
			float rl;
			float maxP=0;
			float maxRL=0;
			bool valid=true;
			for (int i=1;i<=paths.Length-1;i++)
			{
				paths[i].SimpleCalc(out p,out rl, pass);
				if(i==2) 
					this.PFull[pass]=new float[3]{0,maxP,p};
				if(Single.IsNaN(p) || !valid)
				{
					if(rl>maxRL)
						maxRL=rl;
					maxP=Single.NaN;    
					valid=false;
				}
				else if(p > maxP)
				{
					maxP=p;
					maxRL=rl;
				}
			}
			forthP=maxP;
			forthRL=maxRL;
		}

		/// <summary>
		/// Проверка сечения участков у узла для SVent.GetSubCutOutList: узел, который сечение
		/// не принимает, ставит p["TestForGood"] = false.
		/// </summary>
		public virtual void TestForGood(object p)
		{}

		public void ResetCutOutCombination(object p)
		{
			if(KnotID=="0")
			{
				MyConfig.setStatusFlag(StatusFlagType.WaitingForKnotRefresh);
				MyConfig.data=this.backTwoBind;
				MyConfig.message="Узел не определен спереди участка "+backTwoBind.number+"."+backTwoBind.subNumber()+". Для продолжения расчета требуется задать узел.";
			}
			// Prepares a new balancing round. The pass counter goes back to -1, and the per-pass
			// positions are emptied, one slot for each balance pass. An undefined knot (id "0")
			// also sets the waiting-for-refresh flag, so the balancing stops after the reset.
			pass=-1;
			if(CutOutCombination==null)
				CutOutCombination=new ArrayList();
			else
				CutOutCombination.Clear();
			
			if(CutOutCombinationPos==null)
				CutOutCombinationPos=new object[SVent.BalancePassCount];
			else
				for(int i=0;i<CutOutCombinationPos.Length;i++)
					CutOutCombinationPos[i]=null;
		}

		public virtual void ReloadCutOutCombination(object p)
		{}

# region Make Same As

		/// <summary>
		/// Copies a sample node of the same convention. The sample is deserialized from the rewound
		/// stream with the binary formatter, because bFormat is true. Its KnotID is assigned first,
		/// since that setter clears ExtraParamList; the copied list is assigned afterwards so that
		/// it survives. A sideline's material and cut-out are copied only when both this node and
		/// the sample have a Segment sideline.
		/// </summary>
		public void MakeSameAs(object p)
		{
			bool bFormat=true;

			ListDictionary diction=p as ListDictionary;

			string sampleConvention=diction["knotconvention"].ToString();

			Segment sampleSideline=diction["sidelineTwoBind"] as Segment;

			string errMess="";

			// Makes the segment behind this node the current element before the change is applied.
			CtrlUser.Instance.RaiseInnerCurrentChanged(backTwoBind);

			if(sampleConvention==knotConvention().ToString())
			{
				Knot copiedKnot=null;

				System.IO.Stream stream=diction["Stream"] as System.IO.Stream;
				stream.Position=0;
				try
				{
					if(bFormat)
					{
						System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf=
							new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
						copiedKnot=bf.Deserialize(stream) as Knot;
					}
					else
					{
						System.Runtime.Serialization.Formatters.Soap.SoapFormatter sf = 
							new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
						copiedKnot=sf.Deserialize(stream) as Knot;
					}
				}
				catch
				{
					// A deserialization failure leaves copiedKnot null, so this node keeps its
					// state and only the message is shown.
					errMess="Ошибка сохранения/восстановления копии узла";
				}


				if(copiedKnot!=null)
				{
					KnotID=copiedKnot.KnotID;
					ExtraParamList=copiedKnot.ExtraParamList;
					Segment sideline=this.sidelineTwoBind as Segment;
					if(sideline!=null && sampleSideline!=null)
					{
						sideline.materialID=sampleSideline.materialID;
						sideline.cutOut=sampleSideline.cutOut;
					}
					errMess="";
				}
			}

			if(errMess!="")
				CtrlUser.Instance.RaiseStatusMessageOccur(errMess);

		}
		#endregion

		#region Balansing methods

		/// <summary>
		/// Passes the balancing step to each branch in order and stops at the first branch that
		/// reports false. This node itself then reports false.
		/// </summary>
		public virtual bool Balance(int pass, bool MostFraught, ref GuiltyKnot guiltyKnot)
		{
			for (int i=1;i<=paths.Length-1 ;i++)
			{
   				if(!paths[i].Balance(pass, MostFraught, ref guiltyKnot))
					break;
			}
			return false;
		}


		#endregion

		/// <summary>
		/// Writes LSP text to a StreamWriter. It starts with a comment line naming the convention.
		/// It then creates a polyline on the suck (s) or inflate (i) airway layer from the
		/// collected start and finish vertex lists, attaches the edata list, records the last
		/// finish vertex, and clears the list variables for the next node.
		/// </summary>
		public void _OutLSPElementAx0(object p)
		{
			System.IO.StreamWriter sw=p as System.IO.StreamWriter;

			if(sw!=null)
			{
				sw.Write(";Written by "+knotConvention().ToString()+"\n");

				string polyline="\""+"sv-airway-"+(SVent.selectedSystemType==SystemType.SuckSystem ? "s" : "i" )+"\"";

				string polylineFin="(if AxStartList(progn(setq AxList (append (list (car AxStartList)) AxFinList))(sv-add-lwpolyline "+polyline+" AxList)))";
				sw.Write(polylineFin);
				
				polylineFin="(if AxStartList (progn  (setq lw (entget (entlast))) (entmod (append lw edata))(sv-makebreaks breakStartList breakFinList)))";
				sw.Write(polylineFin);

				polylineFin="(if AxStartList(setq FinVertex (nth (- (vl-list-length AxFinList) 1) AxFinList)))";
				sw.Write(polylineFin);


				string polylineReset="(setq AxList nil AxStartList nil AxFinList nil breakFinList nil breakStartList nil edata nil)";
				sw.Write(polylineReset);
			}
			else
				throw new ExProgrammer("Должен быть передан StreamWriter");
		}

		/// <summary>
		/// Subscript uses "||" as a line separator and must yield at least four parts, which fill
		/// ATTR1 to ATTR4. The segment's number and sub-number are added as parent ids.
		/// </summary>
		protected string edata()
		{
			string s_Sub=Kmc["Subscript"].ToString();
			s_Sub=s_Sub.Replace("||","\n");
			string[] atrs=s_Sub.Split("\n".ToCharArray());
			NumberFormatInfo NumberFormat=Chief.numberFormatInfo;
			string s_EdataString="'((-3(\"SVent\"(1000 . \"BlockName\")(1000 . \"{0}\")(1000 . \"ATTR1\")" +
				"(1000 . \"{2}\")(1000 . \"ATTR2\")(1000 . \"{3}\")(1000 . \"ATTR3\")" +
				"(1000 . \"{4}\")(1000 . \"ATTR4\")(1000 . \"{5}\")" +
				"(1000 . \"ParentNumber\")(1000 . \"{6}\")(1000 . \"ParentsubNumber\")(1000 . \"{7}\"))))";
			return String.Format(NumberFormat,s_EdataString,"Attrs","Num",atrs[0],atrs[1],atrs[2],atrs[3],backTwoBind.number,backTwoBind.subNumber());
		}

		/// <summary>
		/// Write LSP definition for the knot for Axonometry Phases Prepare
		/// </summary>
		/// <param name="p">string for writing returned in p as string[1] containing LSP commands</param>
		public virtual void OutLSPElementAx0(object p)
		{
			this._OutLSPElementAx0(p);
		}

		/// <summary>
		/// Write LSP definition for the knot for Plan Gen Phases 
		/// generate elements for the specific defailt layer and text for next command to be written
		/// </summary>
		/// <param name="p">string for writing returned in p as string[1] containing LSP commands</param>
		public virtual void OutLSPElementPlan0(object p)
		{
			ListDictionary vp = p as ListDictionary;
			ArrayList srLSP = vp["srLSP"] as ArrayList;
			object ZFloors = vp["ZFloors"];
		}

		/// <summary>
		/// Filter template for the knot table: {0} is the flow (Suck, Inflate or Both) and {1} is
		/// the node id, as built in getParamsDic.
		/// </summary>
		protected static string DzetaQuery="Knot[(@Flow=\"{0}\") and (@KnotID=\"{1}\")]";

		#region Knot XmlElement
		public XmlElement KnotDB
		{
			get
			{
				// Loads on first read by refreshing the coefficients, which goes through
				// getParamsDic and its KnotDB_ reference parameter.
				if(KnotDB_==null)
					dzetaShot();
				return KnotDB_;
			}
			set
			{KnotDB_=value;}
		}

		#endregion

		#region minMax F

		public void ReportMinMaxF(ref object p)
		{
		}

		#endregion
	}

	#region class Compare2CutOut : IComparer
	public class Compare2CutOut : IComparer
	{
		private delegate int dgCompare(CutOut cutOutX, CutOut cutOutY);
		event dgCompare evCompare
		{
			add {compare+=value;}
			remove {compare-=value;}
		}

		Compare2CutOut.dgCompare compare;

		/// <summary>
		/// The id selects the ordering: 0 compares by area, 1 by aspect ratio. Any other id throws.
		/// </summary>
		public Compare2CutOut(int id)
		{
			switch (id)
			{
				case 0:
					compare=new Compare2CutOut.dgCompare(CompareArea);
					break;
				case 1:
					compare=new Compare2CutOut.dgCompare(CompareRelation);
					break;
				default:
					throw new ExProgrammer("Неизвестный параметр для сравнения сечений");
			}
		}
		public int Compare(Object x, Object y)
		{
			CutOut cutOutX=(CutOut)x;
			CutOut cutOutY=(CutOut)y;
			return compare(cutOutX,cutOutY);
		}

		/// <summary>
		/// сравнить сечения по площади
		/// </summary>
		/// <param name="cutOutX"></param>
		/// <param name="cutOutY"></param>
		/// <returns>1 - X>Y, 0 - X=Y, -1 - X<Y</returns>
		public int CompareArea(CutOut cutOutX, CutOut cutOutY)
		{
			// Areas equal within FSingle's tolerance count as equal, so small rounding differences
			// don't reorder sections.
			if(FSingle.F1EqualF2(cutOutX.Area,cutOutY.Area))
				return 0;
			else if (cutOutX.Area<cutOutY.Area)
				return -1;
			else
				return 1;
		}
		/// <summary>
		/// сравнить сечения по соотношению сторон
		/// </summary>
		/// <param name="cutOutX"></param>
		/// <param name="cutOutY"></param>
		/// <returns>1 - X>Y, 0 - X=Y, -1 - X<Y</returns>
		public int CompareRelation(CutOut cutOutX, CutOut cutOutY)
		{
			// A circle has no B/H ratio, so a pair with a circle falls back to area order.
			if(cutOutX.isCircle || cutOutY.isCircle)
				return CompareArea(cutOutX,cutOutY);
			try
			{
				// Compares B/H as floats. For example, 400x200 (ratio 2) against 300x300 (ratio 1)
				// returns 1.
				if(FSingle.F1EqualF2(Convert.ToSingle(cutOutX.B)/cutOutX.H,Convert.ToSingle(cutOutY.B)/cutOutY.H))
					return 0;
				else if (Convert.ToSingle(cutOutX.B)/cutOutX.H < Convert.ToSingle(cutOutY.B)/cutOutY.H)
					return -1;
				else
					return 1;
			}
			catch(DivideByZeroException)
			{
				return 0;
			}
		}
	}
	#endregion
}
