/*
 * Represents an inlet/outlet knot that ends a chain of duct segments. It has one path slot and no
 * forward segment, reports itself as last, and throws on any attempt to connect in front of it or
 * to query behind it. dzetaShot pulls this knot's parameters from the shared knotsHolder and turns
 * either a Kmc coefficient or a ready Z into a value keyed by the back segment. Balance reruns
 * that calculation and fails when the value is NaN. GetParam exposes the back segment's section
 * and flow to scripts, AddSegment splices an intermediate knot between two segments, and
 * OutLSPElementAx0 writes a block-insertion command into a script stream.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using CommonUse;
using ZENNEFEN;
using PRESENTATION;

namespace ZENNEFEN
{
/// <summary>
/// узел входа/выхода
/// </summary>
[Serializable]
public class Gate:Knot
{
	#region конструктор
	/// <summary>
	/// Starts false in both constructors, changes only through setIsAffectNumber, and decides which
	/// knot class AddSegment creates.
	/// </summary>
	protected bool _isAffectNumber;

	/// <summary>
	/// конструктор
	/// </summary>
	public Gate(XmlTextReader xmlReader,string knotconvention):base(xmlReader,knotconvention)
	{
		// A single slot, because a gate has only a back segment and nothing in front.
		paths                           = new IConnect[1];
		_isAffectNumber                 = false;
	}

	/// <summary>
	/// конструктор
	/// </summary>
	public Gate()
	{
		paths                           = new IConnect[1];
		_isAffectNumber                 = false;
	}
	#endregion конструктор

	#region выдача XML
	/// <summary>
	/// делает результат для записи в XML файл
	/// </summary>
	/// <param name="xmlWriter">
	/// A <see cref="XmlWriter"/>
	/// </param>
	protected override void OutSpecificXML(XmlWriter xmlWriter)
	{
		// Only the back segment's flow Q is written as a gate-specific attribute. It is formatted
		// with Chief.numberFormatInfo rather than the current culture.
		xmlWriter.WriteAttributeString("Q" ,this.backTwoBind.q.ToString(Chief.numberFormatInfo));
	}
	#endregion выдача XML

	#region оригинальные Z
	public override ListDictionary dzetaShot(string KnotID, bool SetKnotID)
	{
		Iteration = 0;
		// For KnotID "0" the method returns null before touching Kmc or any regulation attribute.
		if (KnotID=="0")
		{
			return null;
		}
		ListDictionary kmc;
		// A different ID gets a fresh dictionary so this knot's cached Kmc is left alone. The same
		// ID reuses Kmc and clears it in place.
		if (this.KnotID!=KnotID)
		{// другой узел
			kmc = new ListDictionary();
		}
		else
		{// тот же узел
			kmc = Kmc;
		}
		kmc.Clear();
		
		// When results are saved, the value stored under the name held in RegulatorName is wiped
		// first, so an old setting does not remain if the new fetch brings none.
		if (MyConfig.testStatusFlag(StatusFlagType.saveCalcResults))
		{
			if (this["RegulatorName"]!=null)
				this[this["RegulatorName"].ToString()] = null;
		}
		MyConfig.testStatusFlag(StatusFlagType.withoutBD);
		// The returned dictionary replaces kmc. The code below looks for either a Kmc or a Z entry
		// in it.
		kmc = Chief.Instance.knotsHolder.GetParams(kmc,this,KnotID,SetKnotID,new string[]{"Regulator","Kmc|Z","Vz","DBHConnectID","Subscript","KnotPic","Description","Specification"},"Knot");

		// разбор рассчитанной регулировки 
		if (MyConfig.testStatusFlag(StatusFlagType.saveCalcResults))
		{
			try
			{
				// A value like "A|30" sets RegulatorName to "A" and this["A"] to "30". Only the
				// first two parts are used, and a value without '|' is ignored.
				if (kmc.Contains("Regulator") && kmc["Regulator"].ToString().IndexOf("|")!=-1)
				{
					string[] regulation = kmc["Regulator"].ToString().Split('|');
					this["RegulatorName"] = regulation[0];
					this[regulation[0]] = regulation[1];
				}
			}
			catch
			{
				// A failure here is only reported as a status message, and the Z calculation still
				// runs.
				CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Регулировка узла спереди участка {0}.{1} не получилась.",this.backTwoBind.number,this.backTwoBind.subNumber()));
			}
		}

		// Z stays NaN when neither key is present or when Kmc is NaN.
		float z = float.NaN;
		if (kmc.Contains("Kmc"))
		{
			float fKmc = Convert.ToSingle(kmc["Kmc"]);
			if (!float.IsNaN(fKmc))
			{
				// Kmc is scaled by the back segment's sqrVrodiv2; for example, Kmc 0.5 with
				// sqrVrodiv2 20 gives Z = 10.
				z = fKmc*this.backTwoBind.sqrVrodiv2;
			}
		}
		else if (kmc.Contains("Z"))
		{
			z = Convert.ToSingle(kmc["Z"]);
		}
		// The result is keyed by the back segment object next to the string keys.
		// ListDictionary.Add throws if that key already exists.
		kmc.Add(this.backTwoBind,z);
		// The NaN warning is raised only while the withoutBD status flag is off.
		if (!MyConfig.testStatusFlag(StatusFlagType.withoutBD) && Single.IsNaN(z))
		{
			CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Не посчиталось потери на местные сопротивления вх/вых спереди участка {0}.{1}",this.backTwoBind.number,this.backTwoBind.subNumber()));
		}
		return kmc;
	}
	#endregion оригинальные Z

	#region функции вызываемые из скриптов
	/// <summary>
	/// запрос атрибута на сеансе вывода
	/// </summary>
	/// <param name="name">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="dg">
	/// A <see cref="dgGetParam"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/>
	/// </returns>
	public override bool GetParam(string name, out object dg)
	{
		// Each known name yields a getter bound to this gate and returns true. Q maps to GetL,
		// which returns the back segment's flow.
		switch (name)
		{
			case "DBHConnectID":
				dg = new dgGetParam(this.DBHConnectIDString);
				return true;
			case "Dekv":
				dg = new dgGetParam(this.GetDekv);
				return true;
			case "B":
				dg = new dgGetParam(this.GetB);
				return true;
			case "H":
				dg = new dgGetParam(this.GetH);
				return true;
			case "F":
				dg = new dgGetParam(this.GetF);
				return true;
			case "Q":
				dg = new dgGetParam(this.GetL);
				return true;
			case "IsBokovoy":
				dg = new dgGetParam(this.GetIsBokovoy);
				return true;
			case "IsTypoRazmer":
				dg = new dgGetParam(this.GetIsTypoRazmer);
				return true;
			default:
				// Unknown names go to the base lookup. If that also fails, the delegate is set to
				// return the allowed-parameter text, and the method returns false.
				if (!base.GetParam(name, out dg))
				{
					dg = new dgGetParam(this.GetAllowedParameters);
					return false;
				}
				else
				{
					return true;
				}
		}
	}
	
	/// <summary>
	/// вывод строки ID в БД
	/// </summary>
	/// <returns></returns>
	public virtual object DBHConnectIDString()
	{
		// A constant, so every gate of this class reports the same ID string.
		return "Singleton";
	}
	
	/// <summary>
	/// разрешённые при скриптовании параметры
	/// </summary>
	/// <returns>строка-описание</returns>
	public override object GetAllowedParameters()
	{
		return
"Dekv:[мм] эквивалентный диаметр сечения воздуховода\n" +
"B:[мм] ширина (для прямоугольных) сечения воздуховода\n" +
"H:[мм] высота (для прямоугольных) сечения воздуховода\n" +
"F:[м2] площадь сечения воздуховода\n" +
base.GetAllowedParameters();
	}
	
	public virtual object GetF()
	{
		// All section values come from the cutOut of the back segment, the only segment a gate
		// has.
		return this.backTwoBind.cutOut.Area;
	}
	
	public virtual object GetDekv()
	{
		return this.backTwoBind.cutOut.Dg();
	}
	
	public virtual object GetB()
	{
		// Asking for B or H of a round section throws, except during the FirstRunSession, when
		// cutOut's value is returned as is.
		if (this.backTwoBind.cutOut.isCircle && !MyConfig.testStatusFlag(StatusFlagType.FirstRunSession))
		{
			throw new ExCalculation("Запрос ширины B у круглого воздуховода");
		}
		return this.backTwoBind.cutOut.B;
	}
	
	public virtual object GetH()
	{
		if (this.backTwoBind.cutOut.isCircle && !MyConfig.testStatusFlag(StatusFlagType.FirstRunSession))
		{
			throw new ExCalculation("Запрос высоты H у круглого воздуховода");
		}
		return this.backTwoBind.cutOut.H;
	}
	
	public virtual object GetL()
	{
		return this.backTwoBind.q;
	}
	
	public virtual object GetIsBokovoy()
	{
		// True when the back segment's length equals 0 according to FSingle.F1EqualF2.
		return FSingle.F1EqualF2(this.backTwoBind.length, 0);
	}
	
	public virtual object GetIsTypoRazmer()
	{
		return this.backTwoBind.IsTypoRazmer;
	}
	#endregion функции вызываемые из скриптов

	#region переопределённые свойства
	public override object knotConvention()
	{
		return "Gate";
	}
	
	/// <summary>
	/// путь вперёд
	/// </summary>
	public override TwoBindPointElement forthTwoBind
	{// setter не предусматривается
		get
		{// задание аксиомы цепочки
			// Always null, because a gate has no segment in front.
			return null;
		}
	}

	public override bool isAffectNumber
	{
		get
		{
			return this._isAffectNumber;
		}
	}
	
	/// <summary>
	/// задание флага этажность
	/// </summary>
	/// <param name="newAffectNumber">
	/// A <see cref="System.Boolean"/>
	/// </param>
	public override bool setIsAffectNumber(bool newAffectNumber)
	{
		_isAffectNumber = newAffectNumber;
		return true;
	}
	#endregion переопределённые свойства

	#region переопределённые методы
	/// <summary>
	/// завершение беганья
	/// </summary>
	public override bool IsLast()
	{
		// Always true, which tells chain walks to stop at the gate.
		return true;
	}

	/// <summary>
	/// массив указателей на сегменты сзади
	/// </summary>
	/// <param name="elements">массив указателей</param>
	public override void backMKInclude(ref System.Array elements)
	{
		throw new ExProgrammer("Не должен быть вызвн этот метод.");
	}

	/// <summary>
	/// метод позволяет на этапе проведения соединений в иделологии дерева добавить
	/// к текущему сегменту (родительскому) ещё один другой дочерний сегмент.
	/// метод надо использовать только если известна изнчально будущая
	/// структура дерева, как то при составлении дерева по подсчитанным данным
	/// </summary>
	/// <param name="newSegment">
	/// A <see cref="TwoBindPointElement"/>
	/// </param>
	/// <param name="currentSegment">
	/// A <see cref="TwoBindPointElement"/>
	/// </param>
	/// <param name="newKnot">
	/// A <see cref="Knot"/>
	/// </param>
	public override bool AddSegment(TwoBindPointElement newSegment,TwoBindPointElement currentSegment,out IConnect newKnot)
	{
		// Both directions are taken at the back end of each segment and must pass
		// BaseTwist.Validate. An ExConstruction raised anywhere in the block is rethrown as
		// WrongTwist.
		Dir3D newDir = newSegment.backDir3D;
		Dir3D currentDir = currentSegment.backDir3D;
		
		try
		{
			BaseTwist.Validate(new Dir3D[] {currentDir,newDir});
			// For equal directions a Grade or Shiber is created, and for different directions a
			// Twist or Turn; isAffectNumber chooses between each pair.
			if (currentDir==newDir)
			{
				if (isAffectNumber)
				{
					newKnot = new Grade();
				}
				else
				{
					newKnot = new Shiber();
				}
			}
			else
			{
				if (isAffectNumber)
				{
					newKnot = new Twist();
				}
				else
				{
					newKnot = new Turn();
				}
			}
			// newSegment is connected to the new knot first, then the knot to currentSegment, so
			// the knot sits between them. Afterwards it receives the default ID for its kind from
			// knotsHolder.
			newKnot.CallConnectPrev(newSegment,null);
			currentSegment.CallConnectPrev(newKnot,null);
			((Knot)newKnot).resetWhoIsID(Chief.Instance.knotsHolder.getDefaultID(((Knot)newKnot).knotConvention().ToString()));
		}
		catch (ExConstruction ex)
		{
			throw SVent.NewExConstruction("WrongTwist",ex.Message);
		}
		return true;
	}
	
	/// <summary>
	/// посылка сообщения
	/// </summary>
	/// <param name="nextElement">соединяемый вышестоящий сегмент</param>
	/// <param name="oldElement">прежде соединённый сегмент</param>
	public override void CallConnectPrev(IConnect nextElement, IConnect oldElement)
	{
		throw new ExProgrammer("Узел вх/вых не может что-либо присоединить спереди.");
	}
	
	/// <summary>
	/// запрос массива указателей сегментов сзади
	/// </summary>
	/// <param name="elements">массив указателей</param>
	public override void backNeighbourhood(ref TwoBindPointElement[] elements)
	{
		throw new ExProgrammer("Не должен был быть послан запрос назад ко вх/вых, т.к. он последний в дереве");
	}
	
	/// <summary>
	/// запрос массива указателей сегментов спереди
	/// </summary>
	/// <param name="elements">массив указателей</param>
	public override void forthNeighbourhood(ref TwoBindPointElement[] elements)
	{
		// Returns an empty array, never null, since nothing lies in front of a gate.
		elements = new TwoBindPointElement[0];
	}

	/// <summary>
	/// сброс признака непереопределённого узла
	/// </summary>
	public override void Validate()
	{
		// OR followed by XOR clears the UnRedefKnot bit whatever its prior state:
		// Usual|UnRedefKnot (65) becomes 1, and Usual (1) stays 1.
		conditionType |= ConditionType.UnRedefKnot;
		conditionType ^= ConditionType.UnRedefKnot;
	}
	
	/// <summary>
	/// балансировка.
	/// </summary>
	public override bool Balance(int pass,bool MostFraught, ref GuiltyKnot guiltyKnot)
	{
		// Recomputes Z through the parameterless dzetaShot and succeeds only if a number is stored
		// for the back segment. On NaN, the back segment is recorded through guiltyKnot.fresh and
		// false is returned.
		bool zComputed = false;
		this.dzetaShot();
		if (!Single.IsNaN(this.getZ(this.backTwoBind)))
		{
			zComputed = true;
		}
		if (!zComputed)
		{
			guiltyKnot = guiltyKnot.fresh(this.backTwoBind);
			return false;
		}
		else
		{
			return true;
		}
	}
	#endregion переопределённые методы

	public override void OutLSPElementAx0(object p)
	{
		// This call runs before the type check, so it happens even when p is not a StreamWriter.
		this._OutLSPElementAx0(p);
		StreamWriter sw = p as StreamWriter;
		if (sw!=null)
		{
			TwoBindPointElement[] elements;
			// The block name prefix is s_ for a suction system and i_ otherwise.
			string blockName = SVent.selectedSystemType==SystemType.SuckSystem?"s_":"i_";

			double angle = 0;
			try
			{
				this.backTwoBind.GetBackNeighbourhood(out elements);
				// Nothing is written when the back segment has no neighbours behind it.
				if (elements.Length > 0)
				{
					#region связка последнего участка и его следующего участка свечами и позициями в массиве
					// dirs holds two leading slots for a candidate plane's axes, one slot per
					// neighbour, and a final slot for the back segment's direction. With 2
					// neighbours it has 5 entries: indices 2–3 for the neighbours and 4 for the
					// back segment.
					Dir3D[] dirs = (Dir3D[]) Array.CreateInstance(typeof(Dir3D),elements.Length+2+1);
					for (int i=2;i<dirs.Length-1;i++)
						dirs[i] = elements[i-2].dir3D;
					dirs[dirs.Length-1] = this.backTwoBind.dir3D;
					ListDictionary planes = new ListDictionary();
					planes.Add("xy_",new Dir3D[] {new Dir3D(PoluOs.pX),new Dir3D(PoluOs.pY)});
					planes.Add("xz_",new Dir3D[] {new Dir3D(PoluOs.pX),new Dir3D(PoluOs.pZ)});
					planes.Add("yz_",new Dir3D[] {new Dir3D(PoluOs.pY),new Dir3D(PoluOs.pZ)});
					// массив ключей
					string[] htKeys = new string[planes.Keys.Count];
					planes.Keys.CopyTo(htKeys,0);
					// массив массивов вариантов
					object[] htValues = new object[planes.Keys.Count];
					planes.Values.CopyTo(htValues,0);
					string surfName = "";
					// Planes are tried in insertion order xy_, xz_, yz_, and the first one for
					// which Direction.Complanar is true supplies the suffix. If none fits,
					// surfName stays empty.
					for (int j=0;j<htKeys.Length;j++)
					{
						// крутим каждый вариант для определения того, какой подходит
						for (int k=0;k<((Dir3D[])htValues[j]).Length;k++)
						{
							dirs[k] = ((Dir3D[])htValues[j])[k];
						}
						if (Direction.Complanar(dirs))
						{
							surfName = htKeys[j];
							break;
						}
					}
					// получили плоскость для развёртки
					#endregion связка последнего участка и его следующего участка свечами и позициями в массиве
					blockName += surfName;
					// Negative axes reuse the positive block name rotated by π, so a suction gate
					// in xy with nX gives s_xy_pX at angle π. For pAxono, nAxono and nonStandart
					// nothing is appended and angle stays 0.
					switch (this.backTwoBind.dir3D.poluOs)
					{// по завиткам расставить
						case PoluOs.nX:
							blockName += "pX";
							angle = Math.PI;
							break;
						case PoluOs.pX:
							blockName += "pX";
							angle = 0;
							break;
						case PoluOs.nY:
							blockName += "pY";
							angle = Math.PI;
							break;
						case PoluOs.pY:
							blockName += "pY";
							angle = 0;
							break;
						case PoluOs.nZ:
							blockName += "pZ";
							angle = Math.PI;
							break;
						case PoluOs.pZ:
							blockName += "pZ";
							angle = 0;
							break;
					}
					#region перейти на плоскости планом
					// Inserts the block at FinVertex with a zero z appended, scaled by sv-Gauge on
					// all three axes and rotated by angle. It is then put on layer sv-airway-s or
					// sv-airway-i.
					string str = string.Format(Chief.numberFormatInfo,
							"(ru-block-insert-obj \"{0}\" (append FinVertex '(0)) sv-Gauge sv-Gauge sv-Gauge {1})"+
							" (vlax-put-property (vlax-ename->vla-object (entlast)) 'Layer \"sv-airway-{2}\")",
							blockName,angle,(SVent.selectedSystemType==SystemType.SuckSystem?"s":"i")
							);
					sw.Write(str);
					#endregion перейти на плоскости планом
					#region назначить извлечение пользовательских данных для блока со второго показа видимого XData (таблицы)
					// Appends this knot's edata() to the entity just inserted, through entget and
					// entmod on the last created entity.
					str = @"  (setq lw (entget (entlast)))"+
							 string.Format(Chief.numberFormatInfo,@"(entmod (append lw {0}))",this.edata());
					sw.Write(str);
					#endregion назначить извлечение пользовательских данных для блока со второго показа видимого XData (таблицы)
				}
			}
			catch (Exception ex)
			{
				// Any failure is only reported as a status message naming the back segment, and
				// output for this knot stops at that point.
				CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Ошибка при выводе в сценарий AutoCAD узла спереди участка {0}.{1}: {2}",this.backTwoBind.number,this.backTwoBind.subNumber(),ex.Message));
			}
		}
		else
		{
			throw new ExProgrammer("Должен быть передан StreamWriter");
		}// else (sw!=null)
	}// OutLSPElementAx0
}// Gate
}// namespace
