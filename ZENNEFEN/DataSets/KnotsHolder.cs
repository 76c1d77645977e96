/*
 * Loads the knot database from XSD and XML files named in the configuration into an
 * XmlDataDocument, links its Group, Knot and Book tables, fills default values and keeps one
 * shared instance. All loading happens in the constructor; afterwards the inherited root,
 * navigator and dictionary fields and knotsDVM serve lookups on the same DataSet.
 */
namespace ZENNEFEN.DataSets
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Windows.Forms;
	using System.Xml;
	using System.Xml.XPath;
	
	public class KnotsHolder : ComplectsHolder
	{
		public DataViewManager knotsDVM;
		public DataTable GroupTable;
		private bool hasFinalized = false;

		/// <summary>
		/// Runs its cleanup only once and releases the data of this object, not of the current
		/// singleton: the Instance setter drops the old holder while a new one may already be in use.
		/// </summary>
		~KnotsHolder()
		{
			if (!hasFinalized) {
				xmlDataDocument.DataSet.AcceptChanges();
				knotsDVM.Dispose();
				xPathNavigator = null;
				xmlDataDocument.RemoveAll();
				xmlDataDocument = null;
				GroupTable = null;
				_Dictionaries.Clear();
				
				hasFinalized = true;
				GC.ReRegisterForFinalize(this);
			}
		}
		
		private static KnotsHolder _Instance;
		public static KnotsHolder Instance {
			get
			{
				if (_Instance == null) {
					_Instance = new KnotsHolder();
				}
				return _Instance;
			}
			set
			{
				// The assigned value is ignored; any assignment only clears the cached holder, so
				// the next get rereads both files.
				_Instance = null;
			}
		}
		
		public override string DefaultTypeID
		{
			get
			{
				return "DefaultKnotID";
			}
		}
		
		public KnotsHolder()
		{
			filename = CommonUse.MyConfig.Instance.knotsHolderFilename_woext;
			xmlDataDocument = new XmlDataDocument();
			xmlDataDocument.PreserveWhitespace = true;	// не меняем форматировку
			try
			{
				xmlDataDocument.DataSet.ReadXmlSchema(filename + ".xsd"); //file name
				GroupTable = xmlDataDocument.DataSet.Tables["Group"];
				// GroupKnot makes Group.Type the parent of Knot.Group, and KnotBook makes
				// Knot.BookID the parent of Book.BookID; both exist before Load so the rows loaded
				// next are linked.
				xmlDataDocument.DataSet.Relations.Add(new DataRelation("GroupKnot",
				                                                       xmlDataDocument.DataSet.Tables["Group"].Columns["Type"],
				                                                       xmlDataDocument.DataSet.Tables["Knot"].Columns["Group"]));
				xmlDataDocument.DataSet.Relations.Add(new DataRelation("KnotBook",
				                                                       xmlDataDocument.DataSet.Tables["Knot"].Columns["BookID"],
				                                                       xmlDataDocument.DataSet.Tables["Book"].Columns["BookID"]));

				XmlTextReader reader = new XmlTextReader(filename + ".xml");	//file name
				xmlDataDocument.PreserveWhitespace = false;	// сейчас обходимся без pretty print
				try { xmlDataDocument.Load(reader); }
				finally { reader.Close(); }

				// Prefixes each description with its key, e.g. KnotID 7 and Description Elbow give
				// 7.Elbow; empty Flow and CutOut become Both and empty Exclude becomes false, and
				// DBNull also reads as empty.
				foreach (DataRow loRow in xmlDataDocument.DataSet.Tables["Knot"].Rows )
				{
					// добавим в описание ключ
					loRow["Description"] = loRow["KnotID"].ToString()+"."+loRow["Description"].ToString();
					if ( loRow["Flow"].ToString() == "" ) loRow["Flow"] = "Both";
					if ( loRow["CutOut"].ToString() == "" ) loRow["CutOut"]= "Both";
					if ( loRow["Exclude"].ToString() == "" ) loRow["Exclude"]= false;
				};
				
				foreach(DataRow loRow in xmlDataDocument.DataSet.Tables["Book"].Rows )
				{
					// Turns each two-character backslash-n sequence stored in Publish into a real
					// line break.
					loRow["Publish"]= loRow["Publish"].ToString().Replace("\\n","\n");
				};
				
			}
			catch (Exception err)
			{
				MessageBox.Show("Не загружается база узлов: <"+filename+".xml>, "+err.Message, "Аварийное завершение программы",
				                MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Any failure above ends construction with SVFatalException after the message, so
				// no half-loaded holder is returned.
				throw new SVFatalException("Требуется исправить базу");
			}

			// Marks the defaults and prefixes written above as unchanged, so row states show only
			// later edits.
			xmlDataDocument.DataSet.AcceptChanges();
			
			knotsDVM = new DataViewManager(xmlDataDocument.DataSet);
			
			root = xmlDataDocument.DocumentElement;
			xPathNavigator = xmlDataDocument.CreateNavigator();
			_Dictionaries = new Hashtable(100);
		}
	}
}
