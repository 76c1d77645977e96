/*
 * Holds session-wide settings and state for the application. Static fields carry status flags, a
 * message and payload, debug scratch values and XML stream helpers shared across the program. A
 * single instance is created lazily through Instance and provides general parameters in GnrlP,
 * form geometry, speed and height limits, and file paths built either from the executable's folder
 * or from a per-user data folder. Constructing an instance builds the in-memory DataSet, replaces
 * the static variant-count stack and XML stream objects, and copies template files from the
 * program folder into the user data folder when they are missing there.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Xml;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace CommonUse
{
    // <summary>
    //  Содержит поля и методы, необходимые для текущей сессии.
    //  Singleton (Sessionton)
    // </summary>
    [Serializable()]
    public class MyConfig
    {
        #region FlagsForSystemAccordingStatuses Поля необходимые для управления программой

        /// <summary>
        /// Stays null until a MyConfig is constructed; every constructor call replaces it with a
        /// new stack with initial capacity 10.
        /// </summary>
        [NonSerialized()] public static Stack stackVariantCount = null;
        [NonSerialized()] public static ListDictionary SpecTimer = new ListDictionary();
        [NonSerialized()] public static BitArray flags = new BitArray(1);
        [NonSerialized()] public static object data = null;
        [NonSerialized()] public static string message = null;
        [NonSerialized()] public static string deb = "";
        [NonSerialized()] public static ListDictionary ldDeb = new ListDictionary();
        [NonSerialized()] public static string varies = "Разные"; //Значение свойства противоречиво
        /// <summary>
        /// Treated as a bit set: the methods below combine StatusFlagType values into it with
        /// bitwise operators.
        /// </summary>
        [NonSerialized()] public static StatusFlagType StatusFlag = 0;
        public static object debug;

        #endregion


        public bool IsWordSpecification
        {
            // Convert.ToBoolean(null) returns false, so a missing key reads as false; a stored
            // "True" string also converts, but a value that cannot convert throws.
            get { return Convert.ToBoolean(GnrlP["IsWordSpecification"]); }
            set { GnrlP["IsWordSpecification"] = value; }
        }

        public static void ApplicationDoEvents()
        {
            Application.DoEvents();
        }

        /// <summary>
        /// OR adds the given bits and leaves any bits already set untouched.
        /// </summary>
        public static void setStatusFlag(StatusFlagType newValue)
        {
            StatusFlag |= newValue;
        }

        /// <summary>
        /// Overwrites the shared message and data; a later call to the two-argument-free overload
        /// leaves them as they were.
        /// </summary>
        public static void setStatusFlag(StatusFlagType newValue, string message, object data)
        {
            StatusFlag |= newValue;
            MyConfig.message = message;
            MyConfig.data = data;
        }

        /// <summary>
        /// OR forces the given bits to 1, then XOR flips exactly those bits to 0. For example,
        /// StatusFlag 0110 with clearValue 0011 gives 0111 after OR and 0100 after XOR.
        /// </summary>
        public static void clearStatusFlag(StatusFlagType clearValue)
        {
            StatusFlag |= clearValue;
            StatusFlag ^= clearValue;
        }

        /// <summary>
        /// Returns true if any bit of Value is set, not only when all are; a combined Value is true
        /// when just one of its flags is present.
        /// </summary>
        public static bool testStatusFlag(StatusFlagType Value)
        {
            return (StatusFlag & Value) != 0;
        }


        /// <summary>
        /// Формат записи чисел
        /// </summary>
        public static NumberFormatInfo _numberFormatInfo = null;


        /// <summary>
        /// Created on first read and then reused. Formatting or parsing with it uses a point as the
        /// decimal separator whatever the user's regional settings. Assigning null to the public
        /// backing field makes the next read build a fresh one.
        /// </summary>
        public static NumberFormatInfo numberFormatInfo
        {
            get
            {
                if (_numberFormatInfo == null)
                {
                    _numberFormatInfo = new NumberFormatInfo();
                    _numberFormatInfo.NumberDecimalSeparator = ".";
                }
                return _numberFormatInfo;
            }
        }


        /// <summary>
        ///  Если true, то всегда присутствует ТТП и ОЛ
        /// </summary>
        public static bool RunTime = false;


        #region Singleton (Instance)

        // Singleton (Instance)
        private static MyConfig _Instance;

        /// <summary>
        /// Assigning replaces the shared instance; assigning null makes the next read construct a
        /// new one, which reruns the constructor's side effects on the static fields.
        /// </summary>
        public static MyConfig Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MyConfig();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        #endregion


        #region GUI для моих настрок

        /// <summary>
        /// Public instance fields, so, unlike the static members, they are serialized with the
        /// instance.
        /// </summary>
        public Size _KnotChooserFormSize = new Size(670, 380);
        public Point _KnotChooserFormLocation = new Point(10, 10);
        public Size _MainFormSize = new Size(800, 600);
        public Point _MainFormLocation = new Point(10, 10);
        #endregion


        #region Каталоги приложения + пути к файлам и каталогам

        public string InitialDirectory
        {
            get
            {
                // A missing key gives an empty string, which is not an existing directory, so the
                // getter falls back to userDataPath.
                string Result = (GnrlP["InitialDirectory"] ?? "").ToString();
                if (!System.IO.Directory.Exists(Result))
                {
                    return this.userDataPath;
                }
                return System.IO.Path.GetDirectoryName(Result) + System.IO.Path.DirectorySeparatorChar;
            }
            set
            {
                // The value is treated as a file path: "C:\Data\a.txt" stores "C:\Data\", which
                // the getter then returns unchanged because GetDirectoryName("C:\Data\") is
                // "C:\Data" plus the separator.
                GnrlP["InitialDirectory"] = System.IO.Path.GetDirectoryName(value) + System.IO.Path.DirectorySeparatorChar;
            }
        }

        public string picPath
        {
            get { return this.prgPath + "PICS" + System.IO.Path.DirectorySeparatorChar; }
        }
        /// <summary>
        /// Returns the extension with its leading dot, such as ".doc", or an empty string when the
        /// name has none.
        /// </summary>
        public string getExt(string path)
        {
            return System.IO.Path.GetExtension(path);
        }
        public static MemoryStream ms;
        public static XmlWriter writer2;
        public static XmlReader reader2;
        public static XmlWriterSettings mssettings;

        public string prgPath
        {
            get
            {
                // Always ends with a directory separator, so the file name properties below simply
                // append a name.
                return System.IO.Path.GetDirectoryName(Application.ExecutablePath) + System.IO.Path.DirectorySeparatorChar;
            }
        }

        public string userDataPath
        {
            get
            {
                // работает на разных ОС
                return Application.UserAppDataPath.Replace(System.IO.Path.DirectorySeparatorChar + Application.ProductVersion, "") + System.IO.Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Takes the file of the same name from the program folder and copies it to the target
        /// folder. It does nothing when the target already exists, the source is absent, or the
        /// target folder does not exist, because it never creates folders.
        /// </summary>
        public void copyIfRequired(string File)
        {
            if (!System.IO.File.Exists(File))
            {
                string fname = System.IO.Path.GetFileName(File);
                System.IO.FileInfo fip = new System.IO.FileInfo(prgPath + fname);
                string WherePath = System.IO.Path.GetDirectoryName(File);
                if (fip.Exists && System.IO.Directory.Exists(WherePath))
                {
                    fip.CopyTo(WherePath + System.IO.Path.DirectorySeparatorChar + fname);
                }
            }
        } //End of copyIfRequired(string File)



        private string _WorkingDir;
        public string WorkingDir
        {
            get
            {
                // Пустая или еще не заданная (null) папка - корень диска C:.
                if (string.IsNullOrEmpty(_WorkingDir)) return @"C:" + System.IO.Path.DirectorySeparatorChar;
                // A separator is appended to whatever the setter stored.
                return _WorkingDir + System.IO.Path.DirectorySeparatorChar;
            }
            set
            {
                _WorkingDir = value;
            }
        }

        public string lspGenFilename
        {
            // Names built on userDataPath are per-user. Names built on prgPath sit next to the
            // executable.
            get { return this.userDataPath + "LSPOut_data.lsp"; }
        }

        public string lspLibFilename
        {
            get { return this.prgPath + "LSPlib.lsp"; }
        }

        public string dwgLibFilename
        {
            get { return this.userDataPath + "DWGlib.dwg"; }
        }

        public string tempBranchFilename
        {
            get { return this.userDataPath + "tempBranch.$$$"; }
        }

        public string wordShablonFilename
        {
            get { return this.userDataPath + "spec2.doc"; }
        }
        public string OOShablonFilename
        {
            get { return this.userDataPath + "spec2.odt"; }
        }

        public string dxfFilename
        {
            get { return this.userDataPath + "DXFOut_data.dxf"; }
        }

        public string xmlFilename
        {
            get { return this.userDataPath + "XSLTOut_data.xml"; }
        }

        public string xsltFilename
        {
            get { return this.prgPath + "XSLTOut.xsl"; }
        }

        public string resultFilename
        {
            get { return this.userDataPath + "Out.htm"; }
        }

        public string configFilename
        {
            get { return this.userDataPath + "SVent.ini"; }
        }

        public string bridgeFilename
        {
            get { return this.userDataPath + "Bridge.cfg"; }
        }

        public string cursorFilename
        {
            get { return this.prgPath + "CursorSquare.cur"; }
        }


        /// <summary>
        /// These names have no extension.
        /// </summary>
        public string knotsHolderFilename_woext
        {
            get { return this.prgPath + "knotlist1"; }
        }

        public string oddsHolderFilename_woext
        {
            get { return this.prgPath + "OddList1"; }
        }

        public string materialsHolderFilename_woext
        {
            get { return this.prgPath + "MaterialList"; }
        }


        #endregion


        /// <summary>
        /// General parameters keyed by name. ListDictionary searches linearly, which suits a small
        /// number of keys, and returns null for a missing key.
        /// </summary>
        public ListDictionary GnrlP = new ListDictionary();

        #region Задачи для версии 0.5.4

        /// <summary>
        /// Скорость в воротах в диапазоне
        /// </summary>
        public float VOtherGateFrom = 4;
        /// <summary>
        /// This range and the ventilator range below equal the Velocity table row with NaznID 0 (4
        /// to 5 and 8 to 12) but are separate values that SetUpTables does not link.
        /// </summary>
        public float VOtherGateTo = 5;

        /// <summary>
        /// Скорость в вентиляторе
        /// </summary>
        public float VOtherVentilatorFrom = 8;
        public float VOtherVentilatorTo = 12;

        #endregion


        #region Задачи для версии 0.7.4
        /// <summary>
        /// Высота одного сокращения объединительного коллектора (кладется один блок) для автоматического добавления сокращений
        /// </summary>
        public UInt32 maxH = 1000;

        /// <summary>
        /// Отношение максимальной высоты объединительного коллектора к
        /// его ширине, деленной на его высоту
        /// </summary>
        public float maxHDivBBDivH = 6.3f;

        #endregion

        public DataSet InMemDataSet;

        /// <summary>
        /// The initial 0 matches the first NaznID row; the Naznachenie table holds ids 0, 1 and 2.
        /// </summary>
        public int bmNaznacheniePosition = 0; // значение элемента для подстановки в DataTable VelocityDataset

        #region Конструктор

        public MyConfig()
        {
            InMemDataSet = new DataSet();
            // Must follow the DataSet's creation, because SetUpTables adds tables to InMemDataSet.
            SetUpTables();

            // стэк для подсчета предполагаемого количества вариантов
            stackVariantCount = new System.Collections.Stack(10);


            MyConfig.ms = new MemoryStream();

            // The settings leave the MemoryStream open when a writer using them is closed, and
            // they keep the XML declaration.
            MyConfig.mssettings = new XmlWriterSettings();
            mssettings.ConformanceLevel = ConformanceLevel.Auto;
            mssettings.CloseOutput = false;
            mssettings.OmitXmlDeclaration = false;

            // Перед началом работы программы надо скопировать куда надо все нужные файлы
            copyIfRequired(dwgLibFilename);
            // These paths lie under userDataPath and have their sources next to the executable.
            copyIfRequired(wordShablonFilename);
            copyIfRequired(OOShablonFilename);
        }

        #endregion


        #region Set Up Tables

        /// <summary>
        /// Builds three tables: Naznachenie with ids 0 to 2, Velocity with gate and ventilator
        /// speed ranges per id, and BH with one row of maxH 600 and ratio 6.3. Calling it again on
        /// the same DataSet throws DuplicateNameException because the table names repeat.
        /// </summary>
        public void SetUpTables()
        {
            DataColumn dc;
            DataRow dr;

            DataTable VelocityHolderDataTable = new DataTable("Naznachenie");
            dc = new DataColumn("NaznID", typeof(int));
            VelocityHolderDataTable.Columns.Add(dc);
            for (int i = 0; i < 3; i++)
            {
                dr = VelocityHolderDataTable.NewRow();
                dr["NaznID"] = i;
                VelocityHolderDataTable.Rows.Add(dr);
            }

            DataTable MaxBHDataTable = new DataTable("BH");
            dc = new DataColumn();
            // Same type as typeof(float); double literals assigned later, such as 6.3 or 3.5, are
            // converted to Single when stored.
            dc.DataType = System.Type.GetType("System.Single");
            dc.ColumnName = "maxHDivBBDivH";
            MaxBHDataTable.Columns.Add(dc);

            dc = new DataColumn("maxH", typeof(uint));
            MaxBHDataTable.Columns.Add(dc);

            dr = MaxBHDataTable.NewRow();
            dr["maxH"] = 600;
            dr["maxHDivBBDivH"] = 6.3;
            MaxBHDataTable.Rows.Add(dr);

            DataTable VelocityDataTable = new DataTable("Velocity");
            dc = new DataColumn("NaznID", typeof(int));
            VelocityDataTable.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.Single");
            dc.ColumnName = "VGateFrom";
            VelocityDataTable.Columns.Add(dc);
            dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.Single");
            dc.ColumnName = "VGateTo";
            VelocityDataTable.Columns.Add(dc);
            dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.Single");
            dc.ColumnName = "VVentilatorFrom";
            VelocityDataTable.Columns.Add(dc);
            dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.Single");
            dc.ColumnName = "VVentilatorTo";
            VelocityDataTable.Columns.Add(dc);

            dr = VelocityDataTable.NewRow();
            dr["NaznID"] = 0;
            dr["VGateFrom"] = 4;
            dr["VGateTo"] = 5;
            dr["VVentilatorFrom"] = 8;
            dr["VVentilatorTo"] = 12;
            VelocityDataTable.Rows.Add(dr);

            dr = VelocityDataTable.NewRow();
            dr["NaznID"] = 1;
            dr["VGateFrom"] = 5;
            dr["VGateTo"] = 6;
            dr["VVentilatorFrom"] = 10;
            dr["VVentilatorTo"] = 16;
            VelocityDataTable.Rows.Add(dr);

            dr = VelocityDataTable.NewRow();
            dr["NaznID"] = 2;
            dr["VGateFrom"] = 3.5;
            dr["VGateTo"] = 5.5;
            dr["VVentilatorFrom"] = 7.5;
            dr["VVentilatorTo"] = 16.5;
            VelocityDataTable.Rows.Add(dr);

            // Add the new DataTable objects to the DataSet.

            InMemDataSet.Tables.Add(VelocityHolderDataTable);
            // All tables must be in the DataSet before the relation is added. By default that
            // relation puts a unique constraint on Naznachenie.NaznID and a foreign key on
            // Velocity.NaznID, so a Velocity row whose id has no parent is rejected.
            InMemDataSet.Tables.Add(VelocityDataTable);
            InMemDataSet.Tables.Add(MaxBHDataTable);

            // Create parent relation
            InMemDataSet.Relations.Add(new DataRelation("GroupVelocity",
                InMemDataSet.Tables["Naznachenie"].Columns["NaznID"],
                InMemDataSet.Tables["Velocity"].Columns["NaznID"]));

            // Marks every row Unchanged, so HasChanges and GetChanges report only edits made after
            // setup.
            InMemDataSet.AcceptChanges();
        }
        #endregion
    }
}
