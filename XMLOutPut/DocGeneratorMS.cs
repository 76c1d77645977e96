/*
 * Turns the source XML into a specification with an XSLT stylesheet compiled once in the
 * singleton's constructor, then opens the result for viewing. When Is9 is set, it reloads that
 * result, copies selected tables into the first table of a Word template through COM, and saves
 * the document in the user data path. Rows are written through Word's Selection, so each cell is
 * selected before text is typed into it.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Diagnostics;
using System.Windows.Forms;
using CommonUse;
using System.Reflection;

namespace XMLOutPut
{
	//класс DocGeneratorMS - обеспечивает взаимодействие с MSWord для автоматического заполнения спецификации РЗА
	public class DocGeneratorMS : DocGenerator
	{
		//singglton,то есть класс провайдера - один на всю программу (instance)
		public static readonly DocGenerator Instance = new DocGeneratorMS(); //This makes MyType a Singleton

		/// <summary>
		/// Set on each Is9 run and not closed here, so the filled document stays open in the
		/// visible Word window after saving.
		/// </summary>
		private Microsoft.Office.Interop.Word.Application app;
		private Microsoft.Office.Interop.Word._Document doc;

		//переменные - константы для обращения к функциям
		private static object missing = System.Reflection.Missing.Value;
		/// <summary>
		/// Word interop methods take their optional arguments as ref object, so these constants are
		/// boxed once into fields that can be passed by reference.
		/// </summary>
		private static object _true = true;
		private static object _false = false;
		private static object _wdCell = Microsoft.Office.Interop.Word.WdUnits.wdCell;
		private static object _wdLine = Microsoft.Office.Interop.Word.WdUnits.wdLine;
		private static object _wdMove = Microsoft.Office.Interop.Word.WdMovementType.wdMove;
		private static object _wdTextureNone = Microsoft.Office.Interop.Word.WdTextureIndex.wdTextureNone;
		private static object _wdColorGray625 = Microsoft.Office.Interop.Word.WdColor.wdColorGray625;
		private static object _wdColorWhite = Microsoft.Office.Interop.Word.WdColor.wdColorWhite;
		private static object _wdOpenFormatAuto = Microsoft.Office.Interop.Word.WdOpenFormat.wdOpenFormatAuto;
		private static object _wdOriginalDocumentFormat = Microsoft.Office.Interop.Word.WdOriginalFormat.wdOriginalDocumentFormat;
		private static object _wdDoNotSaveChanges = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
		private static object _wdFormatDocument = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocument;
		private static object _1 = 1;


		/// <summary>
		/// document() and embedded script are enabled, and XmlUrlResolver resolves imports. The
		/// stylesheet's own output settings are kept for the writer in RunGenerator. A load error
		/// is rethrown with the file name prepended to its message.
		/// </summary>
		public DocGeneratorMS()
		{
			resultTransform = new XslCompiledTransform();
			try
			{
				XsltSettings s = new XsltSettings(true, true);
				resultTransform.Load(MyConfig.Instance.xsltFilename, s, new XmlUrlResolver());

				settings = resultTransform.OutputSettings;
			}
			catch (Exception e)
			{
				throw new Exception("Не загружается " + MyConfig.Instance.xsltFilename + e.Message);
			}
		}

		/// <summary>
		/// The Word step reads whatever the stylesheet wrote to resultFilename, so that output must
		/// be well-formed XML; xPathNavigator reaches the stylesheet as the parameter KnotList.
		/// </summary>
		public override void RunGenerator(string resultDoc, XPathNavigator xPathNavigator, bool Is9, string Mode9)
		{
			float Zapas = (float)1.3;

			XsltArgumentList parameters = new XsltArgumentList();
			parameters.AddParam("KnotList", "", xPathNavigator);
			parameters.AddParam("Is9", "", Is9);
			parameters.AddParam("Mode9", "", Mode9);
			parameters.AddParam("Zapas", "", Zapas);
			int iRow = 0;


			XmlWriter resultDocument;
			try
			{
				resultDocument = XmlWriter.Create(MyConfig.Instance.resultFilename, settings);
			}
			catch (Exception e)
			{
				throw new Exception(e.Message + " Невозможно открыть файл... " + MyConfig.Instance.resultFilename);
			}
			try
			{
				resultTransform.Transform(resultDoc, parameters, resultDocument);
			}
			catch (Exception e)
			{
				throw new Exception("Не трансформируется... " + e.Message);
			}
			finally
			{
				// Closing in finally flushes the file before it is launched and reloaded below,
				// and releases it even when the transform fails.
				resultDocument.Close();
			}

			//открыть
			try
			{
				Process browser = new Process();
				browser.StartInfo.FileName = MyConfig.Instance.resultFilename;

				browser.StartInfo.WindowStyle = ProcessWindowStyle.Normal; // Visible Window
				browser.Start();
			}
			catch
			{
				MessageBox.Show("Не удается запустить браузер для просмотра htm фалов...", "Не запускается браузер");
			}



			//Mode9 вывод в MSWord
			if (Is9)
			{
				try
				{
					XmlDocument xmlSpecification = new XmlDocument();
					xmlSpecification.Load(MyConfig.Instance.resultFilename);

					app = new Microsoft.Office.Interop.Word.Application();
					app.Visible = true;
					object Missing = System.Reflection.Missing.Value;
					
					//c копией
					object Filename = MyConfig.Instance.wordShablonFilename;
					doc = app.Documents.OpenOld(ref Filename, ref _false, ref _false, ref _false,
						ref Missing, ref Missing, ref _false, ref Missing, ref Missing, ref _wdOpenFormatAuto);

					Microsoft.Office.Interop.Word.Window activeWindow = app.ActiveWindow;
					Microsoft.Office.Interop.Word.Table firstTable = doc.Tables[1];
					Microsoft.Office.Interop.Word.Selection Selection = activeWindow.Selection;
					// Rows.Add inserts before the given row, so inserting before row iRow and then
					// incrementing keeps the new rows in order. The first insert becomes row 3 and
					// pushes the old row 3 to row 4; the next insert goes before row 4. Rows 1 and
					// 2 stay on top, and the table needs at least three rows.
					iRow = 3;

					object RowMS;
					Microsoft.Office.Interop.Word.Row RowIns;
					//бежим по группам
					XPathNavigator xNavigator = xmlSpecification.CreateNavigator();
					XPathNodeIterator groupNodes = xNavigator.Select("//hidden");
					while (groupNodes.MoveNext())
					{
						string groupName = groupNodes.Current.GetAttribute("Description", "");
						// Only true or false, in any letter case, converts; a missing summ
						// attribute gives an empty string, which throws and ends the Word step in
						// the catch below.
						bool summ = Convert.ToBoolean(groupNodes.Current.GetAttribute("summ", ""));
						// concat() puts each apostrophe of the description in its own "'" literal,
						// so the XPath stays well formed.
						string addPath = (summ) ? "" : String.Format("@Description=concat('{0}', '') and ", groupName.Replace("'", "', \"'\", '"));

						string[] tableQueries = { 
												String.Format("//table[{0} @name9='InflateSystem' and @Group='Gate']", addPath), 
												String.Format("//table[{0} @name9='InflateSystem' and @Group='Shiber']", addPath), 
												String.Format("//table[{0} @name9='SuckSystem' and @Group='Gate']", addPath), 
												String.Format("//table[{0} @name9='SuckSystem' and @Group='Shiber']", addPath),
												String.Format("//table[{0} @name9='Segments']", addPath) 
											};

						foreach (string tableQuery in tableQueries)
						{
							XPathNavigator xtable = xNavigator.SelectSingleNode(tableQuery); //"//table[@name9='InflateSystem']"
							if (xtable != null)
							{
								XPathNodeIterator xnodes = xtable.Select("tr[not(@name='Itogo')]"); //"//table[@name9='InflateSystem']"
								bool bSegm = false;

								// At most two passes: ordinary rows first, then, for the Segments
								// table only, its Itogo rows. Every other table leaves through the
								// break after its first pass.
								while (xnodes != null)
								{
									if (xnodes.Count > 0)
									{
										RowMS = firstTable.Rows[iRow];
										RowIns = firstTable.Rows.Add(ref RowMS);
										RowIns.Cells[2].Select();
										Selection.Shading.BackgroundPatternColor = Microsoft.Office.Interop.Word.WdColor.wdColorGray625;
										Selection.Font.Color = Microsoft.Office.Interop.Word.WdColor.wdColorWhite;

										Selection.TypeText(xtable.GetAttribute("Tit", "") + " для " + groupName);
										iRow++;

										string countDescr = xtable.GetAttribute("countDescr", "");
										while (xnodes.MoveNext())
										{
											XPathNodeIterator tdNodes = xnodes.Current.Select("td[@Pos]");

											if (tdNodes.Count > 0)
											{
												RowMS = firstTable.Rows[iRow];
												RowIns = firstTable.Rows.Add(ref RowMS);

												string ssPositions = "";
												while (tdNodes.MoveNext())
												{
													ssPositions += tdNodes.Current.GetAttribute("countDescr", "");
													int cPos = Convert.ToInt32(tdNodes.Current.GetAttribute("Pos", ""));
													string text = tdNodes.Current.Value;

													// EndKey moves to the end of the cell before typing,
													// so several td with the same Pos append into one
													// cell, each after its Spliter.
													RowIns.Cells[cPos].Select();
													Selection.EndKey(ref _wdLine, ref _wdMove);
													
													Selection.TypeText(tdNodes.Current.GetAttribute("Spliter", "")); 
													Selection.TypeText(text);
												}//foreach tdNodes
												// Column 6 gets the concatenated countDescr of the
												// row's cells or, when those are all empty, the
												// table's countDescr.
												RowIns.Cells[6].Select();
												if (ssPositions != "")
												{
													Selection.TypeText(ssPositions);
												}
												else
													Selection.TypeText(countDescr);

												iRow++;                                            
											}//if countItr
										}//while tr - xnodes
									}//if xnodes.Count

									//раздел для segments - вывод интоги таблиц
									if (bSegm)
										break;

									//так можно перебирать только таблицы всегда только нижнюю
									bSegm = xtable.GetAttribute("name9", "") == "Segments";
									if (!bSegm) break;

									xnodes = xtable.Select("tr[@name='Itogo']");
								}//while (xnodes != null)
							}//if перебор таблиц

						}//foreach //"//table[@name9='InflateSystem']"
					}//while  //"//hidden"

					object Filename2 = MyConfig.Instance.userDataPath + "spec";
					doc.SaveAs(ref Filename2, ref _wdFormatDocument, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing);

				}//try

				catch (Exception e)
				{
					// Any failure after the template work begins shows a message box and is not
					// rethrown; rows inserted so far stay in the open document.
					MessageBox.Show(e.Message, "Не удается вывести спецификацию в MSWord...");
				}
				iRow = 0;
			}


		}
	}
}
