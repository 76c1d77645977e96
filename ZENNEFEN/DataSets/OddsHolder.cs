/*
 * Loads the additional-tables database from the XSD and XML files named in the configuration into
 * an XmlDataDocument, sets empty Segment IDs to Any and keeps one shared instance; resetting
 * Instance makes the next read reload the files.
 */
namespace ZENNEFEN.DataSets
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Windows.Forms;
	using System.Xml;
	using System.Xml.XPath;
	
	public class OddsHolder : ComplectsHolder
	{
		private static OddsHolder _Instance;
		public static OddsHolder Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new OddsHolder();
				}
				return _Instance;
			}
			set
			{
				// Any assigned value is ignored; assignment only drops the cached holder.
				_Instance = null;
			}
		}
		
		public override String DefaultTypeID
		{
			get
			{
				return "DefaultTwoBindID";
			}
		}

		public OddsHolder()
		{
			filename = CommonUse.MyConfig.Instance.oddsHolderFilename_woext;
			xmlDataDocument = new XmlDataDocument();
			xmlDataDocument.PreserveWhitespace = true;	// не меняем форматировку
			try
			{
				xmlDataDocument.DataSet.ReadXmlSchema(filename + ".xsd"); //file name

				XmlTextReader reader = new XmlTextReader(filename + ".xml");	//file name
				xmlDataDocument.Load(reader);
				reader.Close();
				
				foreach (DataRow loRow in xmlDataDocument.DataSet.Tables["Segment"].Rows )
				{
					// Empty or missing SegmentID, which converts to an empty string, becomes Any.
					if ( loRow["SegmentID"].ToString() == "" ) loRow["SegmentID"] = "Any";
				}
			}
			catch (Exception err)
			{
				// A load failure is shown to the user and the application is asked to exit,
				// instead of throwing as the knot holder does.
				MessageBox.Show("Не загружается база дополнительных таблиц: <"+filename+".xml>, "+
				                err.Message, "Аварийное завершение программы",
				                MessageBoxButtons.OK, MessageBoxIcon.Error);
				Application.Exit();
			}
			root = xmlDataDocument.DocumentElement;
			xPathNavigator = xmlDataDocument.CreateNavigator();
			_Dictionaries = new Hashtable(5);
		}
	}
}
