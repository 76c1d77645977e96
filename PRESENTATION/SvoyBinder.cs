using System;
using System.Collections;
using System.Reflection;
using ZENNEFEN;

namespace PRESENTATION
{
    public class SvoyBinder
    {
        /// <summary>
        /// Sleep means the binding is idle. The other two values mark a copy in progress, which
        /// keeps a write from echoing back.
        /// </summary>
        private enum Dir { ControlToBObject, Sleep, BObjectToControl };

        private class Packet
        {
            public Dir dir;
            public readonly object  control;
            public readonly string  controlProp;
            public readonly object  bObject;  
            public readonly string  bObjectProp;  

            public Packet(object control, string controlProp, object bObject, string bObjectProp)
            {
                this.dir = Dir.Sleep;
                this.control = control;
                this.controlProp = controlProp;
                this.bObject = bObject;
                this.bObjectProp = bObjectProp;
           }
        }
        // --------------------------------------------------------

        public DgBObjectChg dgBObjectChg; 

        /// <summary>
        /// Holds Packet items, one per control/property to object/property binding. Several packets
        /// may share one bObject.
        /// </summary>
        private readonly ArrayList list;           // эта переменная должна быть доступна только внутри класса он доступ к ней только через xxChg  
        // --------------------------------------------------------

        public void Clear()
        {
            Packet packet;

            // Unsubscribes once per packet. Removing a delegate that is no longer attached does
            // nothing, so shared bObjects are harmless here.
            foreach (Object item in list)
            {
                packet = (Packet)item;
                // удаляем делегат  
                ((IBObj)packet.bObject).dgBObjectChg -= dgBObjectChg;
            } 

            list.Clear();
        }

        // --------------------------------------------------------
        public SvoyBinder()
        {
            list = new ArrayList(4);
            dgBObjectChg = new DgBObjectChg(this.RaiseBObjectChg);
        }

        // ==================================================================== 
        // привяжет подобъект bObject свойство (bObjectProp) к компоненту control свойство (controlProp) 
        // по умолчанию производит начальное присваивание 

        public void BindControlToBObject(Object control, string controlProp, Object bObject, string bObjectProp)
        {
            Packet packet; 
            bool isBObjectBound = false;

            // Checks whether this bObject is already bound, so its change event gets our handler
            // only once however many properties are bound.
            foreach (Object item in list)
            {
                packet = (Packet)item;

                if (Object.ReferenceEquals(packet.bObject, bObject))
                {
                    isBObjectBound = true;
                    break;
                }
            }

            // производим начальное присваивание
            control.GetType().GetProperty(controlProp).SetValue(control, bObject.GetType().GetProperty(bObjectProp).GetValue(bObject, null), null);      // setProp
             
            // создаем новый packet и заполняем его данными
            packet = new Packet(control, controlProp, bObject, bObjectProp);
            // Needs bObject to implement IBObj, otherwise the cast throws after the initial
            // assignment has already been made.
            if( !isBObjectBound ) ((IBObj)packet.bObject).dgBObjectChg += dgBObjectChg; 

            // добавляем его в список
            list.Add(packet);

        }

        /// <summary>
        /// Called when a bound object reports a property change. Returns true if at least one
        /// control was written.
        /// </summary>
        public bool RaiseBObjectChg(Object bObject, string bObjectProp)
        {
            bool isWritten = false;

           // пробегаем весь список привязок и если надо в него пишем 
            for (int i = 0; i < list.Count; i++ )
            {
                Packet packet = (Packet)list[i];

                if( Object.ReferenceEquals(packet.bObject, bObject) && packet.bObjectProp == bObjectProp && packet.dir == Dir.Sleep )
                {
                    // нашли сработавшую привязку bObject,bObjectProp, el
                    // просматриваем список привязок если текущая привязка (packet) - активна процесс не пишем  
                    for (int j = 0; j < list.Count; j++)
                    {
                        Packet otherPacket = (Packet)list[j];

                        // Другая привязка того же объекта (до или после этой) в процессе копирования:
                        // это изменение - ее эхо. Останавливаемся, чтобы не было цикла.
                        if (i != j && Object.ReferenceEquals(otherPacket.bObject, packet.bObject) && otherPacket.dir != Dir.Sleep)
                            return isWritten;
                    }

                    // поставим текущую привязку на активность 
                    packet.dir = Dir.BObjectToControl;  

                    // процесс не активен выполняем запись 
                    try
                    {
                        packet.control.GetType().GetProperty(packet.controlProp).SetValue(packet.control, bObject.GetType().GetProperty(bObjectProp).GetValue(bObject, null), null);      // setProp
                    }
                    finally
                    {
                        // Сбрасывается и без изменений, и при исключении в SetValue: привязка не
                        // остается активной и не блокирует последующие обновления.
                        packet.dir = Dir.Sleep ; 
                    }
                    isWritten = true;
                }
            }
            return isWritten; 
        }
	    //------------------------------------------------------------------
	    // для событий 
	    public bool RaiseControlChg(object control, string controlProp)
	    {
		    bool isWritten = false;

            foreach (Object item in list)
            {
                Packet packet = (Packet)item;  

                 // Skipping non-Sleep packets stops the object-to-control write from bouncing back
                 // through this path.
                 if( Object.ReferenceEquals(packet.control, control) && packet.controlProp == controlProp && packet.dir == Dir.Sleep )
			    {
				    // поставим текущую привязку на активность 
				    packet.dir = Dir.ControlToBObject;  
				    // процесс не активен, выполняем запись 

                     packet.bObject.GetType().GetProperty(packet.bObjectProp).SetValue(packet.bObject, control.GetType().GetProperty(controlProp).GetValue(control, null), null);      // setProp

				    // Back to idle so the next user edit is copied.
				    packet.dir = Dir.Sleep;  

				    isWritten = true;
			    }
            }

            return isWritten;  
	    }
    }
}
