/*
 * A single shared hub for presentation events: code anywhere calls a Raise method, and every
 * handler subscribed to the matching event runs at once on the caller's thread. Both sides must go
 * through Instance so they reach the same object.
 */
using System;
using ZENNEFEN;

namespace PRESENTATION
{
    public class CtrlPresent : BaseCoordinator
    {
        /// <summary>
        /// Stays null until Instance is first read; after that the same object is returned every
        /// time.
        /// </summary>
        private static CtrlPresent _Instance = null;
        public static CtrlPresent Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new CtrlPresent();
                }
                return _Instance;
            }
        }

        #region SCALE

        /// <summary>
        /// These handlers take no argument, while SomeChanging1 handlers receive the object passed
        /// to their Raise method.
        /// </summary>
        public event P.SomeChanging scaleChanging;
        public void RaiseScaleChanging()
        {
            // Invoking an event that has no subscribers would throw NullReferenceException, so
            // raising with nobody listening does nothing.
            if (scaleChanging != null)
            {
                scaleChanging();
            }
        }

        #endregion SCALE

        #region SAVE

        public event P.SomeChanging changesForSave;
        public void RaiseChangesForSave()
        {
            if (changesForSave != null)
            {
                changesForSave();
            }
        }

        #endregion SAVE

        #region MSG

        public event P.SomeChanging1 statusMessageOccur;
        /// <summary>
        /// The object is forwarded as is, including null.
        /// </summary>
        public void RaiseStatusMessageOccur(Object o)
        {
            if (statusMessageOccur != null)
            {
                statusMessageOccur(o);
            }
        }
        #endregion MSG

        public event P.SomeChanging1 cutOutTypeChanged;
        public void RaiseCutOutTypeChanged(Object o)
        {
            if (cutOutTypeChanged != null)
            {
                cutOutTypeChanged(o);
            }
        }

        public event P.SomeChanging1 focusChanged;
        public void RaiseFocusChanged(Object o)
        {
            if (focusChanged != null)
            {
                focusChanged(o);
            }
        }

        public event P.SomeChanging1 addChgTypeChanged;
        public void RaiseAddChgTypeChanged(Object o)
        {
            if (addChgTypeChanged != null)
            {
                addChgTypeChanged(o);
            }
        }

        public event P.SomeChanging sVentSaved;
        public void RaiseSVentSaved()
        {
            if (sVentSaved != null)
            {
                sVentSaved();
            }
        }
        
        public event P.SomeChanging goingCurrentChanging;
        public void RaiseGoingCurrentChanging()
        {
            if (goingCurrentChanging != null)
            {
                goingCurrentChanging();
            }
        }

        public event P.SomeChanging1 choosedKnotChanged;
        public void RaiseChoosedKnotChanged(Object o)
        {
            if (choosedKnotChanged != null)
            {
                // Handlers run in subscription order, and an exception in one skips the rest and
                // reaches the caller.
                choosedKnotChanged(o);
            }
        }
    }
}
