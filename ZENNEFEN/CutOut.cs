/*
 * Describes a duct cross-section that is either a circle of diameter D or a B×H rectangle, and
 * keeps its area and perimeter in step with those sizes. Every dimension setter and both
 * constructors run SetArea(). The weighting value UdivF3 is recomputed only by SetUdivF3, which
 * the constructors call. Equivalent and hydraulic diameters are computed on demand, sections can
 * be compared for equality and ordered, and sizes are written to XML or formatted as a short
 * label.
 */
using System;
using System.Linq;
using System.Xml;

namespace ZENNEFEN
{
    [Serializable]
    public struct CutOut
    {
        /// <summary>
        /// Sizes are whole numbers. SetArea() divides their product by 1,000,000, so a 200x200
        /// section has area 0.04. B and H matter only for rectangles, and D only for circles.
        /// </summary>
        uint _B, _H, _D;
        bool _isCircle;
        float _Area;

        [NonSerialized]
        public string deb;       // Трассировка
        [NonSerialized]
        public float Delta;      // Трассировка

        /// <summary>
        /// Excluded from serialization, so a deserialized instance holds 0 here until SetUdivF3
        /// runs again.
        /// </summary>
        [NonSerialized]
        public float _UdivF3;
        /// <summary>
        /// Kept in the same units as the sizes, unlike the area: a 200x100 rectangle gives 600.
        /// </summary>
        float _Perimetr;

        [NonSerialized]
        public float _Dq;        // Сечение в виде эквивалентного круга
        public uint B
        {
            get { return _B; }
            set
            {
                _B = value;
                SetArea();
            }
        }
        public uint H
        {
            get { return _H; }
            set
            {
                _H = value;
                SetArea();
            }
        }
        public uint D
        {
            get { return _D; }
            set
            {
                _D = value;
                SetArea();
            }
        }

        public bool isCircle
        {
            get { return _isCircle; }
            set
            {
                _isCircle = value;
                SetArea();
            }
        }

        /// <summary>
        /// Copies only the shape and sizes. Trace fields and _Dq are reset, and area, perimeter and
        /// UdivF3 are recomputed from the copied sizes.
        /// </summary>
        public CutOut(CutOut cutOut_)
        {
            _Dq = 0F; deb = ""; Delta = 0F;
            _B = cutOut_.B;
            _H = cutOut_.H;
            _D = cutOut_.D;
            _isCircle = cutOut_.isCircle;
            _Perimetr = 0F; _Area = 0F;
            _UdivF3 = 0F;
            SetArea(); SetUdivF3();
        }
        public CutOut(uint B_, uint H_, uint D_, bool isCircle_)
        {
            _Dq = 0F; deb = ""; Delta = 0F;
            _B = B_;
            _H = H_;
            _D = D_;
            _isCircle = isCircle_;
            _Perimetr = 0F; _Area = 0F;
            _UdivF3 = 0F;
            SetArea(); SetUdivF3();
        }

        /// <summary>
        /// Установить ВсеРазмеры по Площади
        /// </summary>
        public void SetArea(float Area)
        {
            if (isCircle)   // круглый
            {
                // Inverts area = π·D²/4 with D scaled by 1000, so an area of π·0.01 gives D = 200.
                // Only D changes; B and H keep their old values. Convert.ToUInt32 throws for a
                // negative area.
                D = Convert.ToUInt32((2 * 1000) * Math.Sqrt(Area / Math.PI));
                _Perimetr = Convert.ToSingle(Math.PI * D);
            }
            else
            {
                // Setting B and then H each rerun SetArea() on the rounded sizes. The assignment
                // after this branch replaces that recomputed area with the exact requested value.
                // For example, 0.04 gives B = H = 200 and perimeter 800.
                B = Convert.ToUInt32((1000) * Math.Sqrt(Area)); H = B;
                _Perimetr = Convert.ToSingle(2 * (B + H));
            }
            _Area = Area;
        }
        /// <summary>
        /// Установить площадь центрального трубопровода
        /// </summary>
        public void AssignArea(float Area)
        {
            // Only the area changes; sizes, perimeter and UdivF3 keep their previous values.
            _Area = Area;
        }

        /// <summary>
        /// Установить Периметр и Площадь по геометии
        /// </summary>
        public void SetArea()
        {
            if (isCircle)   // круглый
            {
                _Area = Convert.ToSingle((Math.PI * Math.Pow(D, 2)) / 1000000 / 4);
                _Perimetr = Convert.ToSingle(Math.PI * D);
            }
            else
            {
                _Area = Convert.ToSingle((Convert.ToSingle(B * H)) / 1000000);
                _Perimetr = Convert.ToSingle(2 * (B + H));
            }
        }

        /// <summary>
        /// Площадь сечения тыс гладкого трубопровода
        /// </summary>
        public float Area
        {
            get { return _Area; }
        }
        /// <summary>
        /// Расчётная характеристика для взвешивания участка
        /// </summary>
        public float UdivF3
        {
            get { return _UdivF3; }
        }
        /// <summary>
        /// Установить Расчётный параметр для взвешивания участка, m*m^3
        /// </summary>
        public void SetUdivF3()
        {
            // Setters refresh area and perimeter but not this value, so it reflects the sizes as
            // of the last call here. For a circle it is D^5, so its fifth root gives back D. For a
            // rectangle, Dq is 1.265 times the fifth root of this value.
            if (isCircle)   // круглый
            {
                _UdivF3 = Convert.ToSingle(Math.Pow(_D, 5));
            }
            else
            {
                // (B·H)^3/(B+H), as in Dq: 200x200 gives 1.6e11.
                _UdivF3 = Convert.ToSingle(Math.Pow(_B * _H, 3) / (_B + _H));
            }
        }
        /// <summary>
        /// Периметр сечения тыс гладкого трубопровода
        /// </summary>
        public float Perimetr
        {
            get { return _Perimetr; }
        }
        /// <summary>
        /// Диаметр гидравлический
        /// </summary>
        public float Dg()
        {
            try
            {
                if (isCircle)   // круглый
                {
                    return Convert.ToSingle(D);
                }
                else
                {
                    // Computed as 2BH/(B+H) in unsigned integer arithmetic, so the fraction is
                    // dropped: 200x100 gives 133. When B + H is 0 the division throws, and the
                    // catch returns NaN.
                    return Convert.ToSingle(((2 * B * H) / (B + H)));
                }
            }
            catch { return float.NaN; }
        }
        /// <summary>
        /// Эквивалентный диаметр круглого сечения
        /// </summary>
        public float Dq
        {
            get
            {
                try
                {
                    if (isCircle)   // круглый
                    {
                        return Convert.ToSingle(D);
                    }
                    else
                    {
                        // For 200x200: 1.6e11 to the power 0.2 is about 174.1, and times 1.265
                        // gives roughly 220.
                        return Convert.ToSingle(1.265f * Math.Pow((Math.Pow(B * H, 3) / (B + H)), 0.2));
                    }
                }
                catch { return float.NaN; }
            }
        }

        /// <summary>
        /// Поменять местами размеры. True, если по факту менялись местами размеры 
        /// </summary>
        public bool SwapBxH()
        {
            // Writes the fields directly and skips the setters. Area, perimeter and UdivF3 need no
            // update because they are symmetric in B and H. The swap also happens for circles, but
            // only a rectangle reports true.
            uint b = B;
            _B = H;
            _H = b;
            if (isCircle) return false;
            else return true;
        }
        /// <summary>
        /// Сравнения на равно
        /// </summary>
        public static bool operator ==(CutOut a, CutOut b)
        {
            // Circles compare D only. Rectangles compare B and H in order, so 200x100 and 100x200
            // are unequal. Sizes that the shape does not use are ignored.
            return (a.isCircle != b.isCircle) ? false : a.isCircle ? (a.D == b.D) : (a.B == b.B && a.H == b.H);
        }
        /// <summary>
        /// Сравнения на неравно
        /// </summary>
        public static bool operator !=(CutOut a, CutOut b)
        {
            return !(a == b);
        }
        /// <summary>
        /// Сравнения 'меньше','больше'
        /// </summary>
        public static bool operator <(CutOut a, CutOut b)
        {
            return b > a;
        }
        /// <summary>
        /// Сравнения 'меньше','больше'
        /// </summary>
        public static bool operator >(CutOut a, CutOut b)
        {
            // Any circle ranks above any rectangle, whatever the sizes.
            if (a.isCircle != b.isCircle)
            {
                if (a.isCircle) return true;
                if (b.isCircle) return false;
            }
            if (a.isCircle) return a.D > b.D;
            else
            {
                // Rectangles rank by B + H, then by the longer side, then by the shorter side.
                // 300x100 and 200x200 tie on 400, and 300 > 200 makes the first greater. 200x100
                // and 100x200 rank neither greater nor smaller than each other.
                if (a.B + a.H > b.B + b.H) return true;
                if (a.B + a.H < b.B + b.H) return false;
                uint sideA = Math.Max(a.B, a.H);
                uint sideB = Math.Max(b.B, b.H);
                if (sideA > sideB) return true;
                if (sideA < sideB) return false;
                sideA = Math.Min(a.B, a.H);
                sideB = Math.Min(b.B, b.H);
                return sideA > sideB;
            }
        }
        /// <summary>
        /// Вывод параметров сечения в векторый файл
        /// </summary>
        public void OutXMLElement(XmlWriter xmlWriter)
        {
            // Writes one empty element holding only the sizes that describe the shape; the caller
            // opens and closes the surrounding element.
            if (isCircle)
            {
                xmlWriter.WriteStartElement("CutOutD");
                xmlWriter.WriteAttributeString("D", D.ToString());
                xmlWriter.WriteEndElement();
            }
            else
            {
                xmlWriter.WriteStartElement("CutOutBxH");
                xmlWriter.WriteAttributeString("B", B.ToString());
                xmlWriter.WriteAttributeString("H", H.ToString());
                xmlWriter.WriteEndElement();
            }
        }
        public string lsp()
        {
            // D = 250 gives "%%c250"; a 300x200 rectangle gives "300x200".
            if(isCircle) return "%%c" +D.ToString();
            else return B.ToString()+"x"+H.ToString();
        }
    }
}
