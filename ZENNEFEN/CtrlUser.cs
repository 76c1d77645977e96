/*
 * Holds one shared coordinator, reached through the lazily created Instance, that relays
 * notifications: code subscribes handlers to its events and other code calls the matching Raise
 * method to run them. Each event keeps its handlers in a private delegate field changed only
 * through explicit add and remove accessors. Raise methods test that field for null first, so
 * raising with no subscribers does nothing. Handlers run synchronously on the raising thread, in
 * subscription order.
 */
using System;
using System.Drawing;

//
// Контроллер, координирующий вычерчивание на экране и интерактивные диалоги с пользователем
//
namespace ZENNEFEN
{
    public class CtrlUser
    : BaseCoordinator
    {
        /// <summary>
        /// Creates the instance on first read and returns that same object afterwards; the
        /// constructor is also public, so an object made with new has its own separate handler
        /// lists and does not receive raises sent through Instance.
        /// </summary>
        public static CtrlUser Instance
        {
            get
            {
                if (_Instance == null)
                {
                    CtrlUser._Instance = new CtrlUser();
                }
                return _Instance;
            }
        }

        #region Реализация механизма извещения об изменении модели

        /// <summary>
        /// Only forwards to BaseCoordinator, so subscription behaves exactly as in the base class.
        /// </summary>
        public override void AddSubscriber(object target, string bindName, string eventName)
        {
            base.AddSubscriber(target, bindName, eventName);
        }

        // Что-то изменился
        #region Извещения
        private B.SomeChanged repaintEvent;
        /// <summary>
        /// Adding the same handler twice makes it run twice per raise; removing a handler that was
        /// never added leaves the list unchanged.
        /// </summary>
        public event B.SomeChanged repaint
        {
            add
            {
                repaintEvent += value;
            }
            remove
            {
                repaintEvent -= value;
            }
        }

        private B.SomeChanged knotUnRedefEvent;
        public event B.SomeChanged knotUnRedef
        {
            add
            {
                knotUnRedefEvent += value;
            }
            remove
            {
                knotUnRedefEvent -= value;
            }
        }

        private B.SomeChanged2 restoreViewEvent;
        /// <summary>
        /// Handlers take the object array passed to RaiseRestoreView; all of them receive the same
        /// array reference, so changes one handler makes to its elements are visible to later
        /// handlers.
        /// </summary>
        public event B.SomeChanged2 restoreView
        {
            add
            {
                restoreViewEvent += value;
            }
            remove
            {
                restoreViewEvent -= value;
            }
        }

        private B.SomeChanged sVentChangedEvent;
        public event B.SomeChanged sVentChanged
        {
            add
            {
                sVentChangedEvent += value;
            }
            remove
            {
                sVentChangedEvent -= value;
            }
        }

        private B.SomeChanged selectionsChangedEvent;
        public event B.SomeChanged selectionsChanged
        {
            add
            {
                selectionsChangedEvent += value;
            }
            remove
            {
                selectionsChangedEvent -= value;
            }
        }

        private B.CurrentChanged currentChangedEvent;
        public event B.CurrentChanged currentChanged
        {
            add
            {
                currentChangedEvent += value;
            }
            remove
            {
                currentChangedEvent -= value;
            }
        }

        private S.CurrentChanged innerCurrentChangedEvent;
        public event S.CurrentChanged innerCurrentChanged
        {
            add
            {
                innerCurrentChangedEvent += value;
            }
            remove
            {
                innerCurrentChangedEvent -= value;
            }
        }

        private B.CallSVentOperation2 callSVentOperation2Event;
        public event B.CallSVentOperation2 callSVentOperation2
        {
            add
            {
                callSVentOperation2Event += value;
            }
            remove
            {
                callSVentOperation2Event -= value;
            }
        }

        private B.CallSVentOperation3 callSVentOperation3Event;
        public event B.CallSVentOperation3 callSVentOperation3
        {
            add
            {
                callSVentOperation3Event += value;
            }
            remove
            {
                callSVentOperation3Event -= value;
            }
        }

        private B.CallSVentOperation4 callSVentOperation4Event;
        public event B.CallSVentOperation4 callSVentOperation4
        {
            add
            {
                callSVentOperation4Event += value;
            }
            remove
            {
                callSVentOperation4Event -= value;
            }
        }

        private B.StatusMessageOccur statusMessageOccurEvent;
        public event B.StatusMessageOccur statusMessageOccur
        {
            add
            {
                statusMessageOccurEvent += value;
            }
            remove
            {
                statusMessageOccurEvent -= value;
            }
        }

        private B.SomeChanged3 countVariantsChangingEvent;
        public event B.SomeChanged3 countVariantsChanging
        {
            add
            {
                countVariantsChangingEvent += value;
            }
            remove
            {
                countVariantsChangingEvent -= value;
            }
        }
        #endregion
        #region Методы извещения

        /// <summary>
        /// Checks for null because invoking a delegate field with no handlers would throw
        /// NullReferenceException; an exception thrown by a handler stops the remaining handlers
        /// and propagates to the caller.
        /// </summary>
        public void RaiseRepaint()
        {
            if (repaintEvent != null)
            {
                repaintEvent();
            }
        }

        public void RaiseKnotUnRedef()
        {
            if (knotUnRedefEvent != null)
            {
                knotUnRedefEvent();
            }
        }

        public void RaiseRestoreView(object[] o)
        {
            if (restoreViewEvent != null)
            {
                restoreViewEvent(o);
            }
        }
       
        public void RaiseSVentChanged()
        {
            if (sVentChangedEvent != null)
            {
                sVentChangedEvent();
            }
        }
        /// <summary>
        /// Forwards o unchanged to currentChanged handlers; RaiseInnerCurrentChanged goes to a
        /// separate event with a different delegate type, so subscribers of one do not hear the
        /// other.
        /// </summary>
        public void RaiseCurrentChanged(Object o)
        {
            if (currentChangedEvent != null)
            {
                currentChangedEvent(o);
            }
        }

        public void RaiseInnerCurrentChanged(object o)
        {
            if (innerCurrentChangedEvent != null)
            {
                innerCurrentChangedEvent(o);
            }
        }

        /// <summary>
        /// The three RaiseCallSVentOperation overloads pick their event by argument type: a
        /// dgDrawSelf goes to callSVentOperation2, a PointF to callSVentOperation3, and an object
        /// with a dgDrawFew to callSVentOperation4.
        /// </summary>
        public void RaiseCallSVentOperation(dgDrawSelf dg)
        {
            if (callSVentOperation2Event != null)
            {
                callSVentOperation2Event(dg);
            }
        }

        public void RaiseCallSVentOperation(PointF outPoint)
        {
            if (callSVentOperation3Event != null)
            {
                callSVentOperation3Event(outPoint);
            }
        }

        public void RaiseCallSVentOperation(object o, dgDrawFew dg)
        {
            if (callSVentOperation4Event != null)
            {
                callSVentOperation4Event(o, dg);
            }
        }

        /// <summary>
        /// Passes the message text straight to handlers; nothing here checks it, so null or empty
        /// strings reach them unchanged.
        /// </summary>
        public void RaiseStatusMessageOccur(string message)
        {
            if (statusMessageOccurEvent != null)
            {
                statusMessageOccurEvent(message);
            }
        }

        public void RaiseSelectionsChanged()
        {
            if (selectionsChangedEvent != null)
            {
                selectionsChangedEvent();
            }
        }

        /// <summary>
        /// Hands o to countVariantsChanging handlers, whose delegate type differs from the
        /// parameterless SomeChanged events.
        /// </summary>
        public void RaiseCountVariantsChanging(object o)
        {
            if (countVariantsChangingEvent != null)
            {
                countVariantsChangingEvent(o);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Has an empty body, so calling it has no effect.
        /// </summary>
        public void debug()
        {        
        }

        public CtrlUser()
        {
        }

        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static CtrlUser _Instance;
    }
}
