/*
 * Holds the application's process-wide state as statics and moves it between memory and files.
 * That state is the current SVent scheme, a loaded DXF drawing and a culture-independent number
 * format with "." as decimal separator. Schemes are saved and loaded with BinaryFormatter,
 * SoapFormatter or an XML reader, and each successful scheme load installs the result by assigning
 * Chief.sVent, whose setter raises the change events and subscribes the new scheme. Failures
 * inside the serialization step are caught and become a CtrlUser status message and a false
 * result. Scheme files are read through the nested SchemeBinder, which limits the types they may
 * contain.
 */
using System;
using System.Collections.Generic;
using XMLOutPut;
using ZENNEFEN;
using CommonUse;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using ZENNEFEN.DataSets;
using System.Data;


namespace PRESENTATION
{
	public class Chief
	{
        /// <summary>
        /// Backing field for IsDataValid; the property only assigns it, so writing either one has
        /// the same effect.
        /// </summary>
        public static bool _IsDataValid;
        /// <summary>
        /// Current scheme; SaveSVent and SaveSVentNew serialize this field directly, while
        /// assignments go through the sVent setter so events fire.
        /// </summary>
        protected static SVent _sVent;
        private static SortedList _knotConventions;
        /// <summary>
        /// Assigned only in the constructor, so it stays null until a Chief has been constructed;
        /// Dir3D reads it to write and parse coordinates.
        /// </summary>
        public static System.Globalization.NumberFormatInfo numberFormatInfo;



        /// <summary>
        /// Shared instance created on first access to Instance.
        /// </summary>
        private static Chief _Instance;

        /// <summary>
        /// Replaced by every LoadDxfDocument call, including calls whose load fails.
        /// </summary>
        protected static netDxf.DxfDocument _DxfDocument;

        public static bool IsDataValid
        {
            get { return _IsDataValid; }
            set
            {
                _IsDataValid = value;
            }
        }

        /// <summary>
        /// Each holder property forwards to that holder's own shared Instance; Chief keeps no
        /// reference of its own.
        /// </summary>
        public MaterialsHolder materialsHolder
        {
            get { return MaterialsHolder.Instance; }
        }

        public KnotsHolder knotsHolder
        {
            get { return KnotsHolder.Instance; }
        }

        public OddsHolder oddsHolder
        {
            get { return OddsHolder.Instance; }
        }

        /// <summary>
        /// isMS true returns the DocGeneratorMS shared instance, false returns the DocGeneratorOO
        /// one.
        /// </summary>
        public DocGenerator docGenerator(bool isMS)
        {
            if (isMS)
                return DocGeneratorMS.Instance;
            else
                return DocGeneratorOO.Instance;
        }
 

        /// <summary>
        /// The setter reads value.currentElement and calls value.Subscribe, so it expects a
        /// non-null SVent; listeners get SVentChanged first, then CurrentChanged for the new
        /// scheme's current element, and only then is the scheme subscribed.
        /// </summary>
        public static SVent sVent
        {
            get { return _sVent; }
            set 
            { 
                _sVent = value;
                CtrlUser.Instance.RaiseSVentChanged();
                CtrlUser.Instance.RaiseCurrentChanged(_sVent.currentElement);
                _sVent.Subscribe();
            }
        }



        public static SortedList knotConventions
        {
            get
            {
                return _knotConventions;
            }
        }

        /// <summary>
        /// The first access runs the constructor, so it can throw ExProgrammer when a resource
        /// holder fails to load.
        /// </summary>
        public static Chief Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new Chief();
                }
                return _Instance;
            }
        }



        /// <summary>
        /// Checks each resource holder before anything is set; only the MS document generator is
        /// checked. A missing resource throws ExProgrammer before IsDataValid and numberFormatInfo
        /// are assigned.
        /// </summary>
        public Chief()
        {

            if (materialsHolder == null)
                throw new ExProgrammer("Не загружается база материалов.");
            if (knotsHolder == null)
                throw new ExProgrammer("Не загружается база узлов.");
            if (oddsHolder == null)
                throw new ExProgrammer("Не загружается база сегментов.");
            if (docGenerator(true) == null)
                throw new ExProgrammer("Не загружается таблица стилей.");

            IsDataValid = true;
            numberFormatInfo = new System.Globalization.NumberFormatInfo();
            numberFormatInfo.NumberDecimalSeparator = ".";

        }

        public static bool SaveSVent2(string filename)
        {
            return false;
        }

        
        /// <summary>
        /// Сохраняет текущее состояние приложения в файл с именем filename
        /// </summary>
        /// <param name="filename"></param>
        public static bool SaveSVent(string filename)
        {
            // Without a scheme no file is created and false is returned.
            if (sVent == null)
                return false;



            // Header written at the start of the file: a format version, the selected system type
            // and the byte offsets where the scheme and the InMemDataSet begin, which LoadSVent
            // reads back in its .DATB branch.
            ListDictionary listDictionary = new ListDictionary();
            listDictionary.Add("Version", "1");
            listDictionary.Add("selectedSystemType", SVent.selectedSystemType);
            // Offsets start as 0L placeholders so the header is serialized once with long values;
            // the real offsets are filled in by the loop below.
            listDictionary.Add("SVentChPos", 0L);
            listDictionary.Add("InMemDataSetChPos", 0L);


            bool saved = false;
            string message = "Файл сохранен";
            // File.Create truncates an existing file; it runs before the try, so an error opening
            // the file reaches the caller instead of becoming a status message.
            FileStream fs = File.Create(filename);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            try
            {
                fs.Position = 0;
                bf.Serialize(fs, listDictionary);
                // Writes the scheme right after the header, then rewrites the header at offset 0
                // with the real offsets, and repeats while the rewritten header ends past the
                // scheme's start. Example: a first header of 200 bytes gives SVentChPos 200; if
                // the rewritten header also ends at 200 the loop stops, but if it ends at 205 the
                // scheme and data set are written again from 205.
                do
                {
                    listDictionary["SVentChPos"] = fs.Position;
                    bf.Serialize(fs, _sVent);

                    listDictionary["InMemDataSetChPos"] = fs.Position;
                    bf.Serialize(fs, MyConfig.Instance.InMemDataSet);

                    fs.Flush();
                    // Rewinding overwrites the placeholder header in place, so fs.Position
                    // afterwards marks where the rewritten header ends.
                    fs.Position = 0;
                    bf.Serialize(fs, listDictionary);
                } while (fs.Position > (long)listDictionary["SVentChPos"]);
                fs.Flush();
                saved = true;
                // On success description holds the file path; on failure it holds the error text.
                sVent.description = filename;
            }
            catch (Exception e)
            {
                message = "Файл НЕ СОХРАНЕН: " + e.Message;
                sVent.description = message;
            }
            // The stream is closed on both paths before the saved event and status message are
            // raised.
            fs.Close();
            PRESENTATION.CtrlPresent.Instance.RaiseSVentSaved();
            CtrlUser.Instance.RaiseStatusMessageOccur(message);
            // The unsaved-changes flag is cleared only when the whole write succeeded.
            if (saved) sVent.IsChangedForSave = false;
            return saved;
        }

        /// <summary>
        /// Writes only the scheme as SOAP, with no header and no InMemDataSet; this is the layout
        /// that LoadSVentNew and the .DAT branch of LoadSVent read.
        /// </summary>
        public static bool SaveSVentNew(string filename)
        {
            bool saved = false;
            string message = "Файл сохранен";
            FileStream fs = File.Create(filename);
            System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
            try
            {
                formatter.Serialize(fs, _sVent);
                saved = true;
                sVent.description = filename;
            }
            catch (Exception e)
            {
                message = "Файл НЕ СОХРАНЕН: " + e.Message;
                sVent.description = message;
            }
            fs.Close();
            PRESENTATION.CtrlPresent.Instance.RaiseSVentSaved();
            CtrlUser.Instance.RaiseStatusMessageOccur(message);
            if (saved) sVent.IsChangedForSave = false;
            return saved;
        }

        /// <summary>
        /// Serializes the whole MyConfig.Instance as SOAP into its configFilename, replacing the
        /// previous file.
        /// </summary>
        public static void SaveIni()
        {
            FileStream fs = File.Create(MyConfig.Instance.configFilename);

            System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
            try
            {
                formatter.Serialize(fs, MyConfig.Instance);
            }
            catch (Exception e)
            {
            }

            fs.Close();
        }



        /// <summary>
        /// When the config file exists, MyConfig.Instance is replaced by the deserialized object;
        /// otherwise the current configuration stays unchanged.
        /// </summary>
        public static bool LoadIni()
        {
            string ini_file = MyConfig.Instance.configFilename;
            if (File.Exists(ini_file))
            {
                using (Stream stream = File.OpenRead(ini_file))
                {
                    try
                    {
                        System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
                        MyConfig.Instance = (MyConfig)formatter.Deserialize(stream);
                    }
                    catch (Exception e)
                    {
                        return true;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Parses into a fresh SVent and installs it only after LoadFullXml completes, so a parse
        /// failure leaves the current scheme in place.
        /// </summary>
        public static bool LoadSVentXml(string filename)
        {
            MyConfig.Instance.WorkingDir = Path.GetFullPath(filename);

            bool loaded = false;
            string message = string.Format("Файл {0} успешно открыт.", filename);
            FileStream fs = File.OpenRead(filename);
            System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(fs);
            // With no resolver the reader does not fetch external entities or DTDs referenced by
            // the file.
            xmlReader.XmlResolver = null;

            // This local shares its name with the static property, so the assignment below
            // qualifies it as Chief.sVent.
            SVent sVent = new SVent();
            try
            {
                sVent.LoadFullXml(xmlReader);
                sVent.description = filename;
                Chief.sVent = sVent;
                // После смены схемы окно показывает ее целиком; затем восстанавливается сохраненный вид.
                CtrlUser.Instance.RaiseRestoreView(sVent.currentView);
                loaded = true;
                sVent.IsChangedForSave = false;
            }
            catch (Exception e)
            {
                message = "Файл НЕ УДАЛОСЬ ОТКРЫТЬ: " + e.Message;
            }

            fs.Close();
            CtrlUser.Instance.RaiseStatusMessageOccur(message);



            xmlReader.Close();
            return loaded;
        }



        /// <summary>
        /// Chooses the format by file extension, case-insensitively; for any other extension
        /// nothing is read and false is returned.
        /// </summary>
        public static bool LoadSVent(string filename)
        {
            ListDictionary listDictionary = null;

            MyConfig.Instance.WorkingDir = Path.GetDirectoryName(filename);

            bool loaded = false;
            string message = string.Format("Файл {0} успешно открыт.", filename);
            FileStream fs = File.OpenRead(filename);
            try
            {
                if (Path.GetExtension(filename).ToUpper() == ".DAT")
                {
                    // .DAT holds one SOAP-serialized SVent starting at offset 0, as SaveSVentNew
                    // writes it.
                    System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
                    formatter.Binder = new SchemeBinder();

                    fs.Position = 0;
                    SVent sVent = (SVent)formatter.Deserialize(fs);
                    sVent.description = filename;

                    sVent.IsChangedForSave = false;
                    Chief.sVent = sVent;
                    loaded = true;
                }
                else
                    if (Path.GetExtension(filename).ToUpper() == ".DATB")
                    {
                        // .DATB starts with the ListDictionary header written by SaveSVent,
                        // followed by the scheme and the data set at the offsets it records.
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        bf.Binder = new SchemeBinder();

                        fs.Position = 0;

                        listDictionary = (ListDictionary)bf.Deserialize(fs);

                        // Only version "1" is understood; any other value throws SVException,
                        // which the outer catch turns into a status message.
                        switch (listDictionary["Version"].ToString())
                        {
                            case "1":

                                // Seeking to the recorded offset skips whatever bytes lie between
                                // the end of the header and the scheme.
                                fs.Position = (long)listDictionary["SVentChPos"];
                                SVent sVent = (SVent)bf.Deserialize(fs);
                                sVent.description = filename;
                                sVent.IsChangedForSave = false;

                                // The data set is optional: if it cannot be read, the scheme still
                                // loads and only a status message is raised.
                                try
                                {
                                    fs.Position = (long)listDictionary["InMemDataSetChPos"];
                                    MyConfig.Instance.InMemDataSet = (DataSet)bf.Deserialize(fs);
                                }
                                catch
                                {
                                    CtrlUser.Instance.RaiseStatusMessageOccur(String.Format("Невозможно прочитать конфигурацию из файла {0}", filename));
                                }

                                // A header without selectedSystemType falls back to
                                // SystemType.InflateSystem.
                                SVent.selectedSystemType = (SystemType) ( listDictionary["selectedSystemType"] ?? SystemType.InflateSystem);


                                Chief.sVent = sVent;
                                loaded = true;
                                break;
                            default:
                                throw new SVException(String.Format("Неподдерживаемая версия {0}", listDictionary["Version"].ToString()));
                        }
                    }
            }
            catch (Exception e)
            {
                message = "Файл НЕ УДАЛОСЬ ОТКРЫТЬ: " + e.Message;
            }

            fs.Close();
            CtrlUser.Instance.RaiseStatusMessageOccur(message);
            return loaded;
        }


        /// <summary>
        /// Загружает состояние приложения с имением filename
        /// </summary>
        /// <param name="filename"></param>
        public static bool LoadSVentNew(string filename)
        {
            // Reads the file as a single SOAP SVent whatever its extension, through the same
            // SchemeBinder as LoadSVent.
            MyConfig.Instance.WorkingDir = Path.GetDirectoryName(filename);

            bool loaded = false;
            string message = string.Format("Файл {0} успешно открыт.", filename);
            FileStream fs = File.OpenRead(filename);
            System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
            formatter.Binder = new SchemeBinder();
            try
            {
                SVent sVent = (SVent)formatter.Deserialize(fs);
                sVent.description = filename;
                Chief.sVent = sVent;
                loaded = true;
                sVent.IsChangedForSave = false;
            }
            catch (Exception e)
            {
                message = "Файл НЕ УДАЛОСЬ ОТКРЫТЬ: " + e.Message;
            }

            fs.Close();
            CtrlUser.Instance.RaiseStatusMessageOccur(message);
            return loaded;
        }



        /// <summary>
        /// Создаёт новый и пустой SVent.
        /// </summary>
        public static void NewSVent()
        {
            // The scheme is prepared before it is assigned, so the sVent setter's events see a
            // ready scheme; the unsaved-changes flag is cleared afterwards.
            SVent newSVent = new SVent();
            newSVent.PrepareSVent();
            sVent = newSVent;
            sVent.IsChangedForSave = false;
        }


        public static netDxf.DxfDocument DxfDocument
        {
            get { return _DxfDocument; }
            set { _DxfDocument = value; }
        }


        /// <summary>
        /// DxfDocument is replaced with a new empty document before loading, so after a failed load
        /// it holds that empty document rather than the previous drawing.
        /// </summary>
        public static bool LoadDxfDocument(string filename)
        {
            MyConfig.Instance.WorkingDir = Path.GetFullPath(filename);

            bool loaded = false;
            string message = string.Format("Файл {0} успешно открыт.", filename);
            DxfDocument = new netDxf.DxfDocument();

            try
            {
                DxfDocument.Load(filename);
                loaded = true;
            }
            catch (Exception e)
            {
                message = "Файл НЕ УДАЛОСЬ ОТКРЫТЬ: " + e.Message;
            }

            CtrlUser.Instance.RaiseStatusMessageOccur(message);
            return loaded;
        }



        public static bool IsStatusBlink = true;

        /// <summary>
        /// Файл схемы (.datb, .dat) читается только с теми типами, которые схема содержит: типы
        /// самой программы и перечисленные типы библиотек. Любой другой тип в файле отклоняется
        /// исключением, и файл не открывается.
        /// </summary>
        class SchemeBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Entries are the assembly's simple name, a colon and the full type name, matched
            /// exactly; nested types use "+".
            /// </summary>
            static readonly string[] libraryTypes = {
                "mscorlib:System.Collections.ArrayList", "mscorlib:System.Version",
                "System:System.Collections.Specialized.ListDictionary", "System:System.Collections.Specialized.ListDictionary+DictionaryNode",
                "System.Data:System.Data.DataSet", "System.Drawing:System.Drawing.PointF" };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Parsing through AssemblyName keeps only the simple name, so version, culture and
                // key token do not affect the match.
                string assembly = new System.Reflection.AssemblyName(assemblyName).Name;
                // Trailing brackets are stripped, so "ZENNEFEN.Dir3D[]" is checked as
                // "ZENNEFEN.Dir3D"; a generic name still contains inner "[" and is rejected for
                // the program's own assembly.
                string type = typeName.TrimEnd('[', ']');
                // && binds tighter than ||: a type passes if it is a non-generic type of SVent's
                // assembly, or if it is listed in libraryTypes. Returning null lets the formatter
                // resolve the type in its usual way.
                if (assembly == typeof(SVent).Assembly.GetName().Name && !type.Contains("[") || Array.IndexOf(libraryTypes, assembly + ":" + type) >= 0)
                    return null;
                // The exception aborts Deserialize, and the calling load method reports it as a
                // failed open.
                throw new System.Runtime.Serialization.SerializationException(String.Format("Тип {0} ({1}) не входит в схему", typeName, assemblyName));
            }
        }

	}

}
