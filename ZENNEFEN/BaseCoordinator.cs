/*
 * Lets callers attach or detach handlers on public events of the runtime subclass, found by
 * reflection on each call, either by event name plus a method name on a target or by passing ready
 * delegates; it also lazily creates a dictionary for subclasses.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;

namespace ZENNEFEN
{
    public class BaseCoordinator
    {
        protected ListDictionary listDictionary_;
        protected ListDictionary listDictionary
        {
            get
            {
                // Created on first read, so subclasses that never use it allocate nothing.
                if (listDictionary_ == null) listDictionary_ = new ListDictionary();
                return listDictionary_;
            }
        }

        public virtual void AddSubscriber(Object target, string bindName, string eventName)
        {
            Type type;
            EventInfo[] Events;
            Delegate handler;

            type = this.GetType();
            Events = type.GetEvents();

            foreach (EventInfo Event in Events)
            {
                if (Event.Name == eventName)
                {
                    // Binds target's instance method bindName; a signature that does not fit the
                    // event's handler type makes CreateDelegate throw.
                    handler = Delegate.CreateDelegate(Event.EventHandlerType, target, bindName);
                    Event.AddEventHandler(this, handler);
                    return;
                }
            }
        }

        public virtual void RemoveSubscriber(Object target, string bindName, string eventName)
        {
            Type type;
            EventInfo[] Events;
            Delegate handler;

            type = this.GetType();
            Events = type.GetEvents();

            foreach (EventInfo Event in Events)
            {
                if (Event.Name == eventName)
                {
                    handler = Delegate.CreateDelegate(Event.EventHandlerType, target, bindName);
                    // A new delegate to the same target and method is equal to the added one, so
                    // this removes it.
                    Event.RemoveEventHandler(this, handler);
                    return;
                }
            }
        }

        // -------------------------------------------------------
        public void Subscribe(params Object[] dgs)
        {
            System.Type type = this.GetType();
            EventInfo[] Events = type.GetEvents();

            foreach (EventInfo Event in Events)
            {
                foreach (Object dg in dgs)
                {
                    // Each delegate goes to every event whose handler type's full name matches its
                    // type; delegates matching no event are ignored.
                    if( dg.GetType().FullName == Event.EventHandlerType.ToString())
                        Event.AddEventHandler(this, (Delegate)dg);
                }
            } 
        }

    }

}
