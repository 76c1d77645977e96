using System;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace ZENNEFEN.DataSets
{
	/// <summary>
	/// Singleton over the materials file: Material rows with round (CutOutD) and rectangular
	/// (CutOutBxH) cross-sections.
	/// </summary>
	public class MaterialsHolder
	{
		protected string filename;
		private XmlDataDocument materialsXmlDoc;
        private DataView HView;
		private DataViewManager materialsDVM;
		
		private static MaterialsHolder _Instance;
		public static MaterialsHolder Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new MaterialsHolder();
				}
				return _Instance;
			}
		}
		
		#region Try to R/O whole version
		private bool isGetD_Or_BH;
		private int _MaterialID;
		private bool _isCircle;
		private DataRow[] D_Or_BHRows;

		#endregion

		public MaterialsHolder()
		{
			//материалы сделаем в растворенном во всеобъемлющем
			// < MaterialsHolder>
			if (materialsXmlDoc != null) return;
			materialsXmlDoc = new XmlDataDocument();
			filename = CommonUse.MyConfig.Instance.materialsHolderFilename_woext;
			// This is outside the try, so a schema error propagates as it is and is not turned
			// into ExProgrammer.
			materialsXmlDoc.DataSet.ReadXmlSchema(filename+".xsd");
			try
			{
				XmlTextReader reader = new XmlTextReader(filename+".xml");
				materialsXmlDoc.DataSet.Clear();
				materialsXmlDoc.Load(reader);
				reader.Close();
				// Расставим признаки IncludeFlag в таблице CutOutBxH: первое сечение каждой ширины B,
				// как и при обновлении материала 4
				foreach (DataRow dr in materialsXmlDoc.DataSet.Tables["Material"].Rows)
				{	object prevB = ""; 
					DataRow[] childHs = dr.GetChildRows("Material_CutOutBxH");
					foreach (DataRow drH in childHs)
					{	if (!drH["B"].Equals(prevB)) {
							drH["IncludeFlag"] = true;
							prevB = drH["B"];
						}
						else
							drH["IncludeFlag"] = false;
					}
				}
            }
			catch (Exception e)
			{
				throw new ExProgrammer("Не удалось загрузить базу материалов");
			}

			materialsDVM = new DataViewManager(materialsXmlDoc.DataSet);
			materialsDVM.DataViewSettings["Material"].Sort = "Description";
			materialsDVM.DataViewSettings["CutOutD"].Sort = "D";
			materialsDVM.DataViewSettings["CutOutBxH"].Sort ="B,H,IncludeFlag"; 
			materialsDVM.DataViewSettings["CutOutBxH"].Sort = "B";
			// B lists show only the rows flagged true above.
			materialsDVM.DataViewSettings["CutOutBxH"].RowFilter="IncludeFlag=true";

		}
		
		/// Обновление для узла "4" полного списка сечений по DBHConnectID
		public void UpdDBHListForMaterial4(XmlElement KnotDB, string DBHConnectID)
		{
			if (KnotDB == null)
			{
				CtrlUser.Instance.RaiseStatusMessageOccur("не найден список присоединяемых сечений для узла");
				return;
			}
			// Узел с материалом "4"
			XmlNode ctrlMater4 = materialsXmlDoc.DocumentElement.SelectSingleNode("Material[@MaterialID='4']");
			XmlNode sourceDBH = KnotDB.SelectSingleNode("Material/XmlData/CutOutList[@DBHConnectID='" + DBHConnectID +"']");
			if (sourceDBH == null)
				return;
			// Обновляем узел 4 через строку с KnotID, если он их не содержит
			object testKnotID = ctrlMater4.Attributes["KnotID"].Value;
			// The key is Flow+CutOut+KnotID, e.g. "Both"+"Both"+"12" gives "BothBoth12". A match
			// means the list is already loaded.
			object userKnotID = string.Format("{0}{1}{2}",
			                                  KnotDB.Attributes["Flow"].Value,
			                                  KnotDB.Attributes["CutOut"].Value,
			                                  KnotDB.Attributes["KnotID"].Value);
			if (testKnotID != null && testKnotID.ToString() == userKnotID.ToString())
				return;

			ctrlMater4.Attributes["KnotID"].Value = userKnotID.ToString();
			// Сечения материала 4 меняются: прежний ответ GetD_Or_BH больше не годится
			isGetD_Or_BH = false;
			if (sourceDBH.Attributes["Description"] != null)
				ctrlMater4.Attributes["Description"].Value = sourceDBH.Attributes["Description"].Value;
			// Обновляем список сечений
			try
			{
				// Отключим связанные строки таблиц CutOutD и CutOutBxH
				while (ctrlMater4.ChildNodes.Count != 0)
				{
					if (ctrlMater4.ChildNodes[0].NodeType == XmlNodeType.Element)
					{
						DataRow logicalRow = materialsXmlDoc.GetRowFromElement((XmlElement)ctrlMater4.ChildNodes[0]);
						logicalRow.Delete();
					}
					else
					{
						ctrlMater4.RemoveChild(ctrlMater4.ChildNodes[0]);
					}
				}
				// Setting InnerXml creates new CutOutD/CutOutBxH rows under material 4.
				ctrlMater4.InnerXml = sourceDBH.InnerXml;
				// Если в узле DBH нет признаков включения сечения, выставим их
				if (sourceDBH.Attributes["IncludeFlag"] == null)
				{	object prevB = ""; 
					foreach (XmlNode ctrlNode in ctrlMater4.ChildNodes)
					{
						if (ctrlNode.NodeType == XmlNodeType.Element)
						{
							if (ctrlNode.Name == "CutOutD") continue;
							
							DataRow drH = materialsXmlDoc.GetRowFromElement((XmlElement)ctrlNode);
							if (!drH["B"].Equals(prevB)) {
								drH["IncludeFlag"] = true;
								prevB = drH["B"];
							}
							else
								drH["IncludeFlag"] = false;
						}
					}
					// Copies the flags back and marks the source with an IncludeFlag attribute, so
					// the next call skips this step.
					sourceDBH.InnerXml = ctrlMater4.InnerXml;
					// а у материала 4 все не включены 
					XmlAttribute newAttribut;
					newAttribut = KnotDB.OwnerDocument.CreateAttribute("IncludeFlag");
					sourceDBH.Attributes.Append(newAttribut);
				}
				return;
			}
			catch(Exception xe)
			{
				// A failure can leave material 4 partly replaced; it is reported in the status line.
				CtrlUser.Instance.RaiseStatusMessageOccur("Ошибка в базе материалов для MaterialID=4 "+xe.Message);
				return;
			}
		}
		
		public CurrencyManager BindMaterialList(Control control, ListControl listControl)
		{
			// Список задается таблицей, а не путем "Material.xxx" от DataViewManager: такой путь
			// ListControl в Mono не разбирает.
			listControl.DataSource = ((CurrencyManager)control.BindingContext[materialsDVM,"Material"]).List;
			listControl.DisplayMember = "Description";
			listControl.ValueMember = "MaterialID";
			return (CurrencyManager)control.BindingContext[listControl.DataSource];
		}
		
		private object CurrentMaterial(Control control)
		{
			return control.BindingContext[((CurrencyManager)control.BindingContext[materialsDVM,"Material"]).List].Current;
		}

		public CurrencyManager BindDList(Control control, ListControl listControl)
		{
			// Строки связи Material_CutOutD текущего материала; при смене материала список
			// привязывается заново.
			return ReBindHList(control, listControl, CurrentMaterial(control), "", "Material_CutOutD", "D");
		}
		
		public CurrencyManager BindBList(Control control, ListControl listControl)
		{
			return ReBindHList(control, listControl, CurrentMaterial(control), "IncludeFlag=true", "Material_CutOutBxH", "B");
		}
		
		/// <summary>
		/// parentRowView must be a DataRowView of a Material row. filter is applied as the
		/// RowFilter of that material's rows of relation (BxH by default), shown by member.
		/// </summary>
		public CurrencyManager ReBindHList(Control control, ListControl listControl, object parentRowView, string filter, string relation = "Material_CutOutBxH", string member = "H")
		{
			HView = ((DataRowView)parentRowView).CreateChildView(relation);
			HView.RowFilter = filter;
			listControl.DataSource = HView;
			listControl.DisplayMember = member;
			return (CurrencyManager)control.BindingContext[HView,""];
		}

		public DataRow GetMaterial(int MaterialID)
		{
			DataRow[] materials;
			try
			{
				materials = materialsXmlDoc.DataSet.Tables["Material"].Select("MaterialID="+MaterialID);
			}
			catch (Exception e)
			{
				CtrlUser.Instance.RaiseStatusMessageOccur("Ошибка в базе материалов для MaterialID="+MaterialID.ToString()+" "+e.Message);
				return null;
			}
			// Returns null both when nothing matches and when Select fails.
			return materials.Length > 0 ? materials[0] : null;
		}
		
		public DataRow[] GetD_Or_BH(int MaterialID, bool isCircle)
		{
			// Caches the last lookup by MaterialID and isCircle. A cached empty result is looked
			// up again.
			if (isGetD_Or_BH
			    && _MaterialID == MaterialID
			    && _isCircle == isCircle) {
				return D_Or_BHRows;
			} else {
				_MaterialID = MaterialID;
				_isCircle = isCircle;
			}
			try
			{
				DataRow[] materials = materialsXmlDoc.DataSet.Tables["Material"].Select("MaterialID="+MaterialID);
				if (isCircle) {
					// An unknown MaterialID throws here on materials[0], which is caught and
					// returns null.
					D_Or_BHRows = materials[0].GetChildRows("Material_CutOutD");
				} else {
					D_Or_BHRows = materials[0].GetChildRows("Material_CutOutBxH");
				}
			}
			catch (Exception e)
			{
				CtrlUser.Instance.RaiseStatusMessageOccur("Ошибка в базе материалов для MaterialID="+MaterialID.ToString()+" "+e.Message);
				isGetD_Or_BH = false;
				return null;
			}
			if (D_Or_BHRows.Length > 0) isGetD_Or_BH = true; else isGetD_Or_BH = false;
			return D_Or_BHRows;
		}

		/// <summary>
		/// Проверка совпадения узла с виртуальным материалом, если соответствий больше
		/// одного, то нужна процедура выбора типа (intake или exhaust) по Flow (для этой
		/// проверки задается параметр q
		/// </summary>
		/// <returns>
		/// 0 - не найден узел в базе материалов
		/// 1 - материал найден в одном из прямоугольных/кольцевого
		/// 2 - материал найден и там и там
		/// </returns>
		public int IsKnotIDEqMaterialID(string KnotID, out bool isCircle)
		{
			int returnedValue = 0;	// ошибка или материал не найден
			isCircle = true;		// Q - "D", default
			string filter;
			try
			{
				// KnotID goes into the XPath unquoted, so it is compared as a number.
				filter = string.Format("Material[@MaterialID = {0}]", KnotID);
				XmlNode material = materialsXmlDoc.DocumentElement.SelectSingleNode(filter);
				if (material != null)
				{
					XmlNode bxhNode  = material.SelectSingleNode("CutOutBxH");
					XmlNode dNode    = material.SelectSingleNode("CutOutD");
					if (bxhNode != null & dNode != null)
					{
						returnedValue = 2;
					}
					else
						if (bxhNode != null)
					{
						returnedValue = 1;
						// isCircle stays true when the result is 0 or 2.
						isCircle = false;
					}
					else
						if (dNode != null)
					{
						returnedValue = 1;
						isCircle = true;
					}
				}
				return returnedValue;
			}
			catch (Exception e)
			{
				CtrlUser.Instance.RaiseStatusMessageOccur(
					string.Format("Ошибка {0} в базе материалов для узла {1}",
					              e.Message, KnotID));
				return returnedValue;
			}
		}


		/// <summary>
		/// Returns the first matching row in document order, so it is the closest only if the file
		/// lists sizes ascending. Round sections use only D; rectangular ones use only B and H.
		/// </summary>
		public DataRow GetCloseCutOut(int MaterialID, bool isCircle, uint D, uint B, uint H)
		{
			string filter;
			uint dmax;
			XmlNode CutOut;
			
			try
			{
				dmax = Math.Max(B, H);
				if (isCircle){
					filter = "CutOutD[@D >= " + D + "]";
				} else {
					// A rectangle fits if max(B,H) lies between its sides in either order. For
					// B=300 and H=200, dmax=300 matches 400x250 or 250x400.
					filter = "CutOutBxH[(@B >= " + dmax + " and @H <= " + dmax + ") or (@B <= " +
					         dmax + " and @H >= " + dmax + ")]";
				}
				filter = "Material[@MaterialID = " + MaterialID + "]/" + filter;
				CutOut = materialsXmlDoc.DocumentElement.SelectSingleNode(filter);
				if (CutOut != null)
				{
					return materialsXmlDoc.GetRowFromElement((XmlElement)CutOut);
				}
				else
				{
					return null;
				}
			}
			catch (Exception e)
			{
				CtrlUser.Instance.RaiseStatusMessageOccur("Ошибка в базе материалов для MaterialID="+MaterialID.ToString()+" "+e.Message);
				return null;
			}
		}
	}
}
