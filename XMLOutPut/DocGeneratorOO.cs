/*
 * Fills a specification table in an OpenOffice Writer template through late-bound COM calls.
 * DocGenerator holds the compiled stylesheet and writer settings that each generator's constructor
 * loads. DocGeneratorOO.RunGenerator writes the transform result and opens it for viewing. When
 * Is9 is set, it reloads that result and copies its tables into the template's first text table.
 * Each COM step goes through Invoke on objects reached from one cached service manager, and text
 * and styles are placed by moving the view cursor to a named cell and dispatching a command there.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using CommonUse;

namespace XMLOutPut
{
	/// <summary>
	/// Subclass constructors fill resultTransform and settings; RunGenerator uses them to write the
	/// result before any office-specific output.
	/// </summary>
	public abstract class DocGenerator
	{
		//Специфичные методы для наследника
		protected XslCompiledTransform resultTransform;
		protected XmlWriterSettings settings;

		public abstract void RunGenerator(string resultDoc, XPathNavigator xPathNavigator,
			bool Is9, string Mode9);

	}//class DocGenerator

	//класса DocGeneratorOO - обеспечивает взаимодействие с OOWriter для автоматического заполнения спецификации РЗА
	public class DocGeneratorOO : DocGenerator
	{

		//singglton,то есть класс провайдера - один на всю программу (instance)
		public static readonly DocGenerator Instance = new DocGeneratorOO(); //This makes MyType a Singleton
		/// <summary>
		/// Created on first use by the indexer and shared by all helpers; RunGenerator clears it
		/// after the Is9 output so the next run connects anew.
		/// </summary>
		private static object objServiceManager = null;
		/// <summary>
		/// Maps a 1-based Word column number to an OpenOffice cell-name letter: column 2 is B and
		/// column 6 is F. Only columns 1 to 9 have a letter.
		/// </summary>
		public static string WordToOOColumn = "ABCDEFGHI";

		public DocGeneratorOO()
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
		}//DocGeneratorOO()

		#region :OOWriterCom

		/// <summary>
		/// Returns the member's result, or null when the call throws. A null obj also lands in the
		/// catch, so after one failed step every later Invoke on its result returns null instead of
		/// throwing.
		/// </summary>
		public static object Invoke(object obj, string method, BindingFlags binding, params object[] par)
		{
			// for OOoClient			
			try
			{
				return obj.GetType().InvokeMember(method,
				binding,
				null,
				obj,
				par,
				System.Globalization.CultureInfo.CurrentCulture);
			}
			catch (System.Exception err)
			{
			}
			return null;
		}//Invoke

		//Объект ,приложения
		public Object this[string serviceName]
		{
			// Only ServiceManager is known; any other name returns null from inside the switch
			// without throwing. If the ProgID is not registered, CreateInstance throws, and the
			// exception below carries that message with the service name.
			get
			{
				string message = "";
				Object ServiceManager = null;
				try
				{
					switch (serviceName)
					{
						case "ServiceManager":
							if (objServiceManager == null)
							{
								Type serviceManagerType;
								serviceManagerType = Type.GetTypeFromProgID("com.sun.star.ServiceManager");
								objServiceManager = Activator.CreateInstance(serviceManagerType);
							}
							ServiceManager = objServiceManager;
							break;
						default:
							return null;
					}//switch
				}//try
				catch (Exception e)
				{
					message = e.Message;
				}

				if (ServiceManager == null)
				{
					throw new Exception(String.Format("Ошибка <{2}> при создании com объекта {0} для вывода спецификации в {1}", 
						serviceName, "OpenOffice", message));
				}
				return ServiceManager;
			}//get
		}//this[string serviceName]

		/// <summary>
		/// Pairs names[i] with values[i] in PropertyValue structs made by the bridge, so values
		/// must be at least as long as names. For example, {Template, Family} and {TitleCell, 2}
		/// give Template=TitleCell and Family=2. On failure the array is returned as filled so far,
		/// with null in the remaining slots.
		/// </summary>
		public object[] MakeProps(Object[] names, Object[] values)
		{
			Object[] result = new Object[names.GetLength(0)];
			try
			{
				Object xServiceManager = this["ServiceManager"];
				object[] oServiceName = { "com.sun.star.beans.PropertyValue"};
				for (int i = 0; i < names.GetLength(0); i++)
				{
					object propertyValue = Invoke(xServiceManager, "Bridge_GetStruct", BindingFlags.InvokeMethod, oServiceName);

					propertyValue.GetType().InvokeMember("Name", BindingFlags.PutDispProperty, null, propertyValue, new Object[] { names[i]});
					propertyValue.GetType().InvokeMember("Value", BindingFlags.PutDispProperty, null, propertyValue, new Object[] { values[i]});

					result[i] = propertyValue;
				}//for
			}//try
			catch (Exception e)
			{
			}
			return result;
		}//MakeProps

		/// <summary>
		/// Returns null when the service manager or the conversion fails, because ToString on a
		/// null result throws inside the try.
		/// </summary>
		public string convertToURL(String sBase, String sSystemPath)
		{
			string result = null;
			try
			{
				Object xServiceManager = this["ServiceManager"];
				Object xFileAccess = Invoke(xServiceManager, "createInstance", BindingFlags.InvokeMethod, new Object[] { "com.sun.star.ucb.FileContentProvider" });

				result = Invoke(xFileAccess, "getFileURLFromSystemPath", BindingFlags.InvokeMethod, new Object[] { sBase, sSystemPath }).ToString();
			}//try
			catch (Exception e)
			{
			}
			return result;
		}//convertToURL

		/// <summary>
		/// Dispatch calls take a URL struct rather than a string: Complete is set to input,
		/// parseStrict fills the rest, and the result is read back from parseArgs[0]. Returns null
		/// if any step fails.
		/// </summary>
		public object URLtransformer(string input)
		{
			try
			{
				Object xServiceManager = this["ServiceManager"];
				Object urlTransformer = Invoke(xServiceManager, "createInstance", BindingFlags.InvokeMethod, new Object[] { "com.sun.star.util.URLTransformer" });
				object urlStruct = Invoke(xServiceManager, "Bridge_GetStruct", BindingFlags.InvokeMethod, new Object[] { "com.sun.star.util.URL" });
				urlStruct.GetType().InvokeMember("Complete", BindingFlags.PutDispProperty, null, urlStruct, new Object[] { input }, System.Globalization.CultureInfo.CurrentCulture);

				object[] parseArgs = { urlStruct };
				// Marks the single argument as by-ref, so the struct that parseStrict fills in is
				// written back into parseArgs[0].
				ParameterModifier[] pmodifier = new ParameterModifier[] { new ParameterModifier(1) };
				pmodifier[0][0] = true;
				urlTransformer.GetType().InvokeMember("parseStrict", System.Reflection.BindingFlags.InvokeMethod, null,
					urlTransformer, parseArgs, pmodifier, System.Globalization.CultureInfo.CurrentCulture, null);
				parseArgs[0].GetType().InvokeMember("Complete", System.Reflection.BindingFlags.GetProperty, null, parseArgs[0], new Object[] { }, System.Globalization.CultureInfo.CurrentCulture);
				parseArgs[0].GetType().InvokeMember("Path", System.Reflection.BindingFlags.GetProperty, null, parseArgs[0], new Object[] { }, System.Globalization.CultureInfo.CurrentCulture);

				return parseArgs[0];
			}//try
			catch (Exception e)
			{
			}
			return null;
		}//URLtransformer



		/// <summary>
		/// Dispatches one command inside a table cell, with dispparams holding the parsed URL and
		/// its property array. The cell name is the column letter plus the row, so row 3, column 2
		/// gives B3. gotoEndOfLine puts the cursor after any text already in the cell, so repeated
		/// inserts append. With a null table or -1 for the row or column, the command runs at the
		/// current cursor. Failures are swallowed.
		/// </summary>
		public static void OOInsertTextOrStyle(object firstTable, object cur, object xdispatcher, object[] dispparams, int row, int col)
		{
			try
			{
				if ((firstTable != null) && (row != -1) && (col != -1))
				{
					object cell = Invoke(firstTable, "getCellByName", BindingFlags.InvokeMethod, new Object[] { WordToOOColumn[col - 1] + row.ToString() });
					Invoke(cur, "gotoRange", BindingFlags.InvokeMethod, new Object[] { cell, false });
					Invoke(cur, "gotoEndOfLine", BindingFlags.InvokeMethod, new Object[] { false });
				}//if firstTable

				Invoke(xdispatcher, "dispatch", BindingFlags.InvokeMethod, dispparams);
			}//try
			catch (Exception e)
			{
			}
		}//OOInsertTextOrStyle

		#endregion

		public override void RunGenerator(string resultDoc, XPathNavigator xPathNavigator, bool Is9, string Mode9)
		{
			float Zapas = (float)1.3;

			XsltArgumentList parameters = new XsltArgumentList();
			parameters.AddParam("KnotList", "", xPathNavigator);
			parameters.AddParam("Is9", "", Is9);
			parameters.AddParam("Mode9", "", Mode9);
			parameters.AddParam("Zapas", "", Zapas);

			XmlWriter resultDocument;
			try
			{
				XmlWriterSettings xs = new XmlWriterSettings();
				xs.Encoding = Encoding.Default;
				xs.Indent = true;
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
				resultDocument.Close();
			}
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

			//Mode9 вывод в OOWriter
			if (Is9)
			{
				// Taken before the try, so a failure to create the service manager propagates to
				// the caller instead of showing a message box.
				Object xServiceManager = this["ServiceManager"];
				object[] noArgs = new Object[0];

				//зоголовок таблицы
				int OORow = 3;
				try
				{
					XmlDocument xmlSpecification = new XmlDocument();
					xmlSpecification.Load(MyConfig.Instance.resultFilename);

					//get container of documents
					//create the desktop service, containing the document handler (a new writer document)
					Object Desktop = Invoke(xServiceManager, "createInstance", BindingFlags.InvokeMethod, new Object[] { "com.sun.star.frame.Desktop" });
					ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(Desktop != null ? Desktop.ToString() : "createInstance не удалось");
					//если определено обработчик ввода  то будет ошибка подключения открытия другим OOWriter без него это нормально
					Object xInteractionHandler = Invoke(xServiceManager, "createInstance", BindingFlags.InvokeMethod, new Object[] { "com.sun.star.task.InteractionHandler" });
					ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(xInteractionHandler != null ? xInteractionHandler.ToString() : "xInteractionHandler не удалось");

					// loadComponentFromURL arguments: the template's file URL, frame _blank for a
					// new window, 0 for the search flags, and the interaction handler with
					// ReadOnly false.
					object[] doc_params = { convertToURL("file:///", MyConfig.Instance.OOShablonFilename), "_blank", 0,
                                            MakeProps(new object[] {"InteractionHandler","ReadOnly"}, new object[] { xInteractionHandler,false})
                                              };

					DateTime now = DateTime.Now;

					//create a new Writer text document
					Object xDocument = Invoke(Desktop, "loadComponentFromUrl", BindingFlags.InvokeMethod, doc_params);
					ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(xDocument != null ? xDocument.ToString() : "doc+InteractionHandler не удалось");

					// Target name is userDataPath + "spec_" + hour ("HH", 24-hour clock) + minutes +
					// [day.month], with the template's extension. Runs within the same minute
					// produce the same name, and Overwrite=true replaces the earlier file.
					string fileSaveName = String.Format("{0}{1}_{2:HH}ч.{2:mm}мин.[{2:dd}.{2:MM}]{3}",
						MyConfig.Instance.userDataPath, "spec", now, MyConfig.Instance.getExt(MyConfig.Instance.OOShablonFilename));

					// Both stores use these arguments. The first, right after loading, writes the
					// unfilled template under the target name; the final one overwrites it with
					// the filled table, so a failure while filling leaves the unfilled copy on
					// disk.
					object[] save_params = new object[2];
					save_params[0] = convertToURL("file:///", fileSaveName);
					save_params[1] = MakeProps(new object[] {"InteractionHandler","ReadOnly","Overwrite","SuggestedSaveAsDir","SuggestedSaveAsName"}, 
                                                   new object[] {xInteractionHandler,false, true, save_params[0], "qq"});

					//save as xDocumentComponent file

					Invoke(xDocument, "storeAsUrl", BindingFlags.InvokeMethod, save_params);

					object textTables = Invoke(xDocument,"getTextTables", BindingFlags.InvokeMethod, noArgs);

					object firstTable = Invoke(textTables, "getByIndex", BindingFlags.InvokeMethod, new object[] {0});

					//rows
					object firstTableRows = Invoke(firstTable,"getRows", BindingFlags.InvokeMethod,noArgs);				

					//cursor
					object xController = Invoke(xDocument, "CurrentController", BindingFlags.GetProperty, new object[] { });
					// Dispatched commands act at this view cursor, which is why
					// OOInsertTextOrStyle positions it before every dispatch.
					object cur = Invoke(xController, "getViewCursor", BindingFlags.InvokeMethod, new object[] { });

					//frame                    
					object                    xframe = Invoke(xController, "Frame", BindingFlags.GetProperty, new object[] { });

					// URLs and dispatchers are prepared once and reused for every cell; TitleCell
					// and UsualCell are looked up as style names in the loaded template.
					object styleApply = URLtransformer(".uno:StyleApply");
					object titleStyleProps = MakeProps(new object[] { "Template", "Family" }, new object[] { "TitleCell", 2 });
					object usualStyleProps = MakeProps(new object[] { "Template", "Family" }, new object[] { "UsualCell", 2 });
					object dispStyleApply = Invoke(xframe, "queryDispatch", BindingFlags.InvokeMethod, new object[] { styleApply, "_self", 0 });

					object insText = URLtransformer(".uno:InsertText");
					object dispInsText = Invoke(xframe, "queryDispatch", BindingFlags.InvokeMethod, new object[] { insText, "_self", 0 });

					MakeProps(new object[]{"Count","Select"}, new object[]{1, true});

					MakeProps(new object[]{"Count","Select"}, new object[]{1, false});

					object keyRight=URLtransformer(".uno:GoRight");
					object dispKeyRight = Invoke(xframe, "queryDispatch", BindingFlags.InvokeMethod, new object[] { keyRight, "_self", 0 });

					object keyLeft=URLtransformer(".uno:GoLeft");
					object dispKeyLeft = Invoke(xframe, "queryDispatch", BindingFlags.InvokeMethod, new object[] { keyLeft, "_self", 0 });

					object numberingOff = URLtransformer(".uno:DefaultNumbering");
					object numberingProps = MakeProps(new object[] { "On" }, new object[] { false });
					object                    dispNumberingOff = Invoke(xframe, "queryDispatch", BindingFlags.InvokeMethod, new object[] { numberingOff, "_self", 0 });
					ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(dispNumberingOff != null ? dispNumberingOff.ToString() : "xdispatcherNumbering не удалось");

					XPathNavigator xNavigator = xmlSpecification.CreateNavigator();
					XPathNodeIterator groupNodes = xNavigator.Select("//hidden");
					while (groupNodes.MoveNext())
					{
						string groupName = groupNodes.Current.GetAttribute("Description", "");
						bool summ = Convert.ToBoolean(groupNodes.Current.GetAttribute("summ", ""));
						// When summ is false, tables are filtered by Description; concat() puts
						// each apostrophe of the description in its own "'" literal, so the XPath
						// stays well formed. When summ is true there is no
						// filter, and SelectSingleNode takes the first matching table in document
						// order.
						string addPath = (summ) ? "" : String.Format("@Description=concat('{0}', '') and ", groupName.Replace("'", "', \"'\", '"));

						// The five queries in fixed order set the section order within a group.
						// For a description a'b, addPath becomes @Description=concat('a', "'",
						// 'b', '') and .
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

								// At most two passes, ordinary rows and then the Itogo rows of the
								// Segments table only. The loop ends only through the breaks
								// below, since Select does not return null.
								while (xnodes != null)
								{
									if (xnodes.Count > 0)
									{
										//вставка строки
										Invoke(firstTableRows, "insertByIndex", BindingFlags.InvokeMethod, new Object[] { OORow, 1 });

										// On the title row, the TitleCell style is applied in
										// column 2 before its text is inserted, and
										// DefaultNumbering with On false is then dispatched in
										// column 1.
										OOInsertTextOrStyle(firstTable, cur, dispStyleApply, new object[] { styleApply, titleStyleProps }, OORow, 2);

										object propText = MakeProps(new object[] { "Text" }, new object[] { xtable.GetAttribute("Tit", "") + " для " + groupName });
										ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(propText != null ? propText.ToString() : "propText не удалось");

										OOInsertTextOrStyle(firstTable, cur, dispInsText, new object[] { insText, propText }, OORow, 2);
										OOInsertTextOrStyle(firstTable, cur, dispNumberingOff, new object[] { numberingOff, numberingProps }, OORow, 1);
										
										// OORow starts at 3 and serves both as the insertByIndex
										// position and as the row number in cell names; it
										// advances once per inserted row, so sections come out in
										// query order.
										OORow++;

										string countDescr = xtable.GetAttribute("countDescr", "");
										while (xnodes.MoveNext())
										{
											XPathNodeIterator tdNodes = xnodes.Current.Select("td[@Pos]");

											if (tdNodes.Count > 0)
											{
												//вставка строки
												Invoke(firstTableRows, "insertByIndex", BindingFlags.InvokeMethod, new Object[] { OORow, 1 });
												
												//двойной курсор вставка стиля
												OOInsertTextOrStyle(firstTable, cur, dispStyleApply, new object[] { styleApply, usualStyleProps }, OORow, 2);

												//см. по колонкам
												string ssPositions = "";
												// Each td becomes two InsertText dispatches, its
												// Spliter and then its text, at the end of cell
												// cPos, so td sharing a Pos accumulate in one cell.
												while (tdNodes.MoveNext())
												{
													ssPositions += tdNodes.Current.GetAttribute("countDescr", "");
													int cPos = Convert.ToInt32(tdNodes.Current.GetAttribute("Pos", ""));
													string text = tdNodes.Current.Value;

													object separatorProps = MakeProps(new object[] { "Text" }, new object[] { tdNodes.Current.GetAttribute("Spliter", "") });
													OOInsertTextOrStyle(firstTable, cur, dispInsText, new object[] { insText, separatorProps }, OORow, cPos);

													object textProps = MakeProps(new object[] { "Text" }, new object[] { text});
													OOInsertTextOrStyle(firstTable, cur, dispInsText, new object[] { insText, textProps }, OORow, cPos);

                                                    // Any occurrence of the marker in the text also
                                                    // switches numbering off in column 1 of that row.
                                                    if (text.LastIndexOf("Итого ") != -1)
                                                    {
                                                        OOInsertTextOrStyle(firstTable, cur, dispNumberingOff, new object[] { numberingOff, numberingProps }, OORow, 1);
                                                    }

												}//foreach tdNodes

												//продолжить по каждой позиции
												if (ssPositions != "")
												{
													// Column 6, cell F, receives the concatenated
													// countDescr of the row's cells, or the table's
													// countDescr when all of those are empty.
													object textProps = MakeProps(new object[] { "Text" }, new object[] { ssPositions });
													OOInsertTextOrStyle(firstTable, cur, dispInsText, new object[] { insText, textProps }, OORow, 6);
												}
												else
												{
													object textProps = MakeProps(new object[] { "Text" }, new object[] { countDescr });
													OOInsertTextOrStyle(firstTable, cur, dispInsText, new object[] { insText, textProps }, OORow, 6);
												}
												OORow++;
											}//if countItr
										}//while tr - xnodes
									}//if xnodes.Count

									//раздел для segments - вывод интоги таблиц
									if (bSegm)
										break;

									// A non-Segments table stops after one pass; a Segments table
									// runs once more over its Itogo rows, and the bSegm check
									// above ends it after that.
									bSegm = xtable.GetAttribute("name9", "") == "Segments";
									if (!bSegm) break;

									xnodes = xtable.Select("tr[@name='Itogo']");
								}//while (xnodes != null)
							}//if перебор таблиц

						}//foreach //"//table[@name9='InflateSystem']"
					}//while  //"//hidden" 

					//окончилось построение таблиц
					// Called directly, not through Invoke, so a failed store reaches the catch
					// below and its message instead of being swallowed.
					xDocument.GetType().InvokeMember("storeAsUrl", BindingFlags.InvokeMethod, null, xDocument, save_params);

				}//try

				catch (Exception e)
				{
					MessageBox.Show(e.Message, "Не удается вывести спецификацию в OpenOffice...");
				}
				OORow = 0;
				// Runs after both success and a caught failure, so the indexer creates a fresh
				// service manager on the next run.
				objServiceManager = null;


			}//Mode9 if (Is9)

		}//RunGenerator

	}//class DocGeneratorOO

}//namespace XMLOutPut
