using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Xml;
using System.Globalization;
using System.Text;
using CommonUse;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;

namespace ZENNEFEN
{
	/// <summary>
	///объект полномасштабного решения - главная цель этой статической библиотеки Business Logic
	/// </summary>	
	[Serializable]
	public class SVent
	{
        /// <summary>
        /// Signature of the per-element actions handed to DoUntilEnd and DoUntilEndOfCutOut: name
        /// is the method to call on the visited object o, and p is the argument shared by every
        /// call of one walk. invokeSegment, invokeSegmentVentilator, invokeKnot and invokeIConnect
        /// all fit it.
        /// </summary>
        public delegate void AffectElement2(string name, object o, ref object p);
        /// <summary>
        /// FirstCast, SecondCast and ThirdCast are the start, continue test and step of one for
        /// loop over an Array, so subDraw can walk a group forward or backward with the same loop
        /// body. SecondCastOrder is the continue test for an ArrayList, used by GetSubCutOutList.
        /// </summary>
        public delegate int FirstCast(Array group);
        public delegate bool SecondCast(Array group, int i);
        public delegate bool SecondCastOrder(ArrayList arrayList, int i);
        public delegate void ThirdCast(ref int i);

        /// <summary>
        /// One validity flag per side, indexed by (int)selectedSystemType. This and the other
        /// two-slot arrays in the class only work while SystemType values cast to 0 and 1.
        /// </summary>
        public static bool[] _Valid = new bool[2];

        public static bool Valid
        {
            // SimpleCalc sets this to true only after an unbroken run that started at the
            // ventilator.
            get { return _Valid[(int)selectedSystemType]; }
            set { _Valid[(int)selectedSystemType] = value; }
        }

        public System.Int32 qq
        {
            get { return 2; }
        }


        /// <summary>
        /// не сохраненсых изменений 
        /// </summary>
        [NonSerialized]
        public bool  _IsChangedForSave = false;
        /// <summary>
        /// не сохраненсых изменений 
        /// </summary>
        public bool IsChangedForSave
        {
            get { return _IsChangedForSave; }
            set
            {
                // The presentation event is raised only on an actual change, so repeated sets to
                // true during one edit produce a single notification.
                if (_IsChangedForSave != value)
                {
                    _IsChangedForSave = value;
                    PRESENTATION.CtrlPresent.Instance.RaiseChangesForSave();
                }
            }
        }

        /// <summary>
        /// отладочна переменная
        /// </summary>
        [NonSerialized]
        public static int deb = -2; 
        /// <summary>
        /// составные части для каждой из систем
        /// </summary>
        protected System.Collections.ArrayList[]  suckORinflateElements = new ArrayList[]{new ArrayList(100),new ArrayList(100)} ;

        /// <summary>
        /// данные от окна рисования необходимо только tawrgetWindow для клиппирования чертежа/ возможно лучше передавать эти данные в методы 
        /// </summary>
        public static TargetWindow targetWindow;
        /// <summary>
        /// данные от окна рисования необходимо только tawrgetWindow для клиппирования чертежа/ возможно лучше передавать эти данные в методы 
        /// </summary>
        public struct TargetWindow
        {
            /// <summary>
            /// V_CSclip uses CSxn and CSyn as the endpoint it is currently moving, and CScode
            /// classifies that point. Wxlef, Wxrig, Wybot and Wytop are the window edges that both
            /// FindSegment overloads store before testing.
            /// </summary>
            public float CSxn, CSyn;			    /* define end points of line */
			public float Wxlef,Wxrig,Wybot,Wytop;
        }
        /// <summary>
        ///  текущая система
        /// </summary>
        public static SystemType selectedSystemType;
        /// <summary>
        ///  текущая система
        /// </summary>
        public SystemType systemType
        {
            set
            {
                // The comparison makes both events fire only on a real switch, and the second one
                // reports the current element remembered for the side just selected. The export
                // and load methods assign selectedSystemType directly, so they skip both events.
                if (selectedSystemType != value)
                {
                    selectedSystemType = value;
                    CtrlUser.Instance.RaiseSVentChanged();
                    CtrlUser.Instance.RaiseCurrentChanged(_currentElement[(int)selectedSystemType] );
                }
            }
        }
        /// <summary>
        ///  вентилятор 
        /// </summary>
        public Ventilator ventilator
        {
            // This relies on the constructor putting the shared ventilator first in both lists.
            // Elements[0] is read from whichever side is selected.
            get { return (Ventilator)Elements[0]; }
        }
        /// <summary>
        /// последний выделенный узел ... юзается для распространения на все подобные вертвящиеся узлы
        /// </summary>
        [NonSerialized]
        private Knot[] _lastChoosedKnot;
        /// <summary>
        /// последний выделенный узел ... юзается для распространения на все подобные вертвящиеся узлы
        /// </summary>
        public Knot lastChoosedKnot
        {
            get
            {
                // The array is created on first use. The field is [NonSerialized] and has no
                // initializer, so it also starts out null after deserialization.
                if (_lastChoosedKnot == null)
                {
                    _lastChoosedKnot = new Knot[2];
                }
                // With nothing chosen on this side, the getter falls back to the knot ahead of the
                // current element. Callers such as Branch_CopyKnotChanged therefore see null only
                // when that knot is null too.
                if (_lastChoosedKnot[(int)selectedSystemType] != null)
                {
                    return _lastChoosedKnot[(int)selectedSystemType];
                }
                else
                    return currentElement.forthMK;        
            }
            set
            {
                if (_lastChoosedKnot == null)
                {
                    _lastChoosedKnot = new Knot[2];
                }
                // The message below reads the getter back, so assigning null announces the
                // fallback knot ahead of the current element instead.
                _lastChoosedKnot[(int)selectedSystemType] = value;
                string s = lastChoosedKnot.SpecificationString().ToString();
                PRESENTATION.CtrlPresent.Instance.RaiseChoosedKnotChanged(
                    string.Format("Скопировать {0} №{1} на все подобные узлы", s, lastChoosedKnot.KnotID));
                                
            }
        }
        /// <summary>
        /// очередь , для выделения отрезков
        /// </summary>
        [NonSerialized]
        private System.Collections.Queue[] _ToRedrawQueue;
        /// <summary>
        /// очередь , для выделения отрезков
        /// </summary>
        public  System.Collections.Queue ToRedrawQueue
        {
            get
            {
                if (_ToRedrawQueue == null)
                {
                    _ToRedrawQueue = new System.Collections.Queue[2];
                }
                // Each side gets its own queue, created lazily for the same deserialization reason
                // as _lastChoosedKnot.
                if (_ToRedrawQueue[(int)selectedSystemType] == null)
                {
                    _ToRedrawQueue[(int)selectedSystemType] = new Queue();
                }
                return _ToRedrawQueue[(int)selectedSystemType];
            }
        }
        /// <summary>
        /// текущий отрезок
        /// </summary>
        private TwoBindPointElement[] _currentElement = new TwoBindPointElement[2];
        /// <summary>
        /// текущий отрезок
        /// </summary>
        public TwoBindPointElement currentElement
        {
            get
            {
                return _currentElement[(int)selectedSystemType];
            }
            set
            {
                // This only stores the element. SelectSegment wraps it with redraw queuing, and
                // SelectSegmentAndFresh adds the change event.
                _currentElement[(int)selectedSystemType] = value;
            }
        }
        /// <summary>
        /// Фрагмент для вставки...
        /// </summary>
        [NonSerialized]
        private TwoBindPointElement branchHead_;
        /// <summary>
        /// Фрагмент для вставки...
        /// </summary>
        public TwoBindPointElement branchHead
        {
            get
            {
                // The branch is loaded lazily from the temporary file that CopyBranch writes.
                // CopyBranch and PasteBranch set branchHead_ to null first, so each paste
                // deserializes a new object graph that shares nothing with earlier pastes.
                if (branchHead_ == null)
                {
                    FileStream fs = null;
                    if (File.Exists(MyConfig.Instance.tempBranchFilename))
                    {
                        try
                        {
                            fs= System.IO.File.OpenRead(MyConfig.Instance.tempBranchFilename);
                            SoapFormatter sf = new SoapFormatter();
                            branchHead_ = sf.Deserialize(fs) as TwoBindPointElement;
                            if (branchHead_ != null)
                            {
                                // CopyBranch serializes the current element, which ReDrawCurrent
                                // had marked Current. Setting the head back to Usual keeps such
                                // flags out of the pasted copy.
                                branchHead_.conditionType = ConditionType.Usual;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // A missing or unreadable file leaves branchHead_ null. The error goes
                            // to the status line instead of propagating, and the next access reads
                            // the file again.
                            CtrlUser.Instance.RaiseStatusMessageOccur("Ошибка при считывании ветки из файла: " + ex.Message);
                        }
                        finally
                        {
                            if (fs != null)
                            {
                                fs.Close();
                            }
                        }
                    }
                }
                return branchHead_;
            }
        }
        /// <summary>
        /// список составных частей
        /// </summary>
        public ArrayList Elements
        {
            get
            {
                // The list for the selected side. Switching selectedSystemType makes every caller
                // see the other list.
                return suckORinflateElements[(int)selectedSystemType];
            }
        }        
        /// <summary>
        /// описание
        /// </summary>
        public string description = "не сохранен!";
        /// <summary>
        /// конструктор: добавляет вентилятор в обе системы
        /// </summary>
		public SVent() : base()
        {
            //вентилятор
            TwoBindPointElement twoBindPointElement = new Ventilator();
            // One Ventilator instance goes into both side lists, so a change to its cut-out or
            // direction shows on both sides.
            twoBindPointElement.TwoBindID = ((ZENNEFEN.DataSets.ComplectsHolder)PRESENTATION.Chief.Instance.oddsHolder).getDefaultID("Ventilator");
            //добавляем вентилятор - в обоих сиситемах
            selectedSystemType = SystemType.SuckSystem;
            // Filling each side requires switching the static selectedSystemType. Constructing an
            // SVent therefore leaves InflateSystem selected for the whole program, not just for
            // this instance.
            Elements.Add(twoBindPointElement);

            selectedSystemType = SystemType.InflateSystem;
            Elements.Add(twoBindPointElement);
            
            // This clears the end-segment cache and sets IsChangedForSave, which already raises
            // the presentation change event from inside the constructor.
            someChg();       
        }

        public void PrepareSVent()
        {
            // Must run after the constructor. On each side it connects a new Gate before the
            // shared ventilator, turns isAffectNumber on, resets whoIsID to "0" and makes the
            // ventilator the current element. InflateSystem is left selected.
            TwoBindPointElement twoBindPointElement = ventilator;

            //вентилятор нужно подключить к чему-то, а именно "выход воздуха вентилятора", принято подключать к приточному концу фильтрам
            selectedSystemType = SystemType.SuckSystem; 
            Knot Knot =  new Gate();
            Knot.setIsAffectNumber(true);
            twoBindPointElement.CallConnectPrev(Knot,null);
            Knot.resetWhoIsID("0");
            _currentElement[(int)selectedSystemType] = twoBindPointElement;

            selectedSystemType = SystemType.InflateSystem;
            Knot = new Gate();
            Knot.setIsAffectNumber(true);
            twoBindPointElement.CallConnectPrev(Knot, null);
            Knot.resetWhoIsID("0");
            _currentElement[(int)selectedSystemType] = twoBindPointElement;   
        }
        /// <summary>
        /// используется для подписки SVent на события CtrlUser.Instance 
        /// </summary>
		public void Subscribe()
		{
            // Registers this instance with CtrlUser under the two names given, so the user-control
            // layer can reach SelectSegment and the current-changed notification.
            CtrlUser.Instance.AddSubscriber(this, "SelectSegment", "innerCurrentChanged");
		}

        /// <summary>
        /// вычисляет размеры, занимаемые чертежом вентиляторной системы
        /// </summary>
        /// <param name="MinX">возвращает через эту переменную минимальное значение X</param>
        /// <param name="MinY">возвращает через эту переменную минимальное значение Y</param>
        /// <param name="MaxX">возвращает через эту переменную максимальное значение X</param>
        /// <param name="MaxY">возвращает через эту переменную максимальное значение Y</param>
        public void GetExtence(out float MinX, out float MinY, out float MaxX, out float MaxY)
        {
            // The bounds start at 0, so the origin is always inside the result, and only each
            // element's outPoint counts. For outPoints (5,-3) and (2,7) the result is MinX 0, MinY
            // -3, MaxX 5, MaxY 7. An empty list gives all zeros.
            MinX = 0; MinY = 0; MaxX = 0; MaxY = 0;
            foreach (TwoBindPointElement twoBind in Elements)
            {
                if (twoBind.outPoint.X < MinX) MinX = twoBind.outPoint.X;
                if (twoBind.outPoint.X > MaxX) MaxX = twoBind.outPoint.X;
                if (twoBind.outPoint.Y < MinY) MinY = twoBind.outPoint.Y;
                if (twoBind.outPoint.Y > MaxY) MaxY = twoBind.outPoint.Y;
            }
        }
        /// <summary>
        /// Вращение на 90 градусов
        /// </summary>
        /// <param name="poluOs"></param>
        public void RotateAbout(PoluOs poluOs)
        {
            // Nothing rotates here. poluOs and the two-argument overload are posted to CtrlUser,
            // and the rotation runs later when that callback receives a Graphics.
            CtrlUser.Instance.RaiseCallSVentOperation(poluOs, new dgDrawFew(RotateAbout));
        }
        /// <summary>
        /// Поворот текущей составной части
        /// </summary>
        /// <param name="o"></param>
        /// <param name="graphics"></param>
        public void RotateAbout(Object o, Graphics graphics)
        {
            PoluOs poluOs = (PoluOs)o;
            // HideSelf runs while the element still has its old geometry and ShowSelf runs after
            // Rotate, so each drawing call matches the position it is made for. IsChangedForSave
            // follows because the geometry changed.
            currentElement.HideSelf(graphics);
            currentElement.Rotate(poluOs);
            currentElement.ShowSelf(graphics);
            IsChangedForSave = true;
        }

        /// <summary>
        /// Отрисовка всех составных частей согласно массиву конфигурации на указанном графическом объекте
        /// </summary>
        /// <param name="graphics"></param>
        public void DrawAll(Graphics graphics)
        {
            // Draws every element of the selected side in list order through each element's
            // DrawSelf.
            IEnumerator enumerator = Elements.GetEnumerator(0, Elements.Count);
            while (enumerator.MoveNext())
            {
                ((TwoBindPointElement)enumerator.Current).DrawSelf(graphics);
            }
        }

        /// <summary>
        /// перерисовка только тех составных частей, которые попали в очередь выделения
        /// </summary>
        /// <param name="newCurrent"></param>
        /// <param name="graphics"></param>
        public void ReDrawCurrent(Object newCurrent, Graphics graphics)
        {
            // SelectSegment queues the old and the new current element. Every entry except the
            // last loses the Current flag and is redrawn with its neighbours, and the last one
            // gains the flag. Selecting the same element twice queues it twice: the first copy is
            // cleared, then the second sets Current again, so it ends up highlighted.
            while (ToRedrawQueue.Count > 1)
            {
                TwoBindPointElement twoBindPointElement = ToRedrawQueue.Dequeue() as TwoBindPointElement;

                twoBindPointElement.HideSelf(graphics);
                // OR then XOR clears the bit whatever its prior state. With flags 101 and Current
                // 100, |= gives 101 and ^= gives 001.
                twoBindPointElement.conditionType |= ConditionType.Current;
                twoBindPointElement.conditionType ^= ConditionType.Current;

                TwoBindPointElement[] twoBindPointElementArray;
                twoBindPointElement.GetNeighbourhood(out twoBindPointElementArray);
                IEnumerator enumerator = twoBindPointElementArray.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    ((TwoBindPointElement)enumerator.Current).HideSelf(graphics);
                }

                //как только будет выполнен этот вызов - 
                //по выполнении все последующие вызовы к этому метод будут работать как и описано
                //поэтому такое разделение до цикла и после цикла
                twoBindPointElement.ShowSelf(graphics);


                // Reset rewinds the same neighbour enumerator for the showing pass, so
                // GetNeighbourhood is called only once per dequeued element.
                enumerator.Reset();
                while (enumerator.MoveNext())
                {
                    ((TwoBindPointElement)enumerator.Current).ShowSelf(graphics);
                }
            }
            // The last queued entry, normally the new current element, gets Current set and is
            // redrawn alone, without its neighbours.
            if (ToRedrawQueue.Count == 1)
            {
                TwoBindPointElement twoBindPointElement = ToRedrawQueue.Dequeue() as TwoBindPointElement;
                twoBindPointElement.HideSelf(graphics);
                twoBindPointElement.conditionType |= ConditionType.Current;
                twoBindPointElement.ShowSelf(graphics);
            }
        }

        /// <summary>
        /// временное построение
        /// </summary>
        /// <param name="graphics"></param>
        public void DrawTest(Graphics graphics)
        {
        }

        /// <summary>
        /// создает исключение построения по коду описания
        /// </summary>
        /// <param name="ExDescr">код описания или сам текст</param>
        /// <param name="args">параметры сообщения</param>
        /// <returns></returns>
        public static System.Exception NewExConstruction(string ExDescr, params object[] args)
        {
            // A known code is mapped to a formatted message. Any other string is used as the text
            // itself, and args is ignored in that case. The ExConstruction is returned, not
            // thrown, so callers write throw NewExConstruction(...). For "AcuteAngle" with args
            // {30}, the message says the angle between the current and the new segment is 30
            // degrees.
            string message;
            switch (ExDescr)
            {
                case "WrongKnotAfterDel":
                    message = string.Format("После удаления участка получится недопустимый узел \n {0}", args);
                    break;
                case "DirExist":
                    message = string.Format("Произойдет наложение участков,\n поменяйте ориентацию ", args);
                    break;
                case "AcuteAngle":
                    message = string.Format("Острый угол {0} градусов между текущим и новым участками", args);
                    break;
                case "WrongTwist":
                    message = string.Format("Невозможно создать отвод.\n {0}", args);
                    break;
                case "WrongOp":
                    message = string.Format("Недопустимая операция {0}.", args);
                    break;
                case "NoComplanar":
                    message = string.Format("Не лежат в одной плоскости сегменты, прилегающие к узлу", args);
                    break;
                case "WrongBranch":
                    message = string.Format("Невозможно создать тройник.\n {0}", args);
                    break;
                case "AddErrorSource":
                    // AddErrorSource needs three arguments, message, number and sub-number, as
                    // AcceptDirsChanges passes them. string.Format throws FormatException if fewer
                    // are given.
                    message = string.Format("{0} \n Текущий участок {1}, составная часть {2}", args);
                    break;
                case "UnregisteredPens":
                    message = string.Format("Для элемента {0} не зарегистрированы цвета.", args);
                    break;
                default:
                    message = ExDescr;
                    break;
            }
            return new ExConstruction(message);
        }

        /// <summary>
        /// находит конец одного отрезка, лежащий на другом отрезке
        /// </summary>
        /// <param name="pointFBelongTo">найденная точка</param>
        /// <param name="oneVector">первый отрезок</param>
        /// <param name="anotherVector">второй отрезок</param>
        /// <returns></returns>
        public static bool IsPointFBelongToVectors(ref PointF pointFBelongTo, AxonoVector oneVector, AxonoVector anotherVector)
        {
            // The four endpoints are tested in a fixed order: oneVector's in and out points
            // against anotherVector, then anotherVector's against oneVector. The first hit is
            // written to pointFBelongTo and the rest are not checked. On false the ref argument is
            // left untouched.
            if (IsPointFBelongToVector(oneVector.inPoint, anotherVector.inPoint, anotherVector.outPoint))
            {
                pointFBelongTo = oneVector.inPoint;
            }
            else if (IsPointFBelongToVector(oneVector.outPoint, anotherVector.inPoint, anotherVector.outPoint))
            {
                pointFBelongTo = oneVector.outPoint;
            }
            else if (IsPointFBelongToVector(anotherVector.inPoint, oneVector.inPoint, oneVector.outPoint))
            {
                pointFBelongTo = anotherVector.inPoint;
            }
            else if (IsPointFBelongToVector(anotherVector.outPoint, oneVector.inPoint, oneVector.outPoint))
            {
                pointFBelongTo = anotherVector.outPoint;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// лежит ли точка в прямоугольнике, заданном концами отрезка
        /// </summary>
        /// <param name="pointF">проверяемая точка</param>
        /// <param name="inPoint">начало отрезка</param>
        /// <param name="outPoint">конец отрезка</param>
        /// <returns></returns>
        public static bool IsPointFBelongToVector(PointF pointF, PointF inPoint, PointF outPoint)
        {
            // Bounding-box test, per axis, between inPoint and outPoint. Both bounds are inclusive
            // (F1GEF2 is "greater or equal"). Comparisons go through FSingle's
            // tolerance helpers, not raw float operators.
            return (FSingle.F1GEF2(pointF.X, outPoint.X) && FSingle.F1LEF2(pointF.X, inPoint.X)
                    || FSingle.F1LEF2(pointF.X, outPoint.X) && FSingle.F1GEF2(pointF.X, inPoint.X))
                && (FSingle.F1GEF2(pointF.Y, outPoint.Y) && FSingle.F1LEF2(pointF.Y, inPoint.Y)
                    || FSingle.F1LEF2(pointF.Y, outPoint.Y) && FSingle.F1GEF2(pointF.Y, inPoint.Y));
        }

		public static float conventionBreak
		{
			get
			{
				// With reverseScale at its default 0.02 this is 0.1, and it follows any later
				// change to reverseScale.
				return 5 * reverseScale;
			}
		}
		public static float conventionBreakDXF
		{
			get
			{
				// With mashtab at its default 50 this gives 2.5 * 50 / 1000 = 0.125.
				return 2.5f * mashtab / 1000;
			}
		}		/// <summary>
		/// Перерасчет: 
		/// 1. затрагиваемых узлов
		/// 2. рассчет №Н2-Н4 рассчитанных участков
		/// для затронутого элемента
		/// </summary>
		/// <param name="element">Наиболее измененный элемент</param>
		public static void RecallKmc(TwoBindPointElement element)
		{
			TwoBindPointElement twoBindPointElement;
			TwoBindPointElement[] twoBindPointElementArray;

			// Collects the elements ahead of element, plus element itself as the last entry. For
			// each one, the group is walked from the upper to the lower bound and dzetaShot is
			// called on every knot in it. A knot flagged UnRedefKnot is skipped with a request to
			// confirm, posted once per such knot. Entries that are not knots are ignored.
			element.GetForthNeighbourhood(out twoBindPointElementArray);
			System.Collections.ArrayList knotQueue = new ArrayList();

			foreach (TwoBindPointElement twoElement in twoBindPointElementArray)
				knotQueue.Add(twoElement);
			knotQueue.Add(element);

			for (int i = 0; i < knotQueue.Count; i++)
			{
				twoBindPointElement = knotQueue[i] as TwoBindPointElement;

				if (twoBindPointElement != null)
				{
					Array arrayKnot = null;
					
					twoBindPointElement.GetGroup(out arrayKnot);
					for (int ik = arrayKnot.GetUpperBound(0); ik >= arrayKnot.GetLowerBound(0); ik--)
					{
						Knot knot = arrayKnot.GetValue(ik) as Knot;
						if (knot != null)
						{
                            if ((knot.conditionType & ConditionType.UnRedefKnot) != 0)
                            {
                                CtrlUser.Instance.RaiseStatusMessageOccur("Требуется подтвердить изменения, нажав кнопку 'подтвердить'");
                            }
                            else
                            {
                                knot.dzetaShot();
                            }
						}

					}
				}
			}
		}
		public static float FotQ(float Fback, float Qback, float Qforth)
		{
			// q is Qforth as a percentage of Qback and is fed to a fifth-degree polynomial, whose
			// value fq scales Fback as Fback/100*fq. With Qforth equal to Qback, q is 100, fq is
			// about 100.11 and the result is about 1.001 times Fback. A zero Qback makes q
			// infinite or NaN in float arithmetic rather than throwing.
			float
			// Вычисление F(Q)
            q = 100*Qforth/Qback,
            fq = Convert.ToSingle( 8.85865066448435E-09 * Math.Pow(q, 5) - 
								2.52858809415295E-06 * Math.Pow(q, 4) + 
								0.000284485103022219 * Math.Pow(q, 3) - 
								0.0178000696540411 * Math.Pow(q, 2) +
								1.56626745955301 * q + 1.27024051803886);
			 /* Вычисление F(fact) на вход редукции*/
            return Fback/100*fq;
		}


		public static float Lambda(float Vfact, float Dg)
		{
			// Nre is Vfact*Dg/1000/1.56E-5. Up to 60000, lambda is 0.3164*Nre^-0.25; above that it
			// is 0.1266*Nre^-0.167. Nre 10000 gives 0.03164. Vfact 10 with Dg 200 gives Nre about
			// 128205, so the second form yields about 0.0178. Nre 0 makes the negative power
			// infinite.
			float
				Nre,
				lambda;
			// Вычисление число Рейнольца Nre
			Nre = Convert.ToSingle(Vfact*Dg/1000/1.56E-5);
            if (Nre <= 60000)
			{
				lambda = Convert.ToSingle(0.3164*Math.Pow(Nre, -0.25));
			}
			else
			{
				lambda = Convert.ToSingle(0.1266*Math.Pow(Nre, -0.167));
			}
            return lambda;
		}

        /// <summary>
        /// преобразование точки в пространстве к экранной точки вида (X+0.7071*Y,-0.7071*Y-Z)
        /// </summary>
        /// <param name="pointF3D"></param>
        /// <returns></returns>
        public static PointF ConvertPointF3DTo2D(PointF3D pointF3D)
        {
            // The point (1,2,3) maps to about (2.414, -4.414). A larger z gives a smaller screen
            // Y, which is higher up on a surface whose Y grows downward.
            return new PointF(pointF3D.x+0.7071f*pointF3D.y, -0.7071f* pointF3D.y -pointF3D.z);
        }

        /// <summary>
        /// Матрица поворота для полюса(-ов)
        /// на приращение угла.
        /// Повороты в направлениях:
        /// [x -> -z] [x -> y]
        /// [y -> -x] [y -> z]
        /// [z -> -y] [z -> x]
        /// </summary>
        /// <param name="poluOs">Полюс поворота</param>
        /// <param name="angle">Приращение угла</param>
        /// <returns></returns>
        public static float[,] R(PoluOs poluOs, float angle)
        {
            // Angles are in radians. pX breaks out of the switch to build Rx below. nX, nY and nZ
            // negate the angle and reuse the matrix of the positive axis. Any other PoluOs value
            // throws. Entries that are not set stay zero, because new float arrays are
            // zero-filled.
            switch (poluOs)
            {
                case PoluOs.pX:
                    break;
                case PoluOs.nX:
                    angle = -angle;
                    break;
                case PoluOs.nY:
                    angle = -angle;
                    goto case PoluOs.pY;
                case PoluOs.pY:
                    float[,] Ry = new float[3, 3];
                    Ry[0, 0] = (float)Math.Cos(angle);
                    Ry[0, 2] = -(float)Math.Sin(angle);
                    Ry[1, 1] = 1;
                    Ry[2, 0] = (float)Math.Sin(angle);
                    Ry[2, 2] = (float)Math.Cos(angle);
                    return Ry;
                case PoluOs.nZ:
                    angle = -angle;
                    goto case PoluOs.pZ;
                case PoluOs.pZ:
                    // For pZ and angle pi/2, Rz is about [[0,1,0],[-1,0,0],[0,0,1]], with float
                    // rounding of the cosine, so Rotate maps (1,0,0) to (0,-1,0).
                    float[,] Rz = new float[3, 3];
                    Rz[0, 0] = (float)Math.Cos(angle);
                    Rz[0, 1] = (float)Math.Sin(angle);
                    Rz[1, 0] = -(float)Math.Sin(angle);
                    Rz[1, 1] = (float)Math.Cos(angle);
                    Rz[2, 2] = 1;
                    return Rz;
                default:
                    throw NewExConstruction("Матрица поворота пока не сделана для нестандартных углов", new object[] { 0 });
            }
            // Reached only for pX and nX. For angle pi/2, Rotate with this matrix maps (0,1,0) to
            // about (0,0,-1).
            float[,] Rx = new float[3, 3];
            Rx[0, 0] = 1;
            Rx[1, 1] = (float)Math.Cos(angle);
            Rx[1, 2] = (float)Math.Sin(angle);
            Rx[2, 1] = -(float)Math.Sin(angle);
            Rx[2, 2] = (float)Math.Cos(angle);
            return Rx;
        }

        /// <summary>
        /// Поворот вокруг полюса.
        /// На входе массив точек.
        /// На выходе также массив, только уже с другими
        /// точками.
        /// </summary>
        /// <param name="poluOs">Полюс поворота</param>
        /// <param name="angle">Угол поворота</param>
        /// <param name="pointsF3D">Массив точек для отрисовки</param>
        public static void Rotate(PoluOs poluOs, float angle,ref PointF3D[] pointsF3D)
        {
            // Each point is replaced by Rot times the point, row by column. The three results are
            // kept in temporaries so that x and y are not overwritten before the later rows use
            // them. The array elements are changed in place.
            float[,] Rot = R(poluOs, angle);
            //а вот собственно и наше векторное произведение
            float tempx, tempy, tempz;
            for (int i = 0; i < pointsF3D.Length; i++)
            {
                tempx = pointsF3D[i].x * Rot[0, 0] + pointsF3D[i].y * Rot[0, 1] + pointsF3D[i].z * Rot[0, 2];
                tempy = pointsF3D[i].x * Rot[1, 0] + pointsF3D[i].y * Rot[1, 1] + pointsF3D[i].z * Rot[1, 2];
                tempz = pointsF3D[i].x * Rot[2, 0] + pointsF3D[i].y * Rot[2, 1] + pointsF3D[i].z * Rot[2, 2];

                pointsF3D[i].x = tempx;
                pointsF3D[i].y = tempy;
                pointsF3D[i].z = tempz;
            }
        }

		static private int CScode()
		{
			// Outcode of (CSxn, CSyn) against the window: 1 left, 2 right, 4 below, 8 above, added
			// together. With the window 0..10 by 0..10, the point (-1, 12) gives 1 + 8 = 9, and
			// any point inside gives 0.
			int code = 0;

			if (targetWindow.CSxn < targetWindow.Wxlef)
			{
				code++;
			}
			else if (targetWindow.CSxn > targetWindow.Wxrig)
			{
				code += 2;
			}
			if (targetWindow.CSyn < targetWindow.Wybot)
			{
				code += 4;
			}
			else if (targetWindow.CSyn > targetWindow.Wytop)
			{
				code += 8;
			}
			return code;
		}

		// определяет попадает ли отрезок в окно		
		public static int V_CSclip(float x0, float y0, float x1, float y1)
		{
			float
				sx,
				sy,
				CSm,
				ReverseCSm,
				TempCS;
			int
				accept,
				stepsLeft,
				outcode1,
				outcode2,
				temp;
			// Returns 1 when the segment from (x0,y0) to (x1,y1) crosses the window in
			// targetWindow, otherwise 0. It works by outcode clipping that moves the outside
			// endpoint onto window edges. targetWindow.CSxn and CSyn serve as the working
			// endpoint, so every call overwrites them, and after an accept they hold one clipped
			// endpoint.
			accept = 0;
			sx = x1;
			sy = y1;
			targetWindow.CSxn = x1;
			targetWindow.CSyn = y1;
			outcode2 = CScode();
			targetWindow.CSxn = x0;
			targetWindow.CSyn = y0;
			outcode1 = CScode();
			// CSm is dy/dx and is used only when the moving point lies left or right of the
			// window. For a vertical segment both ends share x, so that case is always a trivial
			// reject and the 0 placeholder is never used. When dx and dy are both zero the segment
			// is a single point, and the method returns 0 even if the point is inside the window.
			TempCS = sx - targetWindow.CSxn;
			if (!(FSingle.F1EqualF2(TempCS, 0)))
			{
				CSm = (sy - targetWindow.CSyn) / TempCS;
			}
			else
			{
				CSm = 0;
				if (FSingle.F1EqualF2(sy - targetWindow.CSyn, 0))
				{
					return accept;
				}
			}
			// ReverseCSm is dx/dy and is used for the top and bottom edges. A horizontal segment
			// never reaches those edges for the same reason, so 0 is harmless there.
			if (!(FSingle.F1EqualF2(sy - targetWindow.CSyn, 0)))
			{
				ReverseCSm = TempCS / (sy - targetWindow.CSyn);
			}
			else
			{
				ReverseCSm = 0;
			}
			// Each pass moves the point onto one window edge. The counter allows five passes, from
			// 4 down to -1, before the loop gives up with accept still 0.
			stepsLeft = 4;
			while (true)
			{
				if ((outcode1 & outcode2) != 0)
				{
					break; //trivial reject	
				}
				else if (outcode1 == 0 && outcode2 == 0)
				{
					accept++;
					break; //trivial accept	
				}
				else
				{
					// The point that gets moved must be the outside one. If the working point is
					// already inside, it is swapped with (sx, sy), and their outcodes are swapped
					// too.
					if (outcode1 == 0)
					{
						temp = outcode1;
						outcode1 = outcode2;
						outcode2 = temp;
						TempCS = targetWindow.CSxn;
						targetWindow.CSxn = sx;
						sx = TempCS;
						TempCS = targetWindow.CSyn;
						targetWindow.CSyn = sy;
						sy = TempCS;
					}
					// Left and right crossings move y along the slope, and top and bottom
					// crossings move x along the inverse slope. Example: window 0..10 by 0..10 and
					// segment (-5,5) to (5,5). outcode1 is 1, the point moves to (0,5), its new
					// outcode is 0, and the next pass accepts.
					if ((outcode1 & 0x1) != 0)
					{
						targetWindow.CSyn = targetWindow.CSyn + CSm * (targetWindow.Wxlef - targetWindow.CSxn);
						targetWindow.CSxn = targetWindow.Wxlef;
					}
					else if ((outcode1 & 0x2) != 0)
					{
						targetWindow.CSyn = targetWindow.CSyn + CSm * (targetWindow.Wxrig - targetWindow.CSxn);
						targetWindow.CSxn = targetWindow.Wxrig;
					}
					else if ((outcode1 & 0x4) != 0)
					{
						targetWindow.CSxn = targetWindow.CSxn + ReverseCSm * (targetWindow.Wybot - targetWindow.CSyn);
						targetWindow.CSyn = targetWindow.Wybot;
					}
					else if ((outcode1 & 0x8) != 0)
					{
						targetWindow.CSxn = targetWindow.CSxn + ReverseCSm * (targetWindow.Wytop - targetWindow.CSyn);
						targetWindow.CSyn = targetWindow.Wytop;
					}
					outcode1 = CScode();
				}
				if (--stepsLeft < 0)
				{
					break; // cycle control	
				}
			}
			if (accept != 0) //new values	
			{
				x0 = targetWindow.CSxn;
				y0 = targetWindow.CSyn;
				x1 = sx;
				y1 = sy;
			}
			// else not modified	
			return accept;
		}

        public static void invokeSegment(string name, object o, ref object p)
        {
            try
            {
                // Calls the public method called name on o when o is a Segment, and does nothing
                // for other objects. Any exception from the lookup or the call is caught and
                // dropped, so one element cannot stop the walk. p goes in a fresh one-slot
                // argument array, so the callee cannot replace the caller's p. Results come back
                // only through the object p refers to, which is why callers pass ListDictionary or
                // ArrayList containers.
                Segment segment = o as Segment;
                if (segment != null)
                {
                    MethodInfo mi = segment.GetType().GetMethod(name);

                    mi.Invoke(segment, new object[] { p });                
                }
            }
            catch (System.Exception)
            {
            }
        }
        public static void invokeSegmentVentilator(string name, object o, ref object p)
        {
            // Same as invokeSegment, but for any TwoBindPointElement including the ventilator, and
            // with no catch. A failure inside the called method, or a name that the runtime type
            // lacks as a public method, propagates out of the walk.
            TwoBindPointElement twoBindPointElement = o as TwoBindPointElement;
            if (twoBindPointElement != null)
            {
                MethodInfo mi = twoBindPointElement.GetType().GetMethod(name);

                mi.Invoke(twoBindPointElement, new object[] { p });                
            }
        }
        public static void invokeKnot(string name, object o, ref object p)
        {
            // Same pattern for knots. Objects that are not knots are skipped silently, and
            // exceptions propagate.
            Knot knot = o as Knot;
            if (knot != null)
            {
                MethodInfo mi = knot.GetType().GetMethod(name);

                mi.Invoke(knot, new object[] { p });  
            }
        }

        public static void invokeIConnect(string name, object o, ref object p)
        {
            // Unlike the other helpers, an argument that is not IConnect throws ExProgrammer.
            // Walks using this helper may therefore visit only IConnect objects.
            IConnect iConnect = o as IConnect;
            if (iConnect != null)
            {
                MethodInfo mi = iConnect.GetType().GetMethod(name);
                mi.Invoke(iConnect, new object[] { p });
            }
            else
                throw new ExProgrammer("Данная процедура предназначена только для IConnect");
        }

        /// <summary>
        /// подтверждение изменений узлов, требующих переопределения
        /// </summary>
        /// <returns></returns>
        public bool AcceptDirsChanges()
        {
            // Visits every element of the selected side and validates the knot ahead of it
            // (pathP.forthMK) when that knot is flagged UnRedefKnot. Returns true when every
            // flagged knot passes. The first ExConstruction selects the element whose knot failed
            // and leaves the method, so there is no false return.
            IEnumerator enumerator = Elements.GetEnumerator(0, Elements.Count);
            while (enumerator.MoveNext())
            {
                TwoBindPointElement twoBindPointElement = enumerator.Current as TwoBindPointElement;
                Knot knot = twoBindPointElement.pathP.forthMK;
                if ((knot.conditionType & ConditionType.UnRedefKnot) != 0)
                {
                    try
                    {
                        knot.Validate();
                        // Valid is set to false right after a passing Validate, the same step
                        // ChangeIsAffectNumber takes.
                        knot.Valid = false;
                    }
                    catch (ExConstruction ec)
                    {
                        SelectSegmentAndFresh(twoBindPointElement);
                        // This is an exact type-name test, so subclasses of Segment take the plain
                        // rethrow path. A Segment gets the message rewrapped with its number and
                        // sub-number.
                        if (twoBindPointElement.GetType().FullName == "ZENNEFEN.Segment")
                        {
                            throw NewExConstruction("AddErrorSource", new object[] { ec.Message + " спереди участка ", twoBindPointElement.number, twoBindPointElement.subNumber() });
                        }
                        throw;
                    }
                }
            }
            CtrlUser.Instance.RaiseCurrentChanged(currentElement);
            return true;
        }

        /// <summary>
        /// задание материала текущему участку
        /// </summary>
        /// <param name="materialID"></param>
        public void SetMaterialID(ref object materialID)
        {
            // Only an element whose exact runtime type is Segment qualifies. The ID is set on the
            // segment, then spread by AffectMaterialID forward from the segment and backward from
            // its pathP through DoUntilEndOfCutOut. materialID must box an int, otherwise the cast
            // throws InvalidCastException.
            if (currentElement.GetType().FullName == "ZENNEFEN.Segment")
            {
                ((Segment)currentElement).materialID = (int)materialID;
                AffectElement2 affectElement2 = new AffectElement2(invokeSegment);
                ((Segment)currentElement).DoUntilEndOfCutOut(true, "AffectMaterialID", affectElement2, ref materialID);
                ((Segment)currentElement).pathP.DoUntilEndOfCutOut(false, "AffectMaterialID", affectElement2, ref materialID);
                CtrlUser.Instance.RaiseCurrentChanged(currentElement);
                IsChangedForSave = true;
            }
            else
            {
                CtrlUser.Instance.RaiseStatusMessageOccur("Не предусмотрено менять материал для НЕ сегмента");
            }
        }

        /// <summary>
        /// задание номера узла
        /// </summary>
        /// <param name="knot"></param>
        /// <param name="KnotID"></param>
        public void SetKnotNumber(object knot, string KnotID)
        {
            // Objects that are not knots are ignored without a message. Besides taking the new ID,
            // the knot becomes lastChoosedKnot for this side, whose setter posts the
            // copy-to-similar-knots prompt.
            Knot knot_ = knot as Knot;
            if (knot_ != null)
            {
                knot_.KnotID = KnotID;
                lastChoosedKnot = knot_;
                CtrlUser.Instance.RaiseCurrentChanged(currentElement);
                IsChangedForSave = true;
            }
        }

        /// <summary>
        /// задание расхода на конечном участке
        /// </summary>
        /// <param name="Q"></param>
        public void SetQ(float Q)
        {
            // Only an element whose pathP.IsLast() is true takes a new flow; any other gets a
            // status message and no change.
            if (!currentElement.pathP.IsLast())
            {
                CtrlUser.Instance.RaiseStatusMessageOccur("Менять расход предусмотрено только на конечном участке");
                return;
            }
            object o = null;
            currentElement.setQ(true, ref Q, ref o);
            IsChangedForSave = true;
            // conventionQ stores Q after setQ, so it keeps any value setQ wrote back through the
            // ref. RemoveBranch later uses this last flow as its starting value.
            conventionQ = Q;
            CtrlUser.Instance.RaiseCurrentChanged(currentElement);
            // Расход подписан у конца участка в графическом окне.
            CtrlUser.Instance.RaiseRepaint();
        }

        public void SetR(float R)
        {
            // Unlike SetQ there is no position or type check; setR receives the value with a null
            // second argument on whatever element is current.
            currentElement.setR(R, null);
            IsChangedForSave = true;
            CtrlUser.Instance.RaiseCurrentChanged(currentElement);
        }

        /// <summary>
        /// умножение сечений по всей ветке от текущего участка
        /// </summary>
        /// <param name="MultiplyFactor"></param>
        public void MultiplyCutOut(ref object MultiplyFactor)
        {
            // Only for a Segment. MultiplyCutOut is called with the factor on the elements
            // DoUntilEnd reaches from the segment's pathP. Only the first slot of the parallel
            // name and delegate arrays is filled.
            Segment segment = currentElement as Segment;
            if (segment != null)
            {
                AffectElement2[] AffectElement2Array = new AffectElement2[]{
                    new AffectElement2(invokeSegment), null, null
                };
                segment.pathP.DoUntilEnd(new string[] { "MultiplyCutOut", null, null }, AffectElement2Array, ref MultiplyFactor);
                CtrlUser.Instance.RaiseCurrentChanged(currentElement);
            }
            else
            {
                CtrlUser.Instance.RaiseStatusMessageOccur("Не предусмотрено менять сечение для НЕ сегмента");
            }
        }

        /// <summary>
        /// задание сечения текущему участку
        /// </summary>
        /// <param name="cutOut"></param>
        public void SetCutOut(ref object cutOut)
        {
            // A Segment spreads the cut-out forward and backward through AffectCutOut, and a
            // Ventilator takes it directly. Any other element is left unchanged, while the change
            // flag and the event still fire. cutOut must box a CutOut for the ventilator cast.
            Segment segment = currentElement as Segment;
            Ventilator currentVentilator = currentElement as Ventilator;
            if (segment != null)
            {
                AffectElement2 affectElement2 = new AffectElement2(invokeSegment);
                segment.DoUntilEndOfCutOut(true, "AffectCutOut", affectElement2, ref cutOut);
                segment.pathP.DoUntilEndOfCutOut(false, "AffectCutOut", affectElement2, ref cutOut);
            }
            else if (currentVentilator != null)
            {
                currentVentilator.cutOut = (CutOut)cutOut;
            }
            IsChangedForSave = true;
            CtrlUser.Instance.RaiseCurrentChanged(currentElement);
        }

        /// <summary>
        /// копирование последнего выбранного узла на все подобные узлы ветки
        /// </summary>
        public void Branch_CopyKnotChanged()
        {
            // lastChoosedKnot is null only when nothing was chosen on this side and the current
            // element has no knot ahead.
            if (lastChoosedKnot == null)
            {
                CtrlUser.Instance.RaiseStatusMessageOccur("Требуется задать узел (в любом месте), который надо копировать на все подобные узлы ветки...");
                return;
            }
            // The knot is serialized once with BinaryFormatter and sent together with its
            // convention and sidelineTwoBind in one ListDictionary. That same dictionary is handed
            // to MakeSameAs on every knot DoUntilEnd reaches from the current element.
            ListDictionary listDictionary = new ListDictionary();
            MemoryStream stream = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(stream, lastChoosedKnot);

            listDictionary["Stream"] = stream;
            listDictionary["knotconvention"] = lastChoosedKnot.knotConvention();
            listDictionary["sidelineTwoBind"] = lastChoosedKnot.sidelineTwoBind;
            object o = listDictionary;

            // The current element is saved before the walk and selected again afterwards, which
            // also queues its redraw.
            TwoBindPointElement keepCurrentElement = currentElement;
            AffectElement2[] AffectElement2Array = new AffectElement2[]{
                new AffectElement2(invokeKnot), null, null
            };
            currentElement.DoUntilEnd(new string[] { "MakeSameAs", null, null }, AffectElement2Array, ref o);
            SelectSegment(keepCurrentElement);
            CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Закончено копирование узла {0}", lastChoosedKnot.KnotID));
        }

        /// <summary>
        /// задание сечения всей ветке от текущего участка
        /// </summary>
        /// <param name="cutOut"></param>
        public void SetCutOutToBranch(ref object cutOut)
        {
            // First spreads the cut-out forward along the segment's run like SetCutOut does, but
            // without the backward step. Then AffectCutOut is applied to every element DoUntilEnd
            // reaches from the current element.
            Segment segment = currentElement as Segment;
            Ventilator currentVentilator = currentElement as Ventilator;
            if (segment != null)
            {
                AffectElement2 affectElement2 = new AffectElement2(invokeSegment);
                segment.DoUntilEndOfCutOut(true, "AffectCutOut", affectElement2, ref cutOut);
            }
            else if (currentVentilator != null)
            {
                currentVentilator.cutOut = (CutOut)cutOut;
            }
            AffectElement2[] AffectElement2Array = new AffectElement2[]{
                new AffectElement2(invokeSegment), null, null
            };
            currentElement.DoUntilEnd(new string[] { "AffectCutOut", null, null }, AffectElement2Array, ref cutOut);
            IsChangedForSave = true;
            CtrlUser.Instance.RaiseCurrentChanged(currentElement);
        }

        /// <summary>
        /// переключение признака смены номера на узле перед текущим участком
        /// </summary>
        /// <param name="newIsAffectNumber"></param>
        public void ChangeIsAffectNumber(bool newIsAffectNumber)
        {
            if (currentElement.GetType().FullName == "ZENNEFEN.Segment")
            {
                // Toggles isAffectNumber on the knot ahead of the current Segment, reading the old
                // value first. The renumbering below runs only when setIsAffectNumber returns
                // false.
                bool isAffectNumber = currentElement.pathP.forthMK.isAffectNumber;
                try
                {
                    if (!currentElement.pathP.forthMK.setIsAffectNumber(!isAffectNumber))
                    {
                        AffectElement2 affectElement2 = new AffectElement2(invokeSegment);
                        Segment segment = (Segment)currentElement;
                        // If numbering used to change at this knot and now does not, the run after
                        // it takes the current segment's number, cut-out and material. If
                        // numbering now changes there, that run gets the lowest free number.
                        if (isAffectNumber)
                        {
                            object number = currentElement.number;
                            segment.pathP.forthTwoBind.DoUntilEndOfCutOut(false, "AffectNumber", affectElement2, ref number);
                            object cutOut = segment.cutOut;
                            segment.pathP.forthTwoBind.DoUntilEndOfCutOut(false, "AffectCutOut", affectElement2, ref cutOut);
                            object materialID = segment.materialID;
                            segment.pathP.forthTwoBind.DoUntilEndOfCutOut(false, "AffectMaterialID", affectElement2, ref materialID);
                        }
                        else
                        {
                            // With segments numbered 1, 2 and 4, NextFreeNumber() returns 3.
                            object number = NextFreeNumber();
                            segment.pathP.forthTwoBind.DoUntilEndOfCutOut(false, "AffectNumber", affectElement2, ref number);
                        }
                        currentElement.pathP.forthMK.Validate();
                        currentElement.pathP.forthMK.Valid = false;
                    }
                }
                catch (ExConstruction ec)
                {
                    CtrlUser.Instance.RaiseStatusMessageOccur(ec.Message);
                }
                IsChangedForSave = true;
                CtrlUser.Instance.RaiseCurrentChanged(currentElement);
            }
        }

        /// <summary>
        /// задание длины и/или направления текущего участка
        /// </summary>
        /// <param name="length">новая длина или null</param>
        /// <param name="dir3D">новое направление или null</param>
        public void SetSegmentLengthOrDir3D(object length, object dir3D)
        {
            if (currentElement.GetType().FullName == "ZENNEFEN.Segment")
            {
                // Either argument may be null, which leaves that property alone. SuspendSubDraw
                // stays on for the whole edit so that UpdateOverlapInfo posts no per-segment
                // redraws, and a single repaint is raised at the end.
                SuspendSubDraw = true;
                if (length != null)
                {
                    // When the length goes to or from approximately zero, the knot behind is reset
                    // to the default ID for its convention. Going from 0 to 2.5, or from 2.5 to 0,
                    // triggers the reset; going from 2.5 to 3 does not.
                    bool wasZero = FSingle.F1EqualF2(((Segment)currentElement).length, 0);
                    bool becomesZero = FSingle.F1EqualF2((float)length, 0);
                    ((Segment)currentElement).SetLength((float)length);
                    if (wasZero || becomesZero)
                    {
                        currentElement.backPath.backMK.resetWhoIsID(((ZENNEFEN.DataSets.ComplectsHolder)PRESENTATION.Chief.Instance.knotsHolder).getDefaultID(currentElement.backPath.backMK.knotConvention().ToString()));
                    }
                    CtrlUser.Instance.RaiseCurrentChanged(currentElement);
                }
                if (dir3D != null)
                {
                    ((Segment)currentElement).SetDir3D((Dir3D)dir3D);
                    // A ventilator directly behind the segment takes the same direction.
                    if (currentElement.backPath.backTwoBind.GetType().FullName == "ZENNEFEN.Ventilator")
                    {
                        currentElement.backPath.backTwoBind.dir3D = (Dir3D)dir3D;
                    }
                    CtrlUser.Instance.RaiseKnotUnRedef();
                    CtrlUser.Instance.RaiseCurrentChanged(currentElement);
                }
                // Intersection points, flags and counts are rebuilt for every segment pair on the
                // side, not only for the edited segment.
                UpdateOverlapInfoAll();
                IsChangedForSave = true;
                SuspendSubDraw = false;
                CtrlUser.Instance.RaiseRepaint();
                CtrlUser.Instance.RaiseCallSVentOperation(currentElement.outPoint);
            }
        }

        /// <summary>
        /// поворот всей ветки от текущего участка на 90 градусов
        /// </summary>
        public void RotateAll()
        {
            // Applies RotateHalfPi to each element DoUntilEnd reaches from the current one. It
            // then reuses SetSegmentLengthOrDir3D with the current direction to redo the knot,
            // overlap and repaint steps; that step only acts when the current element is exactly a
            // Segment.
            object o = null;
            AffectElement2[] AffectElement2Array = new AffectElement2[]{
                new AffectElement2(invokeSegment), null, null
            };
            currentElement.DoUntilEnd(new string[] { "RotateHalfPi", null, null }, AffectElement2Array, ref o);
            SetSegmentLengthOrDir3D(null, currentElement.dir3D);
            IsChangedForSave = true;
        }

        /// <summary>
        /// полный пересчет информации о пересечениях
        /// </summary>
        private void UpdateOverlapInfoAll()
        {
            // The first pass drops the intersection points of every segment and clears its
            // Intersected3D and Closeness3D flags with the OR-then-XOR idiom.
            TwoBindPointElement twoBind;
            for (int i = 0; i < Elements.Count; i++)
            {
                twoBind = (TwoBindPointElement)Elements[i];
                if (twoBind.GetType().FullName == "ZENNEFEN.Segment")
                {
                    ((IVector3D)twoBind).axonoVector.RemoveAllIntersectPoints();
                    twoBind.conditionType |= ConditionType.Intersected3D | ConditionType.Closeness3D;
                    twoBind.conditionType ^= ConditionType.Intersected3D | ConditionType.Closeness3D;
                }
            }
            // Element i is compared only with elements i+1 onward, so each pair is checked once.
            // With four elements the pairs are (0,1), (0,2), (0,3), (1,2), (1,3) and (2,3). The
            // last element has nothing after it, hence Count - 1.
            for (int i = 0; i < Elements.Count - 1; i++)
            {
                twoBind = (TwoBindPointElement)Elements[i];
                if (twoBind.GetType().FullName == "ZENNEFEN.Segment")
                {
                    UpdateOverlapInfo((IVector3D)twoBind, i + 1, true);
                }
            }
        }

        /// <summary>
        /// сохранение ветки от текущего участка во временный файл для последующей вставки
        /// </summary>
        public void CopyBranch()
        {
            // Saves the branch that starts at the current element to the temporary branch file
            // with SoapFormatter. Nothing happens when no element is current.
            bool isSaved = true;
            TwoBindPointElement branch = currentElement;
            if (branch == null)
            {
                return;
            }
            // backPath is cut during serialization so that only the current element and what
            // follows it are written, not the chain back to the ventilator. The finally block puts
            // backPath back even when writing fails.
            IConnect keepBackPath = branch.backPath;
            branch.backPath = null;
            FileStream fs = null;
            SoapFormatter sf = new SoapFormatter();
            try
            {
                fs = System.IO.File.Create(MyConfig.Instance.tempBranchFilename);
                sf.Serialize(fs, branch);
            }
            catch (System.Exception ex)
            {
                isSaved = false;
                CtrlUser.Instance.RaiseStatusMessageOccur("Ошибка при сохранении ветки в файл: " + ex.Message);
            }
            finally
            {
                branch.backPath = keepBackPath;
                if (fs != null)
                {
                    fs.Close();
                }
            }
            // After a successful save the cached copy is dropped and read back from the file. A
            // non-null result means the file is usable for pasting, and the presentation is told
            // so.
            if (isSaved)
            {
                branchHead_ = null;
                if (branchHead != null)
                {
                    CtrlUser.Instance.RaiseSVentChanged();
                }
                CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Ветка от участка {0}.{1} скопирована и готова для вставки...", branch.number, branch.subNumber()));
            }
        }

        /// <summary>
        /// вставка ранее скопированной ветки к текущему участку
        /// </summary>
        public void PasteBranch()
        {
            // The count is checked before adding, so a paste is allowed while the side holds 25
            // elements or fewer, and the pasted branch can take the total past 25.
            if (Elements.Count > 25)
            {
                CtrlUser.Instance.RaiseStatusMessageOccur("В демоверсии ограничение: добавление участка возможно при общем количестве составных частей всех участков не более 25");
                return;
            }
            // Clearing the cache makes branchHead deserialize a fresh copy, so pasting twice
            // inserts two independent branches.
            branchHead_ = null;
            TwoBindPointElement current = currentElement;
            if (current == null)
            {
                return;
            }
            if (branchHead == null)
            {
                return;
            }

            AffectElement2[] AffectElement2Array = new AffectElement2[]{
                new AffectElement2(invokeSegment), null, null
            };
            // Every pasted number is first cleared to 0. ResetIncNumber then renumbers the branch
            // starting from LastOccupied 0, and the value it leaves is used below as the size of
            // the block of free numbers to request.
            object o = 0u;
            branchHead.DoUntilEnd(new string[] { "AffectNumber", null, null }, AffectElement2Array, ref o);

            ListDictionary numbers = new ListDictionary();
            numbers["LastOccupied"] = 0u;
            o = numbers;
            branchHead.DoUntilEnd(new string[] { "ResetIncNumber", null, null }, AffectElement2Array, ref o);
            uint lastOccupied = (uint)numbers["LastOccupied"];

            object isInsertBefore = null;
            Dir3D dir3D = branchHead.dir3D;
            try
            {
                Segment newSegment = branchHead as Segment;
                if (newSegment == null)
                {
                    return;
                }
                // BeginAddment is handed the branch head as the new segment and sets
                // isInsertBefore. The (bool) unboxing below requires it to leave a boxed bool
                // there.
                current.BeginAddment(ref dir3D, ref newSegment, ref isInsertBefore);

                o = 0u;
                branchHead.DoUntilEnd(new string[] { "AffectNumber", null, null }, AffectElement2Array, ref o);

                // An insert before the current element asks for a free block of lastOccupied
                // numbers and starts counting one below it; otherwise one number fewer is
                // requested and counting starts two below. With segments 1 and 2 in use and
                // lastOccupied 3, the before case gets NextFreeNumber(3) = 3 and LastOccupied
                // becomes 2. The other case gets NextFreeNumber(2) = 3 and LastOccupied becomes 1.
                uint nextNumber;
                if ((bool)isInsertBefore)
                {
                    nextNumber = NextFreeNumber(lastOccupied);
                    numbers["LastOccupied"] = nextNumber - 1u;
                }
                else
                {
                    nextNumber = NextFreeNumber(lastOccupied - 1u);
                    numbers["LastOccupied"] = nextNumber - 2u;
                }
                object numbersObject = numbers;
                branchHead.DoUntilEnd(new string[] { "ResetIncNumber", null, null }, AffectElement2Array, ref numbersObject);

                AffectElement2 affectElement2 = new AffectElement2(invokeSegment);
                // The current element's run is then given its own number again, forward through
                // AffectNumber.
                o = currentElement.number;
                currentElement.DoUntilEndOfCutOut(false, "AffectNumber", affectElement2, ref o);

                // AddToTempArrayList collects every pasted element into the list passed in
                // tempList. The list object itself is shared, so what the elements add survives
                // the reflection calls.
                ArrayList arrayList = new ArrayList();
                object tempList = arrayList;
                branchHead.DoUntilEnd(new string[] { "AddToTempArrayList", null, null }, AffectElement2Array, ref tempList);
                // Координаты вставленных элементов пересчитываются от конца текущего элемента.
                branchHead.ResetOutPointsForth(current.outPointF3D);
                foreach (IVector3D vector in arrayList)
                {
                    // Каждый вставленный элемент добавляется в список и проверяется со всеми, что уже
                    // в нем, так что каждая пара проверяется один раз.
                    Elements.Add(vector);
                    UpdateOverlapInfo(vector, 0, true);
                }
                someChg();
                CtrlUser.Instance.RaiseRepaint();
                SelectSegment(currentElement);
            }
            catch (ExConstruction ec)
            {
                CtrlUser.Instance.RaiseStatusMessageOccur(ec.Message);
            }
        }

        /// <summary>
        /// ищет тройник или узел (если таково возможно), ближайший к точке
        /// </summary>
        /// <param name="Wxlef_">левый нижний угол области, попадание в которую : пиксели, переменная класса</param>
        /// <param name="Wybot_">правый нижний угол области, попадание в которую : пиксели, переменная класса</param>
        /// <param name="Wxrig_">левый верхний угол области, попадание в которую : пиксели, переменная класса</param>
        /// <param name="Wytop_">правый верхний угол области, попадание в которую : пиксели, переменная класса</param>
        /// <returns></returns>
        public void SelectSegment(float Wxlef_, float Wybot_, float Wxrig_, float Wytop_)
        {
            // A miss passes null on. SelectSegment ignores null, but the current-changed event
            // still fires for the unchanged selection.
            TwoBindPointElement twoBind = FindSegment(Wxlef_, Wybot_, Wxrig_, Wytop_) as TwoBindPointElement;
            SelectSegmentAndFresh(twoBind);
        }

        /// <summary>
        /// с привязкой к TwoBindPointElement, обобщенный метод, как для прямоугольных, так и линейных TwoBindPointElement
        /// ибо для Ventilator есть только pathP.forthMK
        /// </summary>
        /// <param name="element"></param>
        public void SelectSegment(Object element)
        {
            // Objects that are not elements, null included, change nothing. Otherwise the old and
            // the new current element are queued, and ReDrawCurrent is posted to CtrlUser to clear
            // the old highlight and draw the new one.
            TwoBindPointElement twoBindPointElement = element as TwoBindPointElement;
            if (twoBindPointElement != null)
            {
                if (_currentElement[(int)selectedSystemType] != null)
                {
                    ToRedrawQueue.Enqueue(_currentElement[(int)selectedSystemType]);  //добавляем в очередь предыдущий для перерисовки
                }
                currentElement = twoBindPointElement;
                if (_currentElement[(int)selectedSystemType] != null)
                {
                    ToRedrawQueue.Enqueue(_currentElement[(int)selectedSystemType]);  //добавляем в очередь новый для перерисовки
                }
                CtrlUser.Instance.RaiseCallSVentOperation(null, new dgDrawFew(ReDrawCurrent));
            }
        }
        /// <summary>
        /// только для внутреннего требования
        /// </summary>
        /// <param name="element"></param>
        public void SelectSegmentAndFresh(Object element)
        {
            SelectSegment(element);

            CtrlUser.Instance.RaiseCurrentChanged(currentElement);
        }

        /// <summary>
        /// ищет участок, ближайший к точке
        /// </summary>
        /// <param name="Wxlef_">левый нижний угол области, попадание в которую : пиксели, переменная класса</param>
        /// <param name="Wybot_">правый нижний угол области, попадание в которую : пиксели, переменная класса</param>
        /// <param name="Wxrig_">левый верхний угол области, попадание в которую : пиксели, переменная класса</param>
        /// <param name="Wytop_">правый верхний угол области, попадание в которую : пиксели, переменная класса</param>
        /// <returns></returns>
        public TwoBindPointElement FindSegment(float Wxlef_, float Wybot_, float Wxrig_, float Wytop_)
        {
            // The pick rectangle is stored in the static targetWindow before any IsIntersectsWith
            // call, then the first hit in list order is returned. The ventilator is skipped in the
            // loop and tried last, so a segment under the cursor wins over it. null means nothing
            // was hit.
            targetWindow.Wxlef = Wxlef_;
            targetWindow.Wybot = Wybot_;
            targetWindow.Wxrig = Wxrig_;
            targetWindow.Wytop = Wytop_;

            foreach (TwoBindPointElement twoBindPointElement in Elements)
            {
                if (twoBindPointElement.IsIntersectsWith() && !(twoBindPointElement is Ventilator))
                {
                    return twoBindPointElement;
                }
            }
            if (ventilator.IsIntersectsWith())
            {
                return ventilator;
            }
            return null;
        }

        /// <summary>
        /// ищет ближайший к точке, использует словарь предварительно вычесленной геометрии
        /// </summary>
        /// <param name="Wxlef_">левый нижний угол области, попадание в которую : пиксели, переменная класса</param>
        /// <param name="Wybot_">правый нижний угол области, попадание в которую : пиксели, переменная класса</param>
        /// <param name="Wxrig_">левый верхний угол области, попадание в которую : пиксели, переменная класса</param>
        /// <param name="Wytop_">правый верхний угол области, попадание в которую : пиксели, переменная класса</param>
        /// <param name="iDictionary">IDictionary с геометрией</param>
        /// <returns></returns>
        public TwoBindPointElement FindSegment(float Wxlef_, float Wybot_, float Wxrig_, float Wytop_, IDictionary iDictionary)
        {
            // Keys are two-point screen segments recorded by subDraw during DrawFragment. Each is
            // tested against the window with V_CSclip, and the first accepted key returns its
            // element. A value that is not a TwoBindPointElement yields null.
            targetWindow.Wxlef = Wxlef_;
            targetWindow.Wybot = Wybot_;
            targetWindow.Wxrig = Wxrig_;
            targetWindow.Wytop = Wytop_;

            PointF[] pointF;
            foreach (DictionaryEntry dictionaryEntry in iDictionary)
            {
                pointF = (PointF[])dictionaryEntry.Key;
                if (V_CSclip(pointF[0].X, pointF[0].Y, pointF[1].X, pointF[1].Y) != 0)
                {
                    return dictionaryEntry.Value as TwoBindPointElement;
                }
            }
            return null;
        }


        /// <summary>
        /// находит составной участок 
        /// </summary>
        /// <param name="Number">номер участка</param>
        /// <param name="SubNumber">дробнолй номер участка</param>
        /// <returns></returns>
        public TwoBindPointElement FindSegmentByNum(int Number, int SubNumber)
        {
            // An exact match on number and sub-number is returned at once. Failing that, the
            // result is the last element seen with the right number, and null when no number
            // matches. For elements 4.1 and 4.2, a request for 4.3 returns 4.2.
            TwoBindPointElement twoBindPointElement0 = null;
            foreach (TwoBindPointElement twoBindPointElement in Elements)
            {
                if (twoBindPointElement.number==Number)
                {
                    twoBindPointElement0 = twoBindPointElement;
                    if (twoBindPointElement.subNumber() == SubNumber)
                    {
                        return twoBindPointElement;
                    }
                }
            }
            return twoBindPointElement0;
        }

        /// <summary>
        /// задание от-до движения по порядку TwoBindPointElement
        /// для forthMK для cutOutMK
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
		public int firstCast(Array group)
		{
			// With firstCast, secondCast and thirdCast, a group with bounds 0..4 is walked 0, 1,
			// 2, 3, 4. The R versions walk the same group 4, 3, 2, 1, 0.
			return group.GetLowerBound(0);
		}
		/// <summary>
		/// задание от-до движения по порядку TwoBindPointElement
		/// для forthMK для cutOutMK
        /// </summary>
        /// <param name="group"></param>
        /// <param name="i"></param>
        /// <returns></returns>
		public bool secondCast(Array group, int i)
		{
			return i <= group.GetUpperBound(0);
		}
		/// <summary>
		/// задание от-до движения по порядку TwoBindPointElement
		/// для forthMK для cutOutMK
        /// </summary>
        /// <param name="i"></param>
		public void thirdCast(ref int i)
		{
			i++;
		}
		/// <summary>
		/// задание от-до движения по порядку Array
		/// для cutOutList от +до-
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
		public int firstCastR(Array group)
        {
        	return group.GetUpperBound(0);
        }
		/// <summary>
		/// задание от-до движения по порядку Array
		/// для cutOutList от +до-
        /// </summary>
        /// <param name="group"></param>
        /// <param name="i"></param>
        /// <returns></returns>
		public bool secondCastR(Array group, int i)
        {
        	return i >= group.GetLowerBound(0);
        }
		/// <summary>
		/// задание от-до движения по порядку Array
		/// для cutOutList от +до-
        /// </summary>
        /// <param name="i"></param>
		public void thirdCastR(ref int i)
        {
        	i--;
        }

		/// <summary>
		/// задание от-до движения по порядку ArrayList
		/// для cutOutList от -до+
		/// </summary>
		/// <param name="arrayList"></param>
		/// <param name="i"></param>
		/// <returns></returns>
		public bool secondCastOrder(ArrayList arrayList, int i)
        {
        	// secondCastOrder and secondCastOrderR only test the index. The start index comes from
        	// the caller, as in GetSubCutOutList, which starts them next to a binary-search
        	// result.
        	return i < arrayList.Count;
        }
		/// <summary>
		/// задание от-до движения по порядку ArrayList
		/// для cutOutList от -до+
		/// </summary>
		/// <param name="arrayList"></param>
		/// <param name="i"></param>
		/// <returns></returns>
		public bool secondCastOrderR(ArrayList arrayList, int i)
        {
        	return i >= 0;
        }

        /// <summary>
        /// отрисовка группы элементов вдоль лучей
        /// </summary>
        /// <param name="graphics">экранный объект</param>
        private void subDraw(Graphics graphics, ref TwoBindPointElement[] rays, ref Color[] colors,
			ref PointF3D startPointF3D, bool dirOpposite, ref ExtenceF fragmentExtence, ListDictionary listDictionary, bool isCurrent)
        {
            Array group;
            Pen pen;

            // Walks each ray's group forward, or backward when dirOpposite is set, drawing every
            // knot from a running 3D point that DrawInGroup advances. Each ray restarts at
            // startPointF3D. After all rays, startPointF3D receives the end point of the last ray,
            // or (0,0,0) when rays is empty. lev counts positions from 1 whichever direction the
            // walk goes.
            float width = 0.3f;

			FirstCast firstCast;
			SecondCast secondCast;
			ThirdCast thirdCast;
			PointF3D tPointF3D = new PointF3D(0,0,0);
			Dir3D dir3D;

            for (var iy = 0; iy < rays.Length; iy++)
            {
				tPointF3D = startPointF3D;
                rays[iy].GetGroup(out group);

				if(dirOpposite){
					firstCast = new FirstCast(this.firstCastR);
					secondCast = new SecondCast(this.secondCastR);
					thirdCast = new ThirdCast(this.thirdCastR);
				}else{
					firstCast = new FirstCast(this.firstCast);
					secondCast = new SecondCast(this.secondCast);
					thirdCast = new ThirdCast(this.thirdCast);
				}


                for (int ik = firstCast.Invoke(group), lev=1; secondCast.Invoke(group, ik); thirdCast.Invoke(ref ik), lev++)
                {
                    dir3D = dirOpposite? rays[iy].dir3D.opposite : rays[iy].dir3D;
                    // colors is indexed by group position, so it needs at least as many entries as
                    // the group. An empty slot draws nothing; its pen is LightGray only when that
                    // slot's colour is LightGray and Gray otherwise.
                    if (group.GetValue(ik) == null)
                    {
                        pen = new Pen((colors[ik] == Color.LightGray) ? colors[ik] : Color.Gray, width);
                    }
                    else
                    {
                        pen = new Pen(colors[ik], width);                            
                        ((IConnect)group.GetValue(ik)).DrawInGroup(graphics,  ref tPointF3D, dir3D, 
							pen, ref fragmentExtence, isCurrent, lev, true);
                    }
                    pen.Dispose();
                }

				// With a real Graphics and a dictionary, the screen segment from the ray's start
				// to its end is recorded for FindSegment's dictionary overload. Each key is a new
				// array, and arrays compare by reference, so Add never meets a duplicate key.
				if (graphics != null && listDictionary!=null)
				{
					PointF[] raySegment= new PointF[]{ConvertPointF3DTo2D(startPointF3D), ConvertPointF3DTo2D(tPointF3D)};
					listDictionary.Add(raySegment, rays[iy]);	
				}


            }
			startPointF3D = tPointF3D;
        }

        /// <summary>
        /// Построчная подготовка данных экранных и 3D объекта
        /// для отрисовывания "ступенек"
        /// </summary>
        public void DrawFragment(Graphics graphics, ref ExtenceF fragmentExtence, ListDictionary listDictionary)
        {
            TwoBindPointElement[] rays;
            Color[] colors;
			PointF3D left=new PointF3D(0,0,0), right=new PointF3D(0,0,0);

            // Draws the fragment in four subDraw calls: the elements ahead from the origin, the
            // current element backward from the origin, the parallel neighbours from the end of
            // that walk, and the element behind from the same point. Only calls with a Graphics
            // clear and refill listDictionary, so a null Graphics keeps the previous hit map.
            if(graphics!=null)
			listDictionary.Clear();

            // Левая часть.
			right = left;
			colors = new Color[]{
				Color.Black     // MK
				,Color.Yellow   // 3BP
				,Color.Gray     // Null
				,Color.Blue
				,SystemColors.Control
			};
			currentElement.GetForthNeighbourhood(out rays);
            subDraw(graphics, ref rays, ref colors, ref right, false, ref fragmentExtence, listDictionary, false);
            
 	           // Правая часть. Рисуем то, что связано с текущим рёбром.
			right = left;
			left = new PointF3D(0,0,0);
			colors = new Color[]{
				Color.Red,
				Color.Yellow, 
				Color.Gray, 
				Color.Blue, 
				Color.Black
			};
			rays = new TwoBindPointElement[]{currentElement};
			
			// The current element is drawn with no dictionary, so it cannot be picked in the
			// fragment view, and isCurrent is true only for this call.
			subDraw(graphics, ref rays, ref colors, ref right, true, ref fragmentExtence, null, true);

			// left keeps the end point of the current element's walk. The parallel neighbours
			// start from it, and right is reset to it again before the element behind is drawn.
			left = right;
			colors = new Color[]{
				Color.Red,
				Color.LightGray,
                Color.LightGray,
                Color.LightGray,
                Color.LightGray
			};
			
			currentElement.GetParallelNeighbourhood(out rays);
			subDraw(graphics, ref rays, ref colors, ref right, false, ref fragmentExtence, listDictionary, false);

			colors = new Color[]{
				Color.LightGray,
				Color.LightGray,
				Color.LightGray,
				Color.LightGray,
                Color.Red
			};

			right = left;
  			// Правая часть перед рассчитываемой ветвью. 
            if (currentElement.backPath != null){
            	// The element behind is drawn only when both backPath and its backTwoBind exist.
            	rays = new TwoBindPointElement[]{currentElement.backPath.backTwoBind};
                if (currentElement.backPath.backTwoBind != null){
                    subDraw(graphics, ref rays, ref colors, ref right, true, ref fragmentExtence, listDictionary, false);
                }
            }
        }

		#region заявка на следующий номер (или группу следующих номеров)
		/// <summary>
		/// самый первый свободный номер
		/// для добавления номеров после участка, а так же после присоединения ветки
		/// </summary>
		/// <returns></returns>
		public uint NextFreeNumber()
		{
			// Lowest number not used by any Segment on the selected side.
			return NextFreeNumber(1);
		}
		/// <summary>
		/// заявка на группу следующих номеров - группы номеров добавляется при присоединения ветки, номер которой не определен
		/// </summary>
		/// <param name="count">какое колличество</param>
		/// <returns></returns>
		public uint NextFreeNumber(uint count)
		{
			// count 0 returns 1 at once. Otherwise candidates i = 1, 2, ... are tried until no
			// Segment number lies in i..i+count-1, and the list is rescanned for each candidate.
			// With numbers 1, 2 and 4, count 1 gives 3 and count 2 gives 5, because the range 3..4
			// hits 4. Only exact Segment types count, so the ventilator never blocks a candidate.
			if (count == 0)
			{
				return 1;
			}
			uint i = 0;
			IEnumerator enumerator;
			bool isGroupFree;

		nextCandidate:
			i++;

			enumerator = Elements.GetEnumerator(0, Elements.Count);
			isGroupFree = true;
			while (enumerator.MoveNext())
			{
				if (enumerator.Current.GetType().FullName == "ZENNEFEN.Segment")
				{
					Segment segment = (Segment)enumerator.Current;
					// Номер участка попадает в группу i..i+count-1 - группа с i занята.
					if (i <= segment.number && segment.number <= i + count - 1)
					{
						isGroupFree = false;
						break;
					}
				}
			}
			if (isGroupFree)
			{
				return i;
			}
			else
			{
				enumerator.Reset();
				goto nextCandidate;
			}
		}
		#endregion заявка на следующий номер (или группу следующих номеров)

		/// <summary>
		/// удаление сегмента
		/// </summary>
		/// <param name="trust">если либо один из узлов удаляемого участка узел без дроссельныйх элементов, то при указании trust==true введенная ранее информация о размерах узла не будет перезатираться</param>
		public void RemoveSegment(bool trust)
        {
			try
			{
				// BeginRemovement detaches the current element and reports the element before it,
				// which becomes current.
				TwoBindPointElement twoBindPointElementbeforeMK = null;
				currentElement.BeginRemovement(ref twoBindPointElementbeforeMK);
				Elements.Remove(currentElement);
				SelectSegment(twoBindPointElementbeforeMK);
                // Unless trust is set, the knot ahead of the remaining element is flagged
                // UnRedefKnot. AcceptDirsChanges and RecallKmc then treat it as needing
                // confirmation.
                if (!trust)
                {
                    twoBindPointElementbeforeMK.pathP.forthMK.conditionType |= ConditionType.UnRedefKnot;
                    CtrlUser.Instance.RaiseKnotUnRedef();
                }

				//обновляем Q по этодальней части //рекомендации для автомата - "от самого ближнего узла (О4) к самому дальнему"
				float q = 0; object chgQ = null;
                // Flows are recomputed from the element before the removed one, with a zero start
                // value; the ref outputs are not read afterwards.
                twoBindPointElementbeforeMK.setQ(true, ref q, ref chgQ);

                // someChg empties the end-segment cache that VNumerize relies on. Overlaps are
                // then recounted with SuspendSubDraw on, so only the final repaint draws.
                SuspendSubDraw = true;
                someChg();
                UpdateOverlapInfoAll();
                SuspendSubDraw = false;

				CtrlUser.Instance.RaiseCurrentChanged(currentElement);
				CtrlUser.Instance.RaiseRepaint();
				CtrlUser.Instance.RaiseCallSVentOperation(currentElement.outPoint);
            }
            catch (ExConstruction ec)
            {
                CtrlUser.Instance.RaiseStatusMessageOccur(ec.Message);
            }
        }

		public void RemoveBranch()
        {
			try
			{
				// Removes the current element and everything after it, then makes the element
				// before it current.
				TwoBindPointElement twoBindPointElement = currentElement;
				TwoBindPointElement twoBindPointElementBeforeMK = null;

				twoBindPointElement.BeginRemovementBranch(ref twoBindPointElementBeforeMK);

				//удаляем из this.elements элементы удаленной ветви
				AffectElement2[] AffectElement2Array = new AffectElement2[]{
																				new AffectElement2(invokeSegment), null, null
																			};
				ArrayList removedElements = new ArrayList();
				object o = removedElements;
				// The removed branch is cut from its back link before its elements are collected,
				// as CopyBranch does before serializing. The removed list is then used to drop
				// exactly those elements from Elements.
				twoBindPointElement.backPath = null;
				twoBindPointElement.DoUntilEnd(new string[] { "AddToTempArrayList", null, null }, AffectElement2Array, ref o);

				//удаляем из коллекции this.elements все, что удалено в ветке
				foreach (object oi in removedElements)
				{
					Elements.Remove(oi);
				}

				SelectSegment(twoBindPointElementBeforeMK);
				// The remaining chain gets its flows recomputed starting from conventionQ, which
				// is the last flow entered through SetQ, or 300 by default.
				float q = conventionQ; object chgQ = null;
				twoBindPointElementBeforeMK.setQ(false, ref q, ref chgQ);

                someChg();


                SuspendSubDraw = true;
                UpdateOverlapInfoAll();
                SuspendSubDraw = false;

                CtrlUser.Instance.RaiseCurrentChanged(currentElement);
				CtrlUser.Instance.RaiseRepaint();
				CtrlUser.Instance.RaiseCallSVentOperation(currentElement.outPoint);
            }
            catch (ExConstruction ec)
            {
                CtrlUser.Instance.RaiseStatusMessageOccur(ec.Message);
            }
        }

        //временная для тестов
        public void GetConventionLengthFromAcad(IntPtr Handle)
        {
            // Asks the external CAD link for a distance with tolerance 0.001. A result of 0 counts
            // as no answer, and conventionLength keeps its value.
            double eps=0.001;
            float x = (float)AcadLink.Acad_getDistOrArea(Handle, eps, "dist");
            if (x != 0)
            {
                conventionLength = x;
            }
        }

        /// <summary>
        /// добавление сегмента
        /// </summary>
        /// <param name="dir3D">направление</param>
        /// <param name="isInsertBefore">вставка перед текущим участком: какое-то непустое значение; вставка в коней текущего участка: null</param>
        public void AddSegment(ref Dir3D dir3D, ref object isInsertBefore)
        {

            // The count is checked before adding. With 25 elements a segment is still added,
            // making 26, and the next attempt is refused.
            if (Elements.Count > 25)
            {
                CtrlUser.Instance.RaiseStatusMessageOccur("В демоверсии ограничение: добавление участка возможно при общем количестве составных частей всех участков не более 25");
                return;
            }

            try
            {
                Segment newSegment = null;

                // BeginAddment creates newSegment and decides isInsertBefore. The (bool) cast
                // below requires a boxed bool there.
                currentElement.BeginAddment(ref dir3D, ref newSegment, ref isInsertBefore);

                // A segment inserted before the current one starts a new numbered run with the
                // lowest free number. A segment added at the end continues the current run's
                // number.
                if ((bool)isInsertBefore)
                {
                    newSegment.number = NextFreeNumber();
                }
                else
                {
                    newSegment.number = currentElement.number;
                }

                // Overlaps are checked before the new segment joins Elements, against every
                // element from index 0.
                UpdateOverlapInfo(newSegment, 0/* всегда включает выделенный сегмент*/, true);

                Elements.Add(newSegment);

                // Flows along the new segment are recomputed from a zero start value.
                float q = 0; object o = null;
                newSegment.setQ(false, ref q, ref o);

                SelectSegmentAndFresh(newSegment);
                someChg();

                if (isInsertBefore != null)
                {
                    CtrlUser.Instance.RaiseRepaint();
                }
                CtrlUser.Instance.RaiseCallSVentOperation(currentElement.outPoint);
            }
            catch (ExConstruction ec)
            {
                CtrlUser.Instance.RaiseStatusMessageOccur(ec.Message);
            }
        }
        /// <summary>
        /// вставка конфузора/дроссорга/диффузора
        /// </summary>
        public void InsKD()
        {
            Segment segment = currentElement as Segment;
            if (segment != null)
            {
                // The current segment's length is halved and a new pX-direction segment is
                // inserted before it through AddSegment; a 4-unit segment becomes 2 units.
                segment.length = segment.length / 2;
                Dir3D dir3D;
				Dir3D.GetDir3D(PoluOs.pX , out  dir3D);
                object isInsertBefore = true;
                this.AddSegment(ref dir3D, ref isInsertBefore);
            }
            else
            {
                CtrlUser.Instance.RaiseStatusMessageOccur("Конфузор/диффузор/дроссель вставляется только на участок...");
            }
        }
        
        /// <summary>
        /// удаление конфузора/дроссорга/диффузора
        /// </summary>
        public void RemoveKD()
        {
            Segment segment = currentElement as Segment;
            if (segment != null)
            {
                Knot knot1 = segment.pathP.forthMK;
                Knot knot2 = segment.backPath.backMK;
                bool isRemovable = true;

                // If the knot ahead is a Grade or Shiber, the segment after it becomes current and
                // is removed, and its length is added to the original segment. If only the knot
                // behind is one and a Segment lies behind, that segment takes the length and the
                // current one is removed. Lengths 2 and 3 leave one segment of 5. The removal
                // passes trust, so the knot is not flagged for redefinition.
                if( knot1 is Grade || knot1 is Shiber){
                    currentElement = segment.pathP.forthTwoBind;
                    segment.length = segment.pathP.forthTwoBind.length + segment.length;
                }else if((knot2 is Grade || knot2 is Shiber) && (segment.backPath.backTwoBind is Segment)){
                    segment.backPath.backTwoBind.length = segment.backPath.backTwoBind.length + segment.length;
                }else{
                    isRemovable = false;
                }
                
                if (isRemovable)
                {
                    this.RemoveSegment(true);
                    return;
                }
            }
            // Also reached for elements that are not segments, with the same message.
            CtrlUser.Instance.RaiseStatusMessageOccur("удаляемый Конфузор/диффузор/дроссель должен находиться спереди текущего участка...");            
        }
		/// <summary>
		/// Обновляет информацию по пересечениям
		/// </summary>
		/// <param name="element">Сегмент с пересечениями</param>
		/// <param name="index">Индекс, с которого проверяются составные части</param>
		/// <param name="IsAddPoints">Логическая. true - добавить пересечение(я),
		/// false - удалить</param>
		public void UpdateOverlapInfo(IVector3D element, int index, bool IsAddPoints)
        {
            // Compares element with every Segment from index onward, skipping element itself and
            // its direct neighbours, which always meet it at a shared end. With IsAddPoints false
            // the same cases remove points and decrement counters, undoing an earlier call with
            // true.
            IEnumerator iE = Elements.GetEnumerator(index, Elements.Count - index);
            TwoBindPointElement twoBind;

            PointF intersectPoint;

			TwoBindPointElement[] neighbours;
			((TwoBindPointElement)element).GetNeighbourhood(out neighbours);
			IEnumerator neighbourEnumerator = neighbours.GetEnumerator();

            while (iE.MoveNext())
            {
                twoBind = (TwoBindPointElement)iE.Current;

                // An exact type-name test, so only plain Segment instances take part.
                if (!ReferenceEquals(element, twoBind) && twoBind.GetType().FullName == "ZENNEFEN.Segment")
                {
                    neighbourEnumerator.Reset();
                    bool isNeighbour = false;
                    while (neighbourEnumerator.MoveNext())
                    {
                        if (ReferenceEquals(neighbourEnumerator.Current, twoBind))
                        {
                            isNeighbour = true;
                            break;
                        }
                    }
                    if (!isNeighbour)
                    {
                        switch (GetOverlapType3D(element, (IVector3D)twoBind, out intersectPoint))
                        {
                            // element passes under the other one, so the crossing point is stored
                            // on element itself.
                            case OverlapType3D.IsUnder://проходит под сегментом - либо удаление точки либо добавление
                                if (IsAddPoints)
                                {
                                    (element).axonoVector.AddIntersectPoint(intersectPoint);
                                }
                                else
                                {
                                    (element).axonoVector.RemoveIntersectPoint(intersectPoint);
                                }
                                break;
                            // element passes over the other one, so the point is stored on the
                            // other segment. Unless SuspendSubDraw is set, that segment is hidden
                            // and shown again around the change.
                            case OverlapType3D.IsAbove:	//проходит над сегментом - всегда добавление точки
                                if (!SuspendSubDraw)
                                {
                                    CtrlUser.Instance.RaiseCallSVentOperation(new dgDrawSelf(twoBind.HideSelf)); //требует перерисовки пересекаемого сегмента
                                }
                                if (IsAddPoints)
                                {
									((IVector3D)twoBind).axonoVector.AddIntersectPoint(intersectPoint);
                                }
                                else
                                {
									((IVector3D)twoBind).axonoVector.RemoveIntersectPoint(intersectPoint);
                                }
                                if (SuspendSubDraw)
                                {
                                    break;
                                }
                                CtrlUser.Instance.RaiseCallSVentOperation(new dgDrawSelf(twoBind.ShowSelf));
                                break;
                            // Near-misses, and below exact crossings, are counted on both segments
                            // instead of being stored as points.
                            case OverlapType3D.IsCloseness:
                                if (IsAddPoints)
                                {
                                    ((Segment)twoBind).ClosenessCount = ((Segment)twoBind).ClosenessCount + 1;
                                    ((Segment)element).ClosenessCount = ((Segment)element).ClosenessCount + 1;
                                }
                                else
                                {
                                    ((Segment)twoBind).ClosenessCount = ((Segment)twoBind).ClosenessCount - 1;
                                    ((Segment)element).ClosenessCount = ((Segment)element).ClosenessCount - 1;
                                }
                                if (SuspendSubDraw)
                                {
                                    break;
                                }
                                CtrlUser.Instance.RaiseCallSVentOperation(new dgDrawSelf(twoBind.ShowSelf));
                                break;
                            case OverlapType3D.IsIntersect:  //почти тоже pIsAbove
                                if (IsAddPoints)
                                {
                                    ((Segment)twoBind).IntersectionsCount += 1;
                                    ((Segment)element).IntersectionsCount = ((Segment)element).IntersectionsCount + 1;
                                }
                                else
                                {
                                    ((Segment)twoBind).IntersectionsCount = ((Segment)twoBind).IntersectionsCount - 1;
                                    ((Segment)element).IntersectionsCount = ((Segment)element).IntersectionsCount - 1;
                                }
                                if (!SuspendSubDraw)
                                {
                                    CtrlUser.Instance.RaiseCallSVentOperation(new dgDrawSelf(twoBind.ShowSelf));
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Возвращает тип (положение) пересечения в проекции на
        /// фронтальную плоскость ZxY, где X направлен от пользователя.
        /// </summary>
        /// <param name="firstVector">Первый сегмент для проверки</param>
        /// <param name="secondVector">Второй сегмент для проверки</param>
        /// <param name="intersectPoint">Точка пересечения в проекции</param>
        /// <returns></returns>
        public static OverlapType3D GetOverlapType3D(IVector3D firstVector, IVector3D secondVector, out PointF intersectPoint)
        {
            intersectPoint = new PointF(0, 0);

			// The segments are first crossed in the axonometric projection, and no crossing means
			// NoOverlap. Otherwise the y of each segment at the crossing decides the result.
			if (!AxonoVector.IsIntersects(new AxonoVector(firstVector.inPointF3D, firstVector.outPointF3D), new AxonoVector(secondVector.inPointF3D, secondVector.outPointF3D), out intersectPoint))
            {
                return OverlapType3D.NoOverlap;
            }
            PointF3D pointF3DFirst = firstVector.GetOverlapPointF3D(intersectPoint);
            PointF3D pointF3DSecond = secondVector.GetOverlapPointF3D(intersectPoint);
            //если есть пересечение, то можно высчитать положение точки в сегменте...
			if (FSingle.F1EqualF2(pointF3DFirst.y, pointF3DSecond.y))
			{
				return OverlapType3D.IsIntersect;
			}

            // Equal y within FSingle tolerance is IsIntersect. A difference above closeness (0.01)
            // is IsUnder or IsAbove by sign, and anything between is IsCloseness. y 0.5 against
            // 0.2 differs by 0.3, so IsUnder. 0.205 against 0.2 differs by 0.005, so IsCloseness
            // unless FSingle counts the two as equal.
            if (pointF3DFirst.y-pointF3DSecond.y > closeness)
            {
                return OverlapType3D.IsUnder;
            }
            if (pointF3DFirst.y - pointF3DSecond.y < -closeness)
            {
                return OverlapType3D.IsAbove;
            }
            return OverlapType3D.IsCloseness;
        }

      

		#region раскрутка номеров на все элементы
		protected ArrayList lastUchs
		{
			get
			{
				// Per-side cache of end segments that VNumerize fills. The field is
				// [NonSerialized], so the cache is rebuilt lazily after loading.
				if (_lastUchs == null)
				{
					_lastUchs = new ArrayList[]{new ArrayList(), new ArrayList()} ;
				}
                return _lastUchs[((int)SVent.selectedSystemType)];
			}
		}
		protected void someChg()
		{
            // Every structural edit that calls this empties the cache, so the next VNumerize(bool)
            // recomputes the numbering.
            lastUchs.Clear();
			IsChangedForSave = true;
		}
		[NonSerialized]
		private ArrayList[] _lastUchs;
       
        public void VNumerize(bool check)
        {
            // Recomputes only when the cache is empty, that is on first use or after someChg.
            if (lastUchs.Count == 0)
            {
                VNumerize();
            }
        }

		private void VNumerize()
		{
			// Every VNumber is reset to -1, then each end segment (a Segment whose pathP.IsLast())
			// numbers its chain through VNumerize, which returns a length in len. An end whose
			// length exceeds the previous end's goes to the front of lastUchs, and any other goes
			// to the back. Ends A, B, C with lengths 3, 5, 2 end up ordered B, A, C.
			lastUchs.Clear();
			int len;
            int max = 1;

            foreach (TwoBindPointElement twoBindPointElement in Elements)
            {
                twoBindPointElement.VNumber = -1;
            }
            
            foreach (TwoBindPointElement twoBindPointElement in Elements)
			{
                if (twoBindPointElement is Segment && twoBindPointElement.pathP.IsLast())
				{
					len=1;
					twoBindPointElement.VNumerize(ref len);
                    if (max < len)
					{
						lastUchs.Insert(0, twoBindPointElement);
					}
					else
					{
						lastUchs.Add(twoBindPointElement);
					}
                    max = len;
				}
			}
		}
		#endregion раскрутка номеров на все элементы

		#region Минимизация и максимизация Vfact 
        private void DefineMinMaxF(TwoBindPointElement twoBindPointElement)
        {
            // ventilatorNumber is the VNumber of the element right after the ventilator, or 1 when
            // there is none, so VNumerize must have run first, as PrepareV ensures. Two VKoef
            // bounds built from the MyConfig VOther... From and To settings travel as one array to
            // DefineMinMaxF on segments and the ventilator, and to ReportMinMaxF on knots.
            int gateNumber = 1;
            int ventilatorNumber;
            if (this.ventilator.pathP.forthTwoBind != null)
            {
                ventilatorNumber = this.ventilator.pathP.forthTwoBind.VNumber;
            }
            else
            {
                ventilatorNumber = 1;
            }

            // зона неизвестного пока намерения по заданию скоростей
            VKoef[] arrayVkoefs =  new VKoef[]{
				new VKoef(MyConfig.Instance.VOtherGateFrom, MyConfig.Instance.VOtherVentilatorFrom,
				gateNumber, ventilatorNumber, 1),
				new VKoef(MyConfig.Instance.VOtherGateTo, MyConfig.Instance.VOtherVentilatorTo,
				gateNumber, ventilatorNumber, 1)
			};

            AffectElement2[] AffectElement2Array = new AffectElement2[]{
				new AffectElement2(invokeSegmentVentilator),
				null,
				new AffectElement2(invokeKnot)
			};

            object o = arrayVkoefs;
            twoBindPointElement.DoUntilEnd(new string[] { "DefineMinMaxF", null, "ReportMinMaxF" }, AffectElement2Array, ref o);
            IsChangedForSave = true;
        }
        private void ResetSwapBxH()
        {
            // Runs ResetSwapBxH on the ventilator and on everything DoUntilEnd reaches from it,
            // with one empty ListDictionary shared by all the calls.
            AffectElement2[] AffectElement2Array = new AffectElement2[]{
				new AffectElement2(invokeSegmentVentilator),
				null,
				null
			};
            object o = new ListDictionary();
            this.ventilator.DoUntilEnd(new string[] { "ResetSwapBxH", null, null }, AffectElement2Array, ref o);
        }
		#endregion Минимизация и максимизация Vfact


		#region задание управляющих и тестовых значений в структуре по элементам
		private void ResetValid(IConnect startElement)
		{
			// Calls ResetValid with false on every IConnect from startElement on. invokeIConnect
			// throws if the walk meets anything else.
			AffectElement2[] AffectElement2Array = new AffectElement2[]{
				new AffectElement2(invokeIConnect),
				null,
				null
			};

			object o = false;
			startElement.DoUntilEnd(new string[] { "ResetValid", null, null }, AffectElement2Array, ref o);
		}
		#endregion задание управляющих и тестовых значений в структуре по элементам

		#region взаимодействие с защитой и логгированием
		public void ApplyFilter_(ref ListDictionary listDictionary)
		{
			object o = listDictionary;
			// With a "Chain" key the filter runs from the current segment back to the ventilator
			// through DoUntilThis; otherwise it runs over the whole side from the ventilator's
			// pathP. Repaint and selection events follow in every case, including when no segment
			// was current.
			if (listDictionary.Contains("Chain"))
			{
				AffectElement2 AffectElement2 = new AffectElement2(invokeSegment);
				Segment segment = currentElement as Segment;
				if (segment != null)
				{
					segment.DoUntilThis(ventilator, "ApplyFilter", AffectElement2, ref o);
				}
				else
				{
					CtrlUser.Instance.RaiseStatusMessageOccur("Для выделения цепочки выбрать любой участок");
				}

			}
			else
			{
				AffectElement2[] AffectElement2Array = new AffectElement2[]{
				new AffectElement2(invokeSegment),
				null,
				null
                };
                ventilator.pathP.DoUntilEnd(new string[] { "ApplyFilter", null, null }, AffectElement2Array, ref o);
			}
		    CtrlUser.Instance.RaiseRepaint();
            CtrlUser.Instance.RaiseSelectionsChanged();
		}

		public void UpdateProp_(ref ListDictionary listDictionary, string updateWhat)
		{
			AffectElement2[] AffectElement2Array = new AffectElement2[]{
				new AffectElement2(invokeSegment),
				null,
				null
			};
			object o = listDictionary;
			
			// UpdateSelected applies UpdatePropSelected over the whole side. Update applies
			// UpdateProp along the current segment's run in both directions. Any other string does
			// nothing.
			if (updateWhat == "UpdateSelected")
			{
                ventilator.pathP.DoUntilEnd(new string[] { "UpdatePropSelected", null, null }, AffectElement2Array, ref o);
                IsChangedForSave = true;
			}
			else if (updateWhat == "Update")
			{
                if (currentElement.GetType().FullName == "ZENNEFEN.Segment")
                {
                    ((Segment)currentElement).DoUntilEndOfCutOut(true, "UpdateProp", AffectElement2Array[0], ref o);
                    ((Segment)currentElement).DoUntilEndOfCutOut(false, "UpdateProp", AffectElement2Array[0], ref o);
                    IsChangedForSave = true;
                }
                else
                {
                    CtrlUser.Instance.RaiseStatusMessageOccur("Значения скоростей справедливы только для участков...");
                    return;
                }
			}

		}
        public void TestProp_(ref ListDictionary listDictionary, string testWhat)
        {
            AffectElement2[] AffectElement2Array = new AffectElement2[]{
				new AffectElement2(invokeSegment),
				null,
				null
			};
            object o = listDictionary;

            // TestSelected walks the whole side. Test calls TestProp on the current element
            // itself, which must be exactly a Segment or a Ventilator.
            if (testWhat == "TestSelected")
            {
                this.ventilator.pathP.DoUntilEnd(new string[] { "TestPropSelected", null, null }, AffectElement2Array, ref o);
            }
            else if (testWhat == "Test")
            {
                if (currentElement.GetType().FullName == "ZENNEFEN.Segment" ||
                    currentElement.GetType().FullName == "ZENNEFEN.Ventilator")
                {
                    currentElement.TestProp(ref o);
                }
                else
                {
                    CtrlUser.Instance.RaiseStatusMessageOccur("Значения скоростей справедливы только для участков или вентилятора...");
                    return;
                }
            }
        }

        public void XSelectBranch(TwoBindPointElement element, PRESENTATION.SelectVariant flag = PRESENTATION.SelectVariant.Invert)
		{
			AffectElement2[] AffectElement2Array = new AffectElement2[]{
				new AffectElement2(invokeSegment), null, null
			};

			// Applies AffectCondition with the SelectVariant, Invert by default, to every element
			// DoUntilEnd reaches from element.
			object o = flag;
			element.DoUntilEnd(new string[] { "AffectCondition", null, null }, AffectElement2Array, ref o);

			CtrlUser.Instance.RaiseRepaint();
			CtrlUser.Instance.RaiseSelectionsChanged();
		}

		public void XSelectTwoBind(TwoBindPointElement element, PRESENTATION.SelectVariant flag)
		{
			AffectElement2[] AffectElement2Array = new AffectElement2[]{
				new AffectElement2(invokeSegment), new AffectElement2(invokeSegment), new AffectElement2(invokeSegment)
			};
			object o = flag;

			// Affects only the segment's run, in both directions, then makes element current.
			Segment segment = element as Segment;
			if (segment != null)
			{
				segment.DoUntilEndOfCutOut(true, "AffectCondition", AffectElement2Array[0], ref o);
				segment.pathP.DoUntilEndOfCutOut(false, "AffectCondition", AffectElement2Array[0], ref o);

				SelectSegment(element);

				CtrlUser.Instance.RaiseSelectionsChanged();
			}
			else
			{
				CtrlUser.Instance.RaiseStatusMessageOccur("Не предусмотрено выделение объектов, не являющихся участками...");
				return;
			}
		}

		private void _Stat(int pass, Knot startKnot)
		{
			// Stat calls on every IConnect from startKnot share this dictionary. "Pass" names the
			// pass, and each total is seeded with 0f.
			ListDictionary listDictionary = new ListDictionary();
			object o = listDictionary;
			listDictionary["Pass"] = pass;

			AffectElement2[] AffectElement2Array = new AffectElement2[]{
				new AffectElement2(invokeIConnect),
				null,
				null
			};
			string[] keys = new string[] { "SummDisbalance", "RatingSummDisbalance", "Count", "SMaterial" };
			for (int i = 0; i < keys.Length; i++)
			{
				listDictionary[keys[i]] = (float)0;
			}

			startKnot.DoUntilEnd(new string[] { "Stat", null, null }, AffectElement2Array, ref o);

			// Totals are read back as float, and a key set to null reads as 0.
			float[] totals = new float[keys.Length];
			for (int i = 0; i < keys.Length; i++)
			{
				object oi = listDictionary[keys[i]];
				totals[i] = (oi != null) ? (float)oi : 0;
			}
			CtrlUser.Instance.RaiseStatusMessageOccur(string.Format(
				"Условная общая невязка: {0}, оценочная невязка: {1}, количество неувязанных тройников: {2}",
				totals[0].ToString("0", MyConfig.numberFormatInfo),
				totals[1].ToString("0", MyConfig.numberFormatInfo),
				totals[2].ToString("0", MyConfig.numberFormatInfo)
				)
			);
            // SMaterial is shown divided by 1000.
            CtrlUser.Instance.RaiseStatusMessageOccur(string.Format(
				"Площадь воздуховодов, м2 {0}",
				(totals[3]/1000).ToString("0", MyConfig.numberFormatInfo)
				)
			);
 
			// Shares of Pfull: Pfull 400 with RLfull 300 gives 75 and 25.
			CtrlUser.Instance.RaiseStatusMessageOccur(string.Format(
				"Полные потери, Па: {0}, удельные, %: {1}, местные, %: {2}",
				ventilator.Pfull.ToString("0", PRESENTATION.Chief.numberFormatInfo),
				(100 * ventilator.RLfull / ventilator.Pfull).ToString("0", PRESENTATION.Chief.numberFormatInfo),
				(100 * (ventilator.Pfull - ventilator.RLfull) / ventilator.Pfull).ToString("0", PRESENTATION.Chief.numberFormatInfo)
				)
			);
		}

		#endregion взаимодействие с защитой и логгированием

		#region различные расчеты
        public bool PseudoCalc(int CalcType, int pass)
        {
            // Restores the cut-outs stored for this pass on the knots from the one ahead of the
            // ventilator, then recalculates the whole side with them. "Succes" is seeded true and
            // tells whether the stored results were available. The method returns true in every
            // case.
            TwoBindPointElement elementToCalc = null;
            TwoBindPointElement keepCurrentElement = currentElement;
            Knot startKnot=null;
            startKnot = ventilator.pathP.forthMK;
            elementToCalc = ventilator;
            AffectElement2[] AffectElement2Array = new AffectElement2[]{
				new AffectElement2(invokeKnot), null, null
			};

            object o = new ListDictionary();
            (o as ListDictionary)["Pass"] = pass;
            (o as ListDictionary)["Succes"] = true;
            CtrlUser.Instance.RaiseStatusMessageOccur(string.Format(
				"Установка сохраненных сечений...", pass));
            startKnot.DoUntilEnd(new string[] { "ReloadCutOutCombination", null, null }, AffectElement2Array, ref o);
            if (!Convert.ToBoolean((o as ListDictionary)["Succes"]))
            {
                CtrlUser.Instance.RaiseStatusMessageOccur(string.Format(
                    "Промежуточные результаты прохода №{0} недоступны.", pass));
            }
            SelectSegmentAndFresh(keepCurrentElement);
            this.SimpleCalc(pass, elementToCalc);


            return true;

        }
		public bool PrepareV(int CalcType)
		{
			// Preparation before balancing: flows from the ventilator, end-segment numbering, then
			// minimum and maximum sections from the start element (the ventilator for CalcType 1,
			// the current element for 2). IsCalculating is set for the duration and cleared in
			// finally, even when an exception other than the two caught ones escapes.
			bool isNotErrors = false;

			MyConfig.setStatusFlag(StatusFlagType.IsCalculating);


			TwoBindPointElement elementToCalc = null;
			switch (CalcType)
			{
				case 1:
					elementToCalc = ventilator;
					break;
				case 2:
					elementToCalc = currentElement;
					break;
			}
			try
			{
				//расчет Q
				CtrlUser.Instance.RaiseStatusMessageOccur("Расчет Q...");
				float q = 0; object o = null;
				ventilator.setQ(false, ref q, ref o);

				//определение ориентировочных скоростей
				CtrlUser.Instance.RaiseStatusMessageOccur("Определение ориентировочных скоростей");
				this.VNumerize();
 
				//определение минимальных сечений
				CtrlUser.Instance.RaiseStatusMessageOccur("Определение ориентировочных сечений");
				DefineMinMaxF(elementToCalc);
 
				isNotErrors = true;
			}
			catch (SVUserBreakException)
			{
				CtrlUser.Instance.RaiseStatusMessageOccur("Расчет прерван пользователем...");
				isNotErrors = false;
			}
			catch (ExCalculation ex)
			{
				CtrlUser.Instance.RaiseStatusMessageOccur(ex.Message);
				isNotErrors = false;
			}
			finally
			{
				MyConfig.clearStatusFlag(StatusFlagType.IsCalculating);
			}

			return isNotErrors;
		}		

		public bool GeneralCalc(int CalcType)
		{
            // A plain calculation from the ventilator runs first. CalcType 1 balances from the
            // knot ahead of the ventilator. CalcType 2 balances from the current element's run,
            // and falls back to 1 when the ventilator is current.
            this.SimpleCalc(0, ventilator);
			TwoBindPointElement keepCurrentElement;
			TwoBindPointElement elementToCalc = null;

            // Timings in ticks go into MyConfig.SpecTimer: GeneralCalc covers the whole call,
            // Usual runs from its last reset, and Usual is added into SummUsual at the end.
            var timer = MyConfig.SpecTimer;
            timer["GeneralCalc"] = System.DateTime.Now.Ticks;
            timer["SummForbidden"] = 0L;
            timer["SummUsual"] = 0L;

            timer["Usual"] = System.DateTime.Now.Ticks;

            TwoBindPointElement[] parallels = new TwoBindPointElement[1];
			Knot startKnot=null;
			keepCurrentElement = currentElement;
			AffectElement2[] AffectElement2Array;
			switch (CalcType)
			{
				case 1:
					startKnot = ventilator.pathP.forthMK;
					elementToCalc = ventilator;
					MyConfig.setStatusFlag(StatusFlagType.IsFullBalancing);
					break;
				case 2:
                if (keepCurrentElement == ventilator)
                {
                    goto case 1;
                }
                else
                {
                    object o = null;
                    // This call is used only for its result and for the knot it leaves in o, which
                    // become elementToCalc and startKnot.
                    elementToCalc = currentElement.DoUntilEndOfCutOut(true, "", null, ref o) as TwoBindPointElement;
                    startKnot = o as Knot;
                    if (elementToCalc != null)
                    {
                        elementToCalc.GetParallelNeighbourhood(out parallels);
                        if (parallels[0] != null)
                        { 
                            // The parallel neighbour is marked IsBranchFixed for the calculation
                            // and released after it.
                            parallels[0].IsBranchFixed = true;
                        }
                    }
                        
                }
                MyConfig.setStatusFlag(StatusFlagType.IsPartBalancing);
					break;
			}
			PRESENTATION.Chief.IsStatusBlink = false;
			bool isBalanced = false;

            // Balancing runs only when PrepareV succeeds. The selection refresh and flag clearing
            // after this block run in every case.
            if (this.PrepareV(CalcType))
            {
                try
                {
                    CtrlUser.Instance.RaiseStatusMessageOccur("Анализ переворотов воздуховодов для правильного определения высоты и ширины...");
                    this.ResetSwapBxH();

                    CtrlUser.Instance.RaiseStatusMessageOccur("Выбор минимальных сечений");
                    AffectElement2Array = new AffectElement2[]{ new AffectElement2(invokeKnot), null, null };
                    object o = null;
                    startKnot.DoUntilEnd(new string[] { "ResetCutOutCombination", null, null }, AffectElement2Array, ref o);

                    // A break raised during the section reset, or an undefined knot it found,
                    // aborts balancing through SVBreakException.
                    if (MyConfig.testStatusFlag(StatusFlagType.IsBreaking | StatusFlagType.WaitingForKnotRefresh))
                    {
                        MyConfig.clearStatusFlag(StatusFlagType.IsBreaking | StatusFlagType.WaitingForKnotRefresh);
                        MyConfig.setStatusFlag(StatusFlagType.SVent);
                        throw new SVBreakException();
                    }



                    // Balance receives worseKnot by ref, and its link is selected when balancing
                    // fails.
                    GuiltyKnot worseKnot = new GuiltyKnot(0, -1, null);
                    MyConfig.stackVariantCount.Clear();

                    timer["Usual"] = System.DateTime.Now.Ticks;
                    // Pass 0 always runs. Further passes run only when pass 0 balances: pass 1
                    // when BalancePassCount exceeds 1, then passes 2 to BalancePassCount-1. Each
                    // further pass is followed by SimpleCalc and _Stat, so the default 10 gives
                    // passes 0 through 9.
                    isBalanced = startKnot.Balance(0, true, ref worseKnot);
                    this.SimpleCalc(0, elementToCalc);


                    if (isBalanced)
                    {
                        // From pass 1 on, each pass runs whatever the previous one returned, and
                        // isBalanced keeps the last pass's result.
                        if (SVent.BalancePassCount - 1 != 0)
                        {
                            _Stat(0, startKnot);
                            CtrlUser.Instance.RaiseStatusMessageOccur("Установка максимально-возможного сечения на наиболее нагруженные ветки");
                            isBalanced = startKnot.Balance(1, true, ref worseKnot);
                            this.SimpleCalc(1, elementToCalc);
                            _Stat(1, startKnot);
                            if (SVent.BalancePassCount - 1 != 1)
                            {
                                for (int i = 2; i < SVent.BalancePassCount; i++)
                                {
                                    CtrlUser.Instance.RaiseStatusMessageOccur(string.Format(
                                        "Установка оптимальных сечений, осталось проходов {0}", SVent.BalancePassCount - i));
                                    isBalanced = startKnot.Balance(i, true, ref worseKnot);
                                    this.SimpleCalc(i, elementToCalc);
                                    _Stat(i, startKnot);
                                }
                            }
                        }
                    }

                    if (isBalanced)
                    {
                        SelectSegmentAndFresh(keepCurrentElement);
                        CtrlUser.Instance.RaiseStatusMessageOccur("Расчет закончен успешно");
                    }
                    else
                    {
                        SelectSegmentAndFresh(worseKnot.link);
                        CtrlUser.Instance.RaiseStatusMessageOccur("Вариантов не найдено, см. черный узел");
                    }
                }
                catch (SVBreakException)
                {
                    // A break shows MyConfig.message when it is set, then clears it, and selects
                    // the element left in MyConfig.data.
                    CtrlUser.Instance.RaiseStatusMessageOccur(MyConfig.message ?? "Расчет с увязкой прерван ...");
                    MyConfig.message = null;
                    MyConfig.clearStatusFlag(StatusFlagType.IsBreaking);
                    TwoBindPointElement breakElement = MyConfig.data as TwoBindPointElement;
                    if( breakElement!=null){
                        SelectSegmentAndFresh(breakElement);
                    }
                }
                catch (ExCalculation ex)
                {
                    SelectSegmentAndFresh(ex.UserData as TwoBindPointElement);
                    CtrlUser.Instance.RaiseStatusMessageOccur(ex.Message);
                }
            }

			SelectSegmentAndFresh(currentElement);
			MyConfig.clearStatusFlag(StatusFlagType.IsBalancing);
			PRESENTATION.Chief.IsStatusBlink = true;
            // Releases the neighbour fixed for partial balancing; the array keeps null for a full
            // calculation.
            if (parallels[0] != null)
            {
                parallels[0].IsBranchFixed = false;
            }

            timer["GeneralCalc"] = System.DateTime.Now.Ticks - (long)timer["GeneralCalc"];

            timer["Usual"] = System.DateTime.Now.Ticks - (long)timer["Usual"];
            timer["SummUsual"] = (long)timer["SummUsual"] + (long)timer["Usual"];

			return isBalanced;
		}
		

		public void SimpleCalc2()
		{
            // Recomputes flows from the ventilator with a zero start, then runs pass 0 over the
            // whole side.
            float q=0;
            Object chgQ=null;
            this.ventilator.setQ(false, ref q, ref chgQ);
            
            this.SimpleCalc(0, ventilator);
		}
		public void SimpleCalc(int pass, TwoBindPointElement startElement)
		{
			// The Simple flag is set for the run and cleared in finally, which also covers the
			// early return after a break. A NaN pressure result is reported as a partial
			// calculation.
			MyConfig.setStatusFlag(StatusFlagType.Simple);
			ResetValid(startElement);

			CtrlUser.Instance.RaiseStatusMessageOccur("Выполнение расчета с текущими сечениями...");
			float p;
            TwoBindPointElement cursorOver = currentElement;

			try
			{
                float R;
                startElement.SimpleCalc(out p, out R, pass);
				
			}
			catch (SVBreakException)
			{
				CtrlUser.Instance.RaiseStatusMessageOccur(MyConfig.message ?? "Расчет прерван ...");
				MyConfig.clearStatusFlag(StatusFlagType.IsBreaking);
				cursorOver = MyConfig.data as TwoBindPointElement;
                if (cursorOver != null)
                {
                    SelectSegmentAndFresh(cursorOver);
                }
				return;

			}
			finally
			{
				MyConfig.clearStatusFlag(StatusFlagType.Simple);
			}
			// Valid for the side becomes true only after an unbroken run that started at the
			// ventilator.
			if (ReferenceEquals(startElement, ventilator))
			{
				Valid = true;
			}
			SelectSegmentAndFresh(cursorOver);

			CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Расчет закончен{0}",
				float.IsNaN(p) ? ", не все удалось посчитать." : " успешно."));
		}
		/// <summary>
		/// Runs the final pass twice: once normally, then with the regulating flags set, so that the
		/// knots store their regulator values.
		/// </summary>
		public void Regulating()
        {
            // Both runs use pass BalancePassCount - 1, which is 9 by default.
            SimpleCalc(BalancePassCount - 1, ventilator);
            MyConfig.setStatusFlag(StatusFlagType.IsRegulating | StatusFlagType.saveCalcResults | StatusFlagType.DebugInterface);
            SimpleCalc(BalancePassCount - 1, ventilator);
            MyConfig.clearStatusFlag(StatusFlagType.IsRegulating | StatusFlagType.saveCalcResults | StatusFlagType.DebugInterface);
        }

		#endregion различные расчеты

		#region генерация чертежей
		private void WritePLineBegin(StreamWriter sr)
		{

			// Writes group-code and value line pairs for a POLYLINE header, then two VERTEX
			// records, both at the ventilator's outPoint with Y negated. The NumberFormatInfo with
			// "." keeps the numbers independent of the current culture.
			NumberFormatInfo NumberFormatInfo = new NumberFormatInfo();
			NumberFormatInfo.NumberDecimalSeparator = ".";


			//Запись заголовка декларирующую полилинию.
			sr.Write(((int)ObjectNumbers.Entity).ToString() + "\n");
			sr.Write("POLYLINE\n");

			//Запись номера слоя: 
			sr.Write(((int)ObjectNumbers.LayerName).ToString() + "\n");
			sr.Write("0\n");

			//Устанавливается сплошной тип линии. 
			sr.Write(((int)ObjectNumbers.Color).ToString() + "\n");
			sr.Write("0\n");

			sr.Write(((int)ObjectNumbers.Complex).ToString() + "\n");
			sr.Write("1\n");


			sr.Write(((int)ObjectNumbers.X0).ToString() + "\n");
			sr.Write(0.0f.ToString("0.0", NumberFormatInfo) + "\n");
			sr.Write(((int)ObjectNumbers.Y0).ToString() + "\n");
			sr.Write(0.0f.ToString("0.0", NumberFormatInfo) + "\n");
			sr.Write(((int)ObjectNumbers.Z0).ToString() + "\n");
			sr.Write(0.0f.ToString("0.0", NumberFormatInfo) + "\n");

			sr.Write("40\n");
			sr.Write(0.0f.ToString("0.0", NumberFormatInfo) + "\n");

			sr.Write("41\n");
			sr.Write(0.0f.ToString("0.0", NumberFormatInfo) + "\n");
			//Записывается номер вершины - начала полилинии.
			sr.Write(((int)ObjectNumbers.Entity).ToString() + "\n");
			sr.Write("VERTEX\n");

			sr.Write(((int)ObjectNumbers.LayerName).ToString() + "\n");
			sr.Write("0\n");

			sr.Write(((int)ObjectNumbers.X0).ToString() + "\n");
			sr.Write(ventilator.outPoint.X.ToString("0.0", NumberFormatInfo) + "\n");

			sr.Write(((int)ObjectNumbers.Y0).ToString() + "\n");
			sr.Write((-ventilator.outPoint.Y).ToString("0.0", NumberFormatInfo) + "\n");

			sr.Write(((int)ObjectNumbers.Z0).ToString() + "\n");
			sr.Write(0.0f.ToString("0.0", NumberFormatInfo) + "\n");

			//Записывается номер вершины - конец полилинии.
			sr.Write(((int)ObjectNumbers.Entity).ToString() + "\n");
			sr.Write("VERTEX\n");

			sr.Write(((int)ObjectNumbers.LayerName).ToString() + "\n");
			sr.Write("0\n");

			sr.Write(((int)ObjectNumbers.X0).ToString() + "\n");
			sr.Write(ventilator.outPoint.X.ToString("0.0", NumberFormatInfo) + "\n");

			sr.Write(((int)ObjectNumbers.Y0).ToString() + "\n");
			sr.Write((-ventilator.outPoint.Y).ToString("0.0", NumberFormatInfo) + "\n");

			sr.Write(((int)ObjectNumbers.Z0).ToString() + "\n");
			sr.Write(0.0f.ToString("0.0", NumberFormatInfo) + "\n");
		}

        public void GenerateDXF(string filename)
        {
            StreamWriter sr;
            try
            {
                // The file is opened with Encoding.Default. If opening fails, the error is
                // reported and nothing is written.
                sr = new StreamWriter(new FileStream(filename, FileMode.Create), Encoding.Default);
            }
            catch (System.Exception e)
            {
                CtrlUser.Instance.RaiseStatusMessageOccur("Невозможно открыть для записи файл " + filename + " " + e.Message);
                return;
            }

            sr.Write(((int)ObjectNumbers.Entity).ToString() + "\n");

            // начало раздела ENTITIES
            sr.Write("SECTION\n");

            sr.Write(((int)ObjectNumbers.Name).ToString() + "\n");
            sr.Write("ENTITIES\n");


            AffectElement2[] AffectElement2Array = new AffectElement2[]{
				new AffectElement2(invokeSegment),
				null,
				null
			};
            // The side is switched through the static field, not the systemType property, so no
            // selection or change events fire during export. The ENTITIES section gets the inflate
            // side, then the suck side, and the original side is put back after both walks.
            SystemType systemType = SVent.selectedSystemType;
            SVent.selectedSystemType = SystemType.InflateSystem;
            object o = sr;
            this.ventilator.pathP.DoUntilEnd(new string[] { "OutDXFElementAx0", null, null }, AffectElement2Array, ref o);
            
            SVent.selectedSystemType = SystemType.SuckSystem;
            this.ventilator.pathP.DoUntilEnd(new string[] { "OutDXFElementAx0", null, null }, AffectElement2Array, ref o);

            SVent.selectedSystemType = systemType;

            sr.Write(((int)ObjectNumbers.Entity).ToString() + "\n");
            // конец раздела ENTITIES
            sr.Write("ENDSEC\n");

            sr.Write(((int)ObjectNumbers.Entity).ToString() + "\n");
            // конец файла
            sr.Write("EOF\n");

            sr.Close();

            CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Файл {0} успешно сохранен", filename));
        }

        public void GenerateLSPSCR(string filename)
        {
			// Writes a Lisp program to MyConfig.Instance.lspGenFilename, then a small file at
			// filename whose only content is a load of that program.
			NumberFormatInfo NumberFormatInfo = new NumberFormatInfo();
			NumberFormatInfo.NumberDecimalSeparator = ".";

			StreamWriter sr;
			string tempString;
            try
			{
                sr = new StreamWriter(new FileStream(MyConfig.Instance.lspGenFilename, FileMode.Create), Encoding.Default);
           	}
			catch (System.Exception e)
			{
				CtrlUser.Instance.RaiseStatusMessageOccur("Невозможно открыть для записи файл " + MyConfig.Instance.lspGenFilename + " " + e.Message);
                return;
			}

            sr.Write("(setq FirstRun (regapp \"SVent\"))");

            tempString = "(defun svh() (alert (strcat \"(svh) Показать это окно\\n\\n(svs) Начать подписывать участки\\n\\n(sv-build) Построить заготовку схемы \\n\" alreadybuilt )))";
            sr.Write(tempString);

            // Backslashes are doubled for Lisp string literals, so dir\lib.dwg is written as
            // dir\\lib.dwg.
            tempString = "(command \"_.INSERT\" \"" + MyConfig.Instance.dwgLibFilename + "\") (command)";
            tempString = tempString.Replace("\\", "\\\\");
            sr.Write(tempString);

            tempString = "(load \"" + MyConfig.Instance.lspLibFilename + "\") ";
            tempString = tempString.Replace("\\", "\\\\");
            sr.Write(tempString);

            // Everything written from here up to the closing parenthesis below forms the body of
            // sv-build.
            sr.Write("(defun sv-build (/ edata lw AxList AxStartList AxFinList breakFinList breakStartList)");
            sr.Write("(setq sv-Gauge " + SVent.mashtab.ToString(NumberFormatInfo) + ")");
            sr.Write("(setq sv-TextHeight " + SVent.textHeight.ToString(NumberFormatInfo) + ")");
            
			AffectElement2[] AffectElement2Array = new AffectElement2[]{
				new AffectElement2(invokeIConnect),
				null,
				null
			};
            SystemType systemType = SVent.selectedSystemType;
            SVent.selectedSystemType = SystemType.InflateSystem;

            // Each side is recalculated with the last balancing pass before its elements are
            // written, so the script carries those results.
            this.SimpleCalc(SVent.BalancePassCount - 1, this.ventilator);

            tempString = "(setq AxList nil AxStartList nil AxFinList nil breakFinList nil breakStartList nil edata nil)";
            sr.Write(tempString);
            object o = sr;
            this.ventilator.pathP.DoUntilEnd(new string[] { "OutLSPElementAx0", null, null }, AffectElement2Array, ref o);
            
            SVent.selectedSystemType = SystemType.SuckSystem;
			this.SimpleCalc(SVent.BalancePassCount - 1, this.ventilator);
            this.ventilator.pathP.DoUntilEnd(new string[] { "OutLSPElementAx0", null, null }, AffectElement2Array, ref o);

            SVent.selectedSystemType = systemType;
            sr.Write("(command \"_.zoom\" \"_a\")");
            sr.Write(")");

            // sv-build runs automatically when FirstRun, the regapp result, is non-nil; otherwise
            // it is left for the user. svh shows the help text either way.
            sr.Write("(if FirstRun (progn (vl-load-com) (sv-build) (setq alreadybuilt \"(уже выполнена автоматически)\"))(progn (setq alreadybuilt \"\")))(svh)");
			sr.Close();

            FileStream fs;
			BinaryWriter bw;
			try
			{
                fs = new FileStream(filename, FileMode.Create);
                bw = new BinaryWriter(fs);

                tempString = "(load \"" + MyConfig.Instance.lspGenFilename + "\") ";
                tempString = tempString.Replace("\\", "\\\\");
                // BinaryWriter.Write(byte[]) writes the bytes with no length prefix, so the file
                // holds just the encoded text.
                bw.Write(Encoding.Default.GetBytes(tempString));

                bw.Close();
                fs.Close(); 
            }
            catch (System.Exception e)
            {
                CtrlUser.Instance.RaiseStatusMessageOccur("Невозможно открыть для записи файл " + filename + " " + e.Message);
                return;
            }

			CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Файл {0} успешно сохранен", filename));
		}
		#endregion генерация чертежей

		#region чтение сохранений

		/// <summary>
		/// Вид (масштаб, начало координат X, Y), прочитанный LoadFullXml из CurrentView.
		/// </summary>
		[NonSerialized]
		public object[] currentView;

		/// <summary>
		/// Rebuilds both systems from saved XML. Knots attach after the last element read and
		/// segments after the last knot. A Branch-type knot is pushed so a later Gate can return to
		/// it. The system part selected before the load stays selected, as after GenerateResult.
		/// </summary>
		public void LoadFullXml(XmlTextReader xmlReader)
		{
			// For the sequence Gate, Segment 1, Branch, Segment 2, Gate, Segment 3, Gate: Segment
			// 1 and the Branch chain after the first Gate, and the Branch is pushed. Segment 2
			// follows the Branch. The second Gate closes that line and pops the Branch, so Segment
			// 3 attaches to it. The third Gate finds the stack empty and runs the finishing steps,
			// which the first Gate also ran.
			SystemType systemType = selectedSystemType;
			TwoBindPointElement twoBindPointElement = null;
			TwoBindPointElement twoBindPointElementused = null;
			int currentNumber  = 0, currentSubNumber = 0;
            float originX, originY, scale = 0f;
			bool flagVentilatorInfo = false;
			PointF pointF;
			Knot knotLast = null;

    		Stack openBranches = new Stack(10);

			// Plain whitespace nodes are not reported, so only element and end-element nodes drive
			// the switch.
			xmlReader.WhitespaceHandling = WhitespaceHandling.Significant;

			while (xmlReader.Read())
			{
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						switch (xmlReader.Name)
						{
							// Each side element switches the static side directly and restarts the
							// chain at the ventilator.
							case "InflateSystem":
								selectedSystemType = SystemType.InflateSystem;
								twoBindPointElement = ventilator;
								break;
							case "SuckSystem":
								selectedSystemType = SystemType.SuckSystem;
								twoBindPointElement = ventilator;
								break;
							case "CurrentElement":
								if (xmlReader.HasAttributes)
								{
									if (xmlReader.MoveToAttribute("number"))
									{
										currentNumber = Convert.ToInt32(xmlReader.Value);
									}
									if (xmlReader.MoveToAttribute("subNumber"))
									{
										currentSubNumber = Convert.ToInt32(xmlReader.Value);
									}
								}
								break;
							case "CurrentView":
                                if (!xmlReader.HasAttributes)
                                {
                                    break;
                                }
                                // scale keeps the last value read, 0 until one is seen, while the
                                // origins default to 0. A parse failure leaves currentView as it
                                // was.
                                originX = 0f; originY = 0f;
                                try
                                {
                                    if (xmlReader.MoveToAttribute("Scale"))
                                    {
                                        scale = Convert.ToSingle(xmlReader.Value, PRESENTATION.Chief.numberFormatInfo);
                                    }
                                    if (xmlReader.MoveToAttribute("OriginX"))
                                    {
                                        originX = Convert.ToSingle(xmlReader.Value, PRESENTATION.Chief.numberFormatInfo);
                                    }
                                    if (xmlReader.MoveToAttribute("OriginY"))
                                    {
                                        originY = Convert.ToSingle(xmlReader.Value, PRESENTATION.Chief.numberFormatInfo);
                                    }
                                    pointF = new PointF(originX, originY);
                                    currentView = new object[] { scale, originX, originY };
                                }
                                catch
                                {
                                    pointF = new PointF(0,0);
                                }
                                break;
                            case "VentilatorInfo":
								flagVentilatorInfo = true;
								break;
							case "CutOutD":
							case "CutOutBxH":
							case "Dir3D":
								// Cut-out and direction elements change the ventilator only inside
								// VentilatorInfo.
								if (!flagVentilatorInfo)
									break;
								ReadXml__(xmlReader, ventilator);
								break;
							case "Knot":
								if (xmlReader.HasAttributes)
								{
									if (xmlReader.MoveToAttribute("knotConvention"))
									{
										string knotConvention_ = xmlReader.Value;
										switch (knotConvention_)
										{
											case "AnyBranch" :
												openBranches.Push(knotLast);
                                                break;
											case "Branch":
												knotLast = new Branch(xmlReader, xmlReader.Value);
												goto case "AnyBranch";
											case "TBranch":
												knotLast = new TBranch(xmlReader, xmlReader.Value);
												goto case "AnyBranch";
											case "PseudoBranch":
												knotLast = new Branch(xmlReader, xmlReader.Value);
												goto case "AnyBranch";
											case "Shiber":
												knotLast = new Shiber(xmlReader, xmlReader.Value);
												break;
											case "Grade":
												knotLast = new Grade(xmlReader, xmlReader.Value);
												break;
											case "PseudoTwist":
											case "Twist":
												knotLast = new Twist(xmlReader, xmlReader.Value);
												break;
											case "Turn":
												knotLast = new Turn(xmlReader, xmlReader.Value);
												break;
											case "Gate":
												knotLast = new Gate(xmlReader, xmlReader.Value);
												break;
										}
										// A knot attaches after the last element read, which is
										// the ventilator right after a side element. A Segment
										// attaches after knotLast, so each side needs a Knot
										// before its first Segment.
										twoBindPointElement.CallConnectPrev(knotLast, null);
										if (knotConvention_ == "Gate")
										{
											// With no open branch the side is complete so far. The
											// finishing steps pick the current element saved in
											// CurrentElement, falling back to the ventilator,
											// rebuild coordinates from the origin, recount
											// overlaps and recalculate.
											if (openBranches.Count == 0)
											{
                                                twoBindPointElementused = FindSegmentByNum(currentNumber, currentSubNumber);
                                                if (twoBindPointElementused == null)
                                                {
                                                    twoBindPointElementused = ventilator;
                                                }
                                                this._currentElement[(int)selectedSystemType] = twoBindPointElementused;
												ventilator.pathP.ResetOutPointsForth(new PointF3D(0,0,0));
												this.UpdateOverlapInfoAll();
                                                this.SimpleCalc(0, ventilator);
                                            }
											else
											{
												knotLast = openBranches.Pop() as Knot;
											}
										}
									}
								}
								break;
							case "Segment":
								// The Segment constructor reads its own data from the reader, and
								// the segment joins the selected side's list.
								twoBindPointElement = new Segment(xmlReader);
								knotLast.CallConnectPrev(twoBindPointElement, null);
								Elements.Add(twoBindPointElement);
								break;
							default:
								break;
						}
						break;
					case XmlNodeType.Comment:
						break;
					case XmlNodeType.ProcessingInstruction:
						break;
					case XmlNodeType.Whitespace:
						break;
					case XmlNodeType.EndElement:
						switch (xmlReader.Name)
						{
							case "VentilatorInfo":
								flagVentilatorInfo = false;
								break;
							default:
								break;
						}
						break;
				}
			}
			// The side is restored through the field, so no change event fires. _currentElement
			// was already set for each side during the load.
			selectedSystemType = systemType;
		}
		#endregion

		#region сохранение сохранения
        /// <summary>
        /// Извлекает развернутое сохранение из объекта со списком
        /// </summary>
        /// <param name="xmlWriter"></param>
        /// <param name="ExtraParamList"></param>
        public static void OutListDic(XmlTextWriter xmlWriter, ListDictionary ExtraParamList)
        {
			// A null list writes nothing, not even the wrapper element. Values must be non-null,
			// because GetType is called on each one.
			if (ExtraParamList == null)
			{
				return;
			}
            NumberFormatInfo numberFormatInfo = PRESENTATION.Chief.numberFormatInfo;
            xmlWriter.WriteStartElement("ExtraParamList");
          
			// Keys are copied into a string[] and written as element names, so they must be
			// strings that are valid XML names.
			string[] keys = new string[ExtraParamList.Keys.Count];
			ExtraParamList.Keys.CopyTo(keys, 0);

			object[] values = new object[ExtraParamList.Keys.Count];
			ExtraParamList.Values.CopyTo(values, 0);

            for (int i = 0; i < ExtraParamList.Keys.Count; i++)
            {
                xmlWriter.WriteStartElement(keys[i]);
                // Double and Single both become Float, Int32 becomes Int, and Boolean and String
                // keep their names. Any other type gets no ParamType, which the ExtraParamList
                // reader treats as a broken structure. A saved double 0.5 reads back as the float
                // 0.5f.
                switch (values[i].GetType().FullName)
                {
					case  "System.Double":
					case "System.Single":
						xmlWriter.WriteAttributeString("ParamType", "Float");
						break;
					case "System.Int32":
						xmlWriter.WriteAttributeString("ParamType", "Int");
						break;
					case  "System.Boolean":
						xmlWriter.WriteAttributeString("ParamType", "Boolean");
						break;
					case  "System.String":
						xmlWriter.WriteAttributeString("ParamType", "String");
						break;
				}
				xmlWriter.WriteAttributeString("Value", Convert.ToString(values[i], numberFormatInfo));
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }
		/// <summary>
		/// Извлекает любое сохранение
		/// </summary>
		/// <param name="xmlReader"></param>
		/// <param name="twoBindPointElement"></param>
		public static void ReadXml__(XmlTextReader xmlReader, TwoBindPointElement twoBindPointElement)
		{
			// Applies a CutOutD, CutOutBxH or Dir3D element at the reader's position to
			// twoBindPointElement; other names are ignored. D, B and H are parsed as unsigned
			// integers, so "150" works, while "-1" or "150.5" throws.
			uint d, b, h;
			switch (xmlReader.Name)
			{
				case "CutOutD":
					xmlReader.MoveToAttribute("D");
					d = Convert.ToUInt32(xmlReader.Value);
					twoBindPointElement.cutOut = new CutOut(0, 0, d, true);
					break;
				case "CutOutBxH":
					xmlReader.MoveToAttribute("B");
					b = Convert.ToUInt32(xmlReader.Value);
					xmlReader.MoveToAttribute("H");
					h = Convert.ToUInt32(xmlReader.Value);
					twoBindPointElement.cutOut = new CutOut(b, h, 0, false);
					break;
				case "Dir3D":
					twoBindPointElement.dir3D = new Dir3D(xmlReader);
					break;
			}
		}
        public static ListDictionary ExtraParamList(XmlTextReader xmlReader)
        {
        	NumberFormatInfo numberFormatInfo = PRESENTATION.Chief.numberFormatInfo;
			// Reads from inside an ExtraParamList element up to its end tag and returns the values
			// keyed by element name. Elements without attributes are skipped. One with attributes
			// but no Value, or with Value but no ParamType, stops the loop and ends in the
			// structure exception, and so does running out of input. An unknown ParamType throws
			// at once, naming the type and the line.
			string localname = "";
			ListDictionary extraParamList_ = new ListDictionary();
			string str;
			bool isStructureBroken = false;
			while (!isStructureBroken && xmlReader.Read())
			{
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						localname = xmlReader.Name;
						if (xmlReader.HasAttributes)
						{
							str = "";
							if (xmlReader.MoveToAttribute("Value"))
							{
								str = xmlReader.Value;
								if (xmlReader.MoveToAttribute("ParamType"))
								{
									switch (xmlReader.Value)
									{
										case "String":
											extraParamList_[localname] = str;
											break;
										case "Boolean":
											extraParamList_[localname] = Convert.ToBoolean(str, numberFormatInfo);
											break;
										case "Float":
											extraParamList_[localname] = Convert.ToSingle(str, numberFormatInfo);
											break;
										case "Int":
											extraParamList_[localname] = Convert.ToInt32(str, numberFormatInfo);
											break;
										default:
											throw new SVException(String.Format(
                       			"Непредусмотренный тип параметра <{1}> для секции ExtraParamList: параметр <{0}>, строка {2}", localname, xmlReader.Value, xmlReader.LineNumber));
									}
								}
								else
								{
									isStructureBroken = true;
								}
							}
							else
							{
								isStructureBroken = true;
							}
						}
						break;
					case XmlNodeType.EndElement:
						if (xmlReader.Name == "ExtraParamList")
						{
							return extraParamList_;
						}
						break;
				}
			}
			throw new SVException(String.Format(
                "Нарушена структура считываемого файла для секции ExtraParamList: параметр <{0}>, строка {1}", localname, xmlReader.LineNumber));
        }
        /// словарь этажей типа: X.000 - отметка, sv-s(i)-отметка - строка
        private System.Collections.Specialized.ListDictionary ZFloors()
        {
			// Maps each distinct z of the selected side's out points, rounded to two decimals, to
			// a label such as sv-s-1.50, or sv-i-... on the inflate side. z values 1.499 and 1.501
			// both round to 1.5 and share one entry, since boxed doubles compare by value in
			// Contains.
			string sysStr = (selectedSystemType == SystemType.SuckSystem)? "s":"i";
			ListDictionary ret = new ListDictionary();
            double z;
            foreach( TwoBindPointElement twoBind in Elements ){
                z = Math.Round(twoBind.outPointF3D.z, 2);
                if (!ret.Contains(z))
                {
                    ret.Add(z, String.Format( "sv-{0}-{1}", sysStr, z.ToString("0.00", PRESENTATION.Chief.numberFormatInfo)));
                }
            }
			return ret;
        }

        public void GeneratePlanLSPSCR(string filename)
        {
            // Writes the same pair of files as GenerateLSPSCR, but each element writes through
            // OutLSPElementPlan0 with a ListDictionary that holds the writer and the floor labels,
            // and no recalculation runs first.
            NumberFormatInfo NumberFormatInfo = new NumberFormatInfo();
            NumberFormatInfo.NumberDecimalSeparator = ".";
            ListDictionary listDictionary = new ListDictionary();

            StreamWriter sr;
            string tempString;
            try
            {
                sr = new StreamWriter(new FileStream(MyConfig.Instance.lspGenFilename, FileMode.Create), Encoding.Default);
            }
            catch (System.Exception e)
            {
                CtrlUser.Instance.RaiseStatusMessageOccur("Невозможно открыть для записи файл " + MyConfig.Instance.lspGenFilename + " " + e.Message);
                return;
            }

            sr.Write("(setq FirstRun (regapp \"SVent\"))");

            tempString = "(defun svh() (alert (strcat \"(svh) Показать это окно\\n\\n(svs) Начать подписывать участки\\n\\n(sv-build) Построить заготовку схемы \\n\" alreadybuilt )))";
            sr.Write(tempString);

            tempString = "(command \"_.INSERT\" \"" + MyConfig.Instance.dwgLibFilename + "\") (command)";
            tempString = tempString.Replace("\\", "\\\\");
            sr.Write(tempString);

            tempString = "(load \"" + MyConfig.Instance.lspLibFilename + "\") ";
            tempString = tempString.Replace("\\", "\\\\");
            sr.Write(tempString);

            sr.Write("(defun sv-build (/ edata lw AxList AxStartList AxFinList breakFinList breakStartList)");
            sr.Write("(setq sv-Gauge " + SVent.mashtab.ToString(NumberFormatInfo) + ")");
            sr.Write("(setq sv-TextHeight " + SVent.textHeight.ToString(NumberFormatInfo) + ")");

            AffectElement2[] AffectElement2Array = new AffectElement2[]{
				new AffectElement2(invokeSegment),
				null,
				null
			};
            SystemType systemType = SVent.selectedSystemType;
            SVent.selectedSystemType = SystemType.InflateSystem;

            tempString = "(setq AxList nil AxStartList nil AxFinList nil breakFinList nil breakStartList nil edata nil)";
            sr.Write(tempString);
            listDictionary.Add("srLSP", sr);
            // ZFloors reads the selected side's Elements, so it is built after switching to
            // InflateSystem and rebuilt after switching to SuckSystem.
            listDictionary.Add("ZFloors", ZFloors());
            object o = listDictionary;
            this.ventilator.pathP.DoUntilEnd(new string[] { "OutLSPElementPlan0", null, null }, AffectElement2Array, ref o);
            
            SVent.selectedSystemType = SystemType.SuckSystem;
            listDictionary["ZFloors"] = ZFloors();
            this.ventilator.pathP.DoUntilEnd(new string[] { "OutLSPElementPlan0", null, null }, AffectElement2Array, ref o);

            SVent.selectedSystemType = systemType;
            sr.Write("(command \"_.zoom\" \"_a\")");
            sr.Write(")");

            sr.Write("(if FirstRun (progn (vl-load-com) (sv-build) (setq alreadybuilt \"(уже выполнена автоматически)\"))(progn (setq alreadybuilt \"\")))(svh)");
            sr.Close();
            FileStream fs;
            BinaryWriter bw;
            try
            {
                fs = new FileStream(filename, FileMode.Create);
                bw = new BinaryWriter(fs);

                tempString = "(load \"" + MyConfig.Instance.lspGenFilename + "\") ";
                tempString = tempString.Replace("\\", "\\\\");
                bw.Write(Encoding.Default.GetBytes(tempString));

                bw.Close();
                fs.Close();
            }
            catch (System.Exception e)
            {
                CtrlUser.Instance.RaiseStatusMessageOccur("Невозможно открыть для записи файл " + filename + " " + e.Message);
                return;
            }

            CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Файл {0} успешно сохранен", filename));
        }
        public void GenerateResult(XmlTextWriter xmlWriter, float scale, PointF origin)
        {
            // Writes the layout LoadFullXml reads. For each side it writes an element named after
            // the side with its totals, then CurrentElement, CurrentView and VentilatorInfo, then
            // the elements written by OutXMLElement2.
            xmlWriter.WriteElementString("Description", description);

            AffectElement2[] AffectElement2Array = new AffectElement2[]{
				new AffectElement2(invokeIConnect),
				null,
				null
			};
            SystemType systemType = SVent.selectedSystemType;
            TwoBindPointElement keepCurrentElement = currentElement;
            for (int i2 = 0; i2 <= 1; i2++)
            {
                switch (i2)
                {
                    case 0:
                        // Switching through the systemType property raises the change events,
                        // unlike the exporters. Each side is recalculated with the last pass
                        // before its totals are written.
                        this.systemType = SystemType.InflateSystem;
						CtrlUser.Instance.RaiseStatusMessageOccur("Обработка нагнетающей части системы:");
                        break;
                    case 1:
                        this.systemType = SystemType.SuckSystem;
                        CtrlUser.Instance.RaiseStatusMessageOccur("Обработка всасывающей части системы:");
                        break;
                }
                this.SimpleCalc(SVent.BalancePassCount - 1, ventilator);
                xmlWriter.WriteStartElement(SVent.selectedSystemType.ToString());
                xmlWriter.WriteAttributeString("Description", description);
                xmlWriter.WriteAttributeString("Pfull", ventilator.Pfull.ToString(PRESENTATION.Chief.numberFormatInfo));
                // pRL and pZ split Pfull into percentages: Pfull 400 with RLfull 300 gives 75 and
                // 25.
                xmlWriter.WriteAttributeString("pRL", (100 * ventilator.RLfull / ventilator.Pfull).ToString(PRESENTATION.Chief.numberFormatInfo));
                xmlWriter.WriteAttributeString("pZ", (100 * (ventilator.Pfull - ventilator.RLfull) / ventilator.Pfull).ToString(PRESENTATION.Chief.numberFormatInfo));

                xmlWriter.WriteStartElement("CurrentElement");
                // LoadFullXml finds the current element again from these two numbers through
                // FindSegmentByNum.
                xmlWriter.WriteAttributeString("number", currentElement.number.ToString(PRESENTATION.Chief.numberFormatInfo));
                xmlWriter.WriteAttributeString("subNumber", currentElement.subNumber().ToString(PRESENTATION.Chief.numberFormatInfo));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("CurrentView");
                xmlWriter.WriteAttributeString("Scale", scale.ToString(PRESENTATION.Chief.numberFormatInfo));
                xmlWriter.WriteAttributeString("OriginX", origin.X.ToString(PRESENTATION.Chief.numberFormatInfo));
                xmlWriter.WriteAttributeString("OriginY", origin.Y.ToString(PRESENTATION.Chief.numberFormatInfo));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("VentilatorInfo");

                ventilator.cutOut.OutXMLElement(xmlWriter);
                ventilator.dir3D.OutXMLElement(xmlWriter);

                xmlWriter.WriteEndElement();
                object o = xmlWriter;
                this.ventilator.pathP.DoUntilEnd(new string[] { "OutXMLElement2", null, null }, AffectElement2Array, ref o);
                xmlWriter.WriteEndElement();
            }
            // The original side and current element are restored after both sides have been
            // written.
            this.systemType = systemType;
            SelectSegmentAndFresh(keepCurrentElement);
        }
		#endregion сохранение сохранения

		private bool isGetCutOutList{
			get{
				// An empty list never counts as cached, so a material with no rows is queried
				// again on every call.
				return ( _CutOutList!=null && _CutOutList.Count>0);
			}
		}
		[NonSerialized]
		private int _MaterialID;
		[NonSerialized]
		private bool _isCircle;
		public ArrayList GetCutOutList(int MaterialID, bool isCircle)
		{
			// The cache is keyed by material ID and shape. A different pair rebuilds it from
			// materialsHolder rows (D for round, B and H otherwise) and sorts it with
			// Compare2CutOut(0). The same list object goes to every caller until the next rebuild.
			if (isGetCutOutList && _MaterialID==MaterialID && _isCircle==isCircle)
			{
				return _CutOutList;
			}

			_MaterialID = MaterialID; _isCircle = isCircle;

			_CutOutList = new ArrayList();
			foreach(System.Data.DataRow dr in PRESENTATION.Chief.Instance.materialsHolder.GetD_Or_BH(MaterialID,isCircle)){
				CutOut ctOut;
				if (isCircle){
					ctOut = new CutOut(0, 0, (uint)dr["D"], isCircle);
				}else{
					ctOut = new CutOut((uint)dr["B"], (uint)dr["H"], 0, isCircle);
				}
				_CutOutList.Add(ctOut);
			}

			_CutOutList.Sort( new Compare2CutOut(0));

			return _CutOutList;
		}

		/// <summary>
		/// This and the settings below are static, so every SVent instance shares them.
		/// </summary>
		public static Pens pens = new Pens(); 
		/// <summary>
		/// направление
		/// </summary> 
		public static Direction direction = new Direction();
		/// <summary>
		/// малая величина окрестности начала или конца секции в условных еденицах
		/// </summary>
		public static float closeness = 0.01f;
		/// <summary>
		/// масштаб (при открытии файла открывается сначала этот файл, потом сам файл)
		/// </summary>
		public static float mashtab = 50f;
		/// <summary>
		/// высота текста (дурацкое значение) // + дурацкая переменная
		/// </summary> 
		public static float textHeight = 2.5f;
		/// <summary>
		/// малая величина просвета проходного сечения на узле при штриховке, в условных еденицах
		/// </summary>
		public static float reverseScale = 0.02f;

		/// <summary>
		/// малая величина (точность выдачи результатов)
		/// </summary> 
		public static float conventionApproximation = 0.000001f;
		/// <summary>
		/// если в текущий момент есть график расчета - при перемещении участка нет необходимости рекурсивно рисовать все подключенные
		/// </summary>
		public static bool SuspendSubDraw = false; //при расчете не пересчитывается общее число перекрытий 
		/// <summary>
		/// количество проходов увязки
		/// </summary>
		public static int BalancePassCount = 10;
		public static float MultiplyUnits = 1000f;
		/// <summary>
		/// величина отрезка, представляемая отсутствующим адекватным графическим содержанием SVent
		/// С его помошью будет составлен скрипт - умощнить до того, чтобы он автоматически представлял его таким
		/// какой есть в данный момент
		/// </summary>
		public static float conventionLength = 5f;
		/// <summary>
		/// расход,
		/// часто используется для проверки введенных чисел - если соответствие, то оно по умолчанию
		/// </summary>
		public static float conventionQ = 300f;
		/// <summary>
		/// базовое сечение для предэкспресс анализа и анализа при сборе информации о гранях выделенных на чертеже
		/// </summary>
		public static CutOut conventionCutOut = new CutOut(100, 150, 150, true);
		/// <summary>
		/// базовый материал для предэкспресс анализа и анализа при сборе информации о гранях выделенных на чертеже
		/// </summary>
		public static int conventionMaterialID = 0;
		/// <summary>
		/// The field is [NonSerialized], so it is null after loading, and GetCutOutList rebuilds it
		/// on the first request.
		/// </summary>
		[NonSerialized]
        private System.Collections.ArrayList _CutOutList;
		
		public ArrayList SubCutOutList
		{
			get
			{
				// null unless the current element is a Segment; otherwise the cut-outs suitable
				// for its material and shape.
				Segment segment = currentElement as Segment;
				if (segment != null)
				{
					return GetSubCutOutList(segment.materialID, segment.cutOut.isCircle);
				}
				else
				{
					return null;
				}

			}

		}

		public ArrayList GetSubCutOutList(int MaterialID, bool isCircle)
		{
			// Requires a current Segment. Each catalogue cut-out is tried on the current run, and
			// the ones that every knot on the run passes with TestForGood are kept.
			Segment segment = currentElement as Segment;
			CutOut cutOut = segment.cutOut;
			AffectElement2[] AffectElement2ArraySegment = new AffectElement2[]{
				new AffectElement2(invokeSegment), new AffectElement2(invokeSegment), new AffectElement2(invokeSegment)
			};
			AffectElement2[] AffectElement2ArrayKnot = new AffectElement2[]{
				new AffectElement2(invokeKnot), new AffectElement2(invokeKnot), new AffectElement2(invokeKnot)
			};
			CutOut cutOut2;
			ArrayList arrayListCutOut = GetCutOutList(MaterialID, isCircle);
			System.Collections.Specialized.ListDictionary ListDictionary = new System.Collections.Specialized.ListDictionary();
			ArrayList arrayListResult = new ArrayList();

			SecondCastOrder secondCast;
			ThirdCast thirdCast;

			try{
				// A negative search result is the complement of the insertion point (past the end,
				// the last index). The search then walks down from it and up from the next index.
				int i = arrayListCutOut.BinarySearch(currentElement.cutOut, new Compare2CutOut(0));
				// With 5 entries, -3 becomes index 2 and -6 becomes 4. An empty catalogue gives
				// -1, so neither walk runs and the result is empty.
				if ( i<0 ){ i =  Math.Min(~i, arrayListCutOut.Count - 1); }

				// Pass 0 walks down from i inclusive and pass 1 walks up from i+1, so each
				// catalogue entry is tried once.
				for (int i2 = 0; i2 <= 1; i2++){
					if ( i2==0 ){
						secondCast = new SecondCastOrder(this.secondCastOrderR);
						thirdCast  = new ThirdCast(this.thirdCastR);
					}else{
						secondCast = new SecondCastOrder(this.secondCastOrder);
						thirdCast  = new ThirdCast(this.thirdCast);
					}

					int i3 = i+i2;
					while (secondCast.Invoke(arrayListCutOut, i3)){
						cutOut2 = (CutOut)arrayListCutOut[i3];

						object tcutOut = cutOut2;
						segment.DoUntilEndOfCutOut(true, "AffectCutOut", AffectElement2ArraySegment[0], ref tcutOut);
						segment.pathP.DoUntilEndOfCutOut(false, "AffectCutOut", AffectElement2ArraySegment[0], ref tcutOut);

						// The flag is reset to true before each candidate, and the knots report
						// back through this shared dictionary.
						ListDictionary["TestForGood"] = true;
						object o = ListDictionary;
						segment.DoUntilEndOfCutOut(true, "TestForGood", AffectElement2ArrayKnot[0], ref o);
						segment.DoUntilEndOfCutOut(false, "TestForGood", AffectElement2ArrayKnot[0], ref o);

						if ((bool)ListDictionary["TestForGood"])
						{
							arrayListResult.Add(cutOut2);
							// A rectangular B×H with B different from H is also offered turned, as
							// H×B, so 200×100 adds 100×200.
							if (!cutOut2.isCircle && cutOut2.B!=cutOut2.H)
							{
								arrayListResult.Add(new CutOut(cutOut2.H, cutOut2.B, 0, cutOut2.isCircle));
							}
						}
						thirdCast(ref i3);
					}
				}
			}
			catch(System.Exception){}

			// The original cut-out is put back on the run in every case. An exception during the
			// search ends it early and keeps the candidates found so far.
			object originalCutOut = cutOut;
			segment.DoUntilEndOfCutOut(true, "AffectCutOut", AffectElement2ArraySegment[0], ref originalCutOut);
			segment.pathP.DoUntilEndOfCutOut(false, "AffectCutOut", AffectElement2ArraySegment[0], ref originalCutOut);

			// The result is sorted with Compare2CutOut(1), not the catalogue order
			// Compare2CutOut(0).
			arrayListResult.Sort(new Compare2CutOut(1) );

			return arrayListResult;
		}
	}
}
