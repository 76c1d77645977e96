/*
 * Represents a 3D direction as float coordinates plus a PoluOs tag that names it when it is one of
 * the six unit axis vectors. Constructors either derive the coordinates from the tag, derive the
 * tag from the coordinates by matching the static dirs3D table within FSingle tolerance, or take
 * both as given. == compares coordinates within tolerance, while Equals compares them exactly, and
 * < and > order vectors by x, then y, then z. OutXMLElement and the XmlTextReader constructor form
 * a round trip that uses Chief.numberFormatInfo.
 */
using System;
using CommonUse;
using PRESENTATION;

namespace ZENNEFEN
{
    /// <summary>
    /// Задаёт трёхмерное направление, которое может быть задано словесно через PoluOs или явно заданием x, y, z.
    /// </summary>
    [Serializable]
    public struct Dir3D
    {
        /// <summary>
        /// Named direction; the four-argument constructor and scaled do not check it against x, y
        /// and z.
        /// </summary>
        public PoluOs poluOs;


        public float x;
        public float y;
        public float z;


        #region "Основное"

        /// <summary>
        /// The hash depends only on poluOs; the coordinates do not affect it.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)poluOs;
        }


        /// <summary>
        /// Compares the three coordinates exactly, without FSingle tolerance, and ignores poluOs; o
        /// must be a Dir3D for a true result.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o.GetType().FullName == "ZENNEFEN.Dir3D" && x == ((Dir3D)o).x && y == ((Dir3D)o).y && z == ((Dir3D)o).z)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Stores the coordinates and the tag exactly as given, without matching them.
        /// </summary>
        public Dir3D(float x_, float y_, float z_, PoluOs poluOs_)
        {
            x = x_;
            y = y_;
            z = z_;
            poluOs = poluOs_;
        }


        /// <summary>
        /// Создаёт стандартное направление, указанное через PoluOs
        /// </summary>
        /// <param name="poluOs_"></param>
        public Dir3D(PoluOs poluOs_)
        {
            x = 0;
            y = 0;
            z = 0;

            // Example: nY gives (0, -1, 0); every tag outside the six axes leaves all three
            // coordinates at zero.
            switch (poluOs_)
            {
                case PoluOs.pX:
                    x = 1;
                    break;
                case PoluOs.nX:
                    x = -1;
                    break;
                case PoluOs.pY:
                    y = 1;
                    break;
                case PoluOs.nY:
                    y = -1;
                    break;
                case PoluOs.pZ:
                    z = 1;
                    break;
                case PoluOs.nZ:
                    z = -1;
                    break;
                default:
                    break;
                // в противном случае все координаты равны нулю
            }
            poluOs = poluOs_;
        }


        /// <summary>
        /// Создаёт произвольное направление, определённое через координаты x y z
        /// </summary>
        /// <param name="x_"></param>
        /// <param name="y_"></param>
        /// <param name="z_"></param>
        public Dir3D(float x_, float y_, float z_)
        {
            x = x_;
            y = y_;
            z = z_;
            // The tag is found by searching the table, e.g. (0, 0, -1) gives nZ and (0.7f, 0.7f,
            // 0) gives nonStandart.
            poluOs = GetPoluOs(x, y, z);
        }

        

        /// <summary>
        /// Возвращает PoluOs, соответствующий координатам x, y, z.
        /// </summary>
        /// <returns></returns>
        public static PoluOs GetPoluOs(float x, float y, float z)
        {
            // Linear scan over the six table entries, with tolerance on each coordinate.
            for (int i = 0; i < dirs3D.Length; i++)
            {
                if (FSingle.F1EqualF2( dirs3D[i].x , x )
                    && FSingle.F1EqualF2( dirs3D[i].y , y )
                    && FSingle.F1EqualF2( dirs3D[i].z , z ) )
                    return dirs3D[i].poluOs;
            }
            return PoluOs.nonStandart;
        }


        /// <summary>
        /// The indices follow the order in which dirs3D is initialized; every other tag,
        /// nonStandart included, throws through SVent.NewExConstruction.
        /// </summary>
        public static void GetDir3D(PoluOs poluOs, out Dir3D dir3D)
        {
            switch (poluOs)
            {
                case PoluOs.pX:
                    dir3D = Dir3D.dirs3D[0];
                    break;
                case PoluOs.nX:
                    dir3D = Dir3D.dirs3D[1];
                    break;
                case PoluOs.pY:
                    dir3D = Dir3D.dirs3D[2];
                    break;
                case PoluOs.nY:
                    dir3D = Dir3D.dirs3D[3];
                    break;
                case PoluOs.pZ:
                    dir3D = Dir3D.dirs3D[4];
                    break;
                case PoluOs.nZ:
                    dir3D = Dir3D.dirs3D[5];
                    break;
                default:
                    throw SVent.NewExConstruction("WrongDir", poluOs);
            }
        }
        #endregion "Основное"



        #region  =========== ПЕРЕГРУЗКА ОПЕРАТОРОВ  ==============


        /// <summary>
        /// Tolerance comparison of coordinates only, so two directions with different tags but
        /// matching coordinates are equal here.
        /// </summary>
        public static bool operator ==(Dir3D a, Dir3D b)
        {
            return  (CommonUse.FSingle.F1EqualF2( a.x, b.x ) 
                    && CommonUse.FSingle.F1EqualF2(a.y, b.y) 
                    && CommonUse.FSingle.F1EqualF2(a.z, b.z) );
        }


        public static bool operator !=(Dir3D a, Dir3D b)
        {
            return ! (a == b);
        }

        /// <summary>
        /// Negates the coordinates and swaps each paired tag (pX and nX, pAxono and nAxono and so
        /// on); tags without a pair, such as nonStandart, are kept.
        /// </summary>
        public Dir3D opposite
        {
            get
            {
                PoluOs newPoluOs;
                switch (this.poluOs)
                {
                    case PoluOs.nX:
                        newPoluOs = PoluOs.pX;
                        break;
                    case PoluOs.pX:
                        newPoluOs = PoluOs.nX;
                        break;
                    case PoluOs.nY:
                        newPoluOs = PoluOs.pY;
                        break;
                    case PoluOs.pY:
                        newPoluOs = PoluOs.nY;
                        break;
                    case PoluOs.nZ:
                        newPoluOs = PoluOs.pZ;
                        break;
                    case PoluOs.pZ:
                        newPoluOs = PoluOs.nZ;
                        break;
                    case PoluOs.nAxono:
                        newPoluOs = PoluOs.pAxono;
                        break;
                    case PoluOs.pAxono:
                        newPoluOs = PoluOs.nAxono;
                        break;
                    default:
                        newPoluOs = this.poluOs;
                        break;
                }
                return new Dir3D(-this.x, -this.y, -this.z, newPoluOs);
            }
        }



        /// <summary>
        /// The tag is kept: pX scaled by 2 gives (2, 0, 0) still tagged pX, and OutXMLElement will
        /// then write its coordinates.
        /// </summary>
        public Dir3D scaled(float scaleFactor)
        {
            return new Dir3D (x * scaleFactor, y * scaleFactor, z * scaleFactor, this.poluOs);
        }
        

        /// <summary>
        /// Order is lexicographic, with ties decided by exact float equality: (1, 0, 0) &gt; (0, 5,
        /// 9) is true because x decides, and comparing (1, 2, 3) with itself throws ExProgrammer.
        /// </summary>
        public static bool operator >(Dir3D a, Dir3D b)
        {
            if (a.x > b.x)
                return true;
            else
            {
                if (a.x == b.x)
                {
                    if (a.y > b.y)
                        return true;
                    else
                    {
                        if (a.y == b.y)
                        {
                            if (a.z > b.z)
                                return true;
                            else
                            {
                                if (a.z == b.z)
                                    throw new ExProgrammer("Не предусмотрено сравнивать по старшинству одинаковые векторы.");
                                else
                                    return false;
                            }
                        }
                        else
                            return false;
                    }
                }
                else
                    return false;
            }
        }


        /// <summary>
        /// Same ordering as &gt;, with the same exception when the vectors are identical.
        /// </summary>
        public static bool operator <(Dir3D a, Dir3D b)
        {
            if (a.x < b.x)
                return true;
            else
            {
                if (a.x == b.x)
                {
                    if (a.y < b.y)
                        return true;
                    else
                    {
                        if (a.y == b.y)
                        {
                            if (a.z < b.z)
                                return true;
                            else
                            {
                                if (a.z == b.z)
                                    throw new ExProgrammer("Не предусмотрено сравнивать по старшинству одинаковые векторы.");
                                else
                                    return false;
                            }
                        }
                        else
                            return false;
                    }
                }
                else
                    return false;
            }
        }

        #endregion =========== ПЕРЕГРУЗКА ОПЕРАТОРОВ  ==============


        /// <summary>
        /// Направление в абсолютной системе координат.
        /// Задано через координаты единичного вектора в полярных осях.
        /// Либо через POluOs - сокращения (pX; nX; pY; nY; pZ; nZ)
        /// </summary>
        private static Dir3D[] dirs3D = new Dir3D[]
            {
                new Dir3D(PoluOs.pX),
                new Dir3D(PoluOs.nX),
                new Dir3D(PoluOs.pY),
                new Dir3D(PoluOs.nY),
                new Dir3D(PoluOs.pZ),
                new Dir3D(PoluOs.nZ)
            };


        /// <summary>
        /// Из объекта данного типа записывает XmlElement в xmlWriter
        /// </summary>
        public void OutXMLElement(System.Xml.XmlWriter xmlWriter)
        {
            // The tag is written for every direction; for nonStandart its standard vector is (0,
            // 0, 0), so coordinates are omitted only for a zero vector.
            xmlWriter.WriteStartElement("Dir3D");
            xmlWriter.WriteAttributeString("poluOs", this.poluOs.ToString());
            // координаты пишутся для всякого направления, отличного от единичного вектора своей полуоси
            if (this != new Dir3D(poluOs))
            {
            // The "." separator from Chief.numberFormatInfo lets the XML constructor parse these
            // values whatever the current culture.
            xmlWriter.WriteAttributeString("x", x.ToString(PRESENTATION.Chief.numberFormatInfo));
            xmlWriter.WriteAttributeString("y", y.ToString(PRESENTATION.Chief.numberFormatInfo));
            xmlWriter.WriteAttributeString("z", z.ToString(PRESENTATION.Chief.numberFormatInfo));
            }

            xmlWriter.WriteEndElement();
        }



        /// <summary>
        /// По xmlReader устанавливает состояние newDir3D.
        /// </summary>
        public Dir3D(System.Xml.XmlTextReader xmlReader)
        {
            // A struct constructor must assign every field before it can pass this as an out
            // argument to GetDir3D.
            this.poluOs = PoluOs.nonStandart;
            this.x = 0;
            this.y = 0;
            this.z = 0;

            System.Globalization.NumberFormatInfo numberFormatInfo = Chief.numberFormatInfo;
            // An element without attributes yields the zero vector tagged nonStandart.
            if (xmlReader.HasAttributes)
            {
                // The reader is left on the element's last attribute.
                xmlReader.MoveToFirstAttribute();
                do
                {
                    switch (xmlReader.Name)
                    {
                        case "poluOs":

                            switch (xmlReader.Value)
                            {
                                case "nX":
                                    poluOs = PoluOs.nX;
                                    break;
                                case "pX":
                                    poluOs = PoluOs.pX;
                                    break;
                                case "nY":
                                    poluOs = PoluOs.nY;
                                    break;
                                case "pY":
                                    poluOs = PoluOs.pY;
                                    break;
                                case "nZ":
                                    poluOs = PoluOs.nZ;
                                    break;
                                case "pZ":
                                    poluOs = PoluOs.pZ;
                                    break;
                                case "pnXYZ":
                                    // continue inside this switch jumps to the loop's
                                    // MoveToNextAttribute and skips GetDir3D, so "pnXYZ" keeps the
                                    // tag read so far.
                                    continue;
                                default:
                                    // An unknown tag becomes nonStandart and keeps any coordinates
                                    // that have already been read.
                                    poluOs = PoluOs.nonStandart;
                                    continue;

                            }
                            // Overwrites all four fields with the table entry, so only coordinate
                            // attributes that come after poluOs survive. Example: poluOs="pX"
                            // followed by x="2" gives (2, 0, 0) tagged pX.
                            Dir3D.GetDir3D(poluOs, out this);
                            break;
                        case "x":
                            // Convert.ToSingle throws on text that is not a number, and the
                            // exception leaves the constructor.
                            x = Convert.ToSingle(xmlReader.Value, numberFormatInfo);
                            break;
                        case "y":
                            y = Convert.ToSingle(xmlReader.Value, numberFormatInfo);
                            break;
                        case "z":
                            z = Convert.ToSingle(xmlReader.Value, numberFormatInfo);
                            break;
                        default:
                            break;
                    }

                } while (xmlReader.MoveToNextAttribute());
            }
        }
    }
}
