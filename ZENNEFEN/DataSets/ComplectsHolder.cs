/*
 * Loads the parameter definitions of one database node from an XML document, turns their formulas
 * into compiled XPath expressions and evaluates requested parameters on demand. getParamsDic picks
 * the node with a formatted XPath query and caches the result. getParamsDicExact and ReadParam
 * then build a ListDictionary of ParamForKmc entries, and getParams rewrites each formula so
 * parameter names become D2IE("name") calls. GetParams binds unresolved names to getters of an
 * IGetParams source, resets values, checks for an automatic switch to another node and evaluates
 * each requested name through DiveIntoExpression, which uses this class as the XPath context. The
 * dictionary, the name stack, the evaluation log and initResolveFunction are shared by these
 * methods and are set up only while GetParams runs.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using CommonUse;

namespace ZENNEFEN.DataSets
{
  /// <summary>
  /// Реализует набор параметров из базы БД
  /// </summary>
  public abstract class ComplectsHolder : XsltContext
  {
    /// <summary>
    /// Set when ResolveFunction runs or when a restriction or result expression is evaluated for
    /// the first time. GetParams clears it at the start of each pass, repeats the pass while it is
    /// set, and holds back stopped-chain messages while it is set.
    /// </summary>
    private bool initResolveFunction;
    /// <summary>
    /// Navigator that compiles formulas in ReadParam and evaluates them in DiveIntoExpression, so
    /// it must be assigned before either of them runs.
    /// </summary>
    public XPathNavigator xPathNavigator;
    /// <summary>
    /// Element whose Group children hold the default IDs that getDefaultID reads and setDefaultID
    /// writes.
    /// </summary>
    public XmlElement root;
    /// <summary>
    /// Document that getParamsDic searches; getParamsDicExact also uses it to create the Result and
    /// index elements it inserts into the selected node.
    /// </summary>
    protected XmlDataDocument xmlDataDocument;
    /// <summary>
    /// Re-entrancy guard: it is true while GetParams runs, so a nested call returns its KmcResult
    /// untouched.
    /// </summary>
    protected bool GettingParams;
    /// <summary>
    /// Backing field of currentListDic, the parameter dictionary of the node under evaluation;
    /// GetParams sets it and clears it again in its finally block.
    /// </summary>
    private ListDictionary _currentListDic;
    /// <summary>
    /// Backing field of stack, which holds the names of the parameters under evaluation with the
    /// innermost on top. ResolveFunction reads the top, and the names a failed evaluation leaves
    /// behind form the chain that stoppedChainMessage reports.
    /// </summary>
    private Stack _stack;
    /// <summary>
    /// Backing field of arrayList, DiveIntoExpression's log of computed names. Its last element is
    /// an integer marker holding the index where the current fresh segment starts; names are
    /// inserted just before it, and a name already logged from the marker onward is not computed
    /// again.
    /// </summary>
    private ArrayList _arrayList;
    private ArrayList _ErrorSelectList;
    public bool _JustLeftInvoke;
    /// <summary>
    /// ID of the node handled by the latest GetParams call; it outlives the call and is compared
    /// with the next ID to detect a change of node.
    /// </summary>
    public string currentWhoIsID;
    /// <summary>
    /// Database name shown in error captions and status messages.
    /// </summary>
    protected string filename;
    /// <summary>
    /// Source of the internal parameter getters, assigned at the start of each GetParams call.
    /// </summary>
    private IGetParams WhoIs;
    private bool isRegulating;
    /// <summary>
    /// Cache of parameter dictionaries keyed by the entries of XPathAttrs; several keys may refer
    /// to the same dictionary.
    /// </summary>
    protected Hashtable _Dictionaries;

    /// <summary>
    /// Name of the attribute on Group elements that stores the default ID.
    /// </summary>
    public abstract string DefaultTypeID
    {
      get;
    }

    /// <summary>
    /// Called by the XPath engine for a function in an expression whose context is this object. The
    /// returned function object receives the name on top of stack, so a parameter must be pushed
    /// before its expression is evaluated, or Peek throws on the empty stack. Setting
    /// initResolveFunction tells GetParams to run the current pass again.
    /// </summary>
    public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] ArgTypes)
    {
      initResolveFunction = true;
      return new XPathStringExtensionFunctions(name, ArgTypes, stack.Peek().ToString());
    }

    /// <summary>
    /// Each variable reference gets a new XPathExtensionVariable built from its name; the prefix is
    /// ignored.
    /// </summary>
    public override IXsltContextVariable ResolveVariable(string prefix, string name)
    {
      return new XPathExtensionVariable(name);
    }

    public override bool PreserveWhitespace(XPathNavigator node)
    {
      return false;
    }

    /// <summary>
    /// Returning 0 treats every pair of documents as having the same order.
    /// </summary>
    public override int CompareDocument(string baseUri, string nextbaseUri)
    {
      return 0;
    }

    public override bool Whitespace
    {
      get { return true; }
    }

    /// <summary>
    /// Builds the status texts reported when an evaluation chain stops.
    /// </summary>
    static class MessageBuilder
    {
      /// <summary>
      /// Splits the message on '|': the first part goes to ErPar, and with two or more parts the
      /// earlier parts form the chain and the last part the cause. For "A|B|C" the pattern becomes
      /// "Вычисление -&gt;{0}-&gt;{1} остановлено из-за {2}", which gives "Вычисление -&gt;A-&gt;B
      /// остановлено из-за C", with ErPar set to "A". Without '|' the result is an empty string.
      /// </summary>
      public static string convertMessage(string eMessage, out string ErPar)
      {
        string[] MessParts = eMessage.Split("|".ToCharArray());
        ErPar = MessParts[0];
        if (MessParts.Length > 1)
        {
          string pattern = "Вычисление ";
          for (int i = 0; i < MessParts.Length - 1; i++)
            pattern += "->{" + i + "}";
          pattern += " остановлено из-за {" + (MessParts.Length - 1) + "}";
          return string.Format(pattern, MessParts);
        }
        return "";
      }

      /// <summary>
      /// Builds a three-part report from the current stack: the chain of names, the formula of the
      /// parameter on top, and that formula again with values in place of names. Enumerating a
      /// Stack runs from top to bottom, so inserting each name at the front restores push order:
      /// with Kmc, A and B pushed, the text becomes "Kmc-&gt;A-&gt;B-&gt;", and the trailing arrow
      /// is then removed. The top name must be present in currentListDic.
      /// </summary>
      public static string stoppedChainMessage(Stack stack, ListDictionary currentListDic)
      {
        System.Text.StringBuilder strMess = new System.Text.StringBuilder(200);
        foreach (string sTag in stack)
        {
          strMess.Insert(0, "->");
          strMess.Insert(0, sTag);
        }
        strMess.Insert(0, "Остановлено вычисление ");
        if (strMess.Length > 3)
          strMess.Remove(strMess.Length - 2, 2);

        ParamForKmc eParam;
        eParam = (ParamForKmc)currentListDic[stack.Peek().ToString()];

        System.Text.StringBuilder strMessA = new System.Text.StringBuilder(200);
        strMessA.Append(eParam.Expression);
        ListDictionary boxA = new ListDictionary();
        int index;
        int indexEnd;
        // Each pass takes the first D2IE("name") call: index + 6 skips the six characters D2IE("
        // and indexEnd stops at the closing quote. Every call of that name is replaced afterwards,
        // so the loop advances and handles each name once.
        while ((index = strMessA.ToString().IndexOf("D2IE")) != -1)
        {
          indexEnd = strMessA.ToString().IndexOf("\")", index);
          string paramName = strMessA.ToString().Substring(index + 6, indexEnd - (index + 6));
          ParamForKmc localParam = currentListDic[paramName] as ParamForKmc;
          string ValueOfKey;
          switch (localParam.typeParam)
          {
            case TypeParam.TSingle:
              if (localParam.TestSuccess())
              { //определение max разрядности для Single
                // Math.Abs gives negative values the same number of decimals as positive ones.
                float ValueOfKeySnum = Math.Abs(System.Convert.ToSingle(localParam.Value, MyConfig.numberFormatInfo));
                int decimals = 0;
                if (!FSingle.F1EqualF2(ValueOfKeySnum, 0))
                {
                  // Scales the magnitude up until it reaches 100, counting decimal places: 0.0345
                  // needs four multiplications (345), so it is shown with F4; values of 100 or
                  // more get F0. Zero is skipped, since it would never reach 100.
                  while (ValueOfKeySnum < 100)
                  {
                    ValueOfKeySnum = ValueOfKeySnum * 10;
                    decimals++;
                  }
                }
                // Formats with the counted decimals; 1.25, for example, scales to 12.5 and then
                // 125, so it gets F2. A value that fails TestSuccess is shown as Nan.
                ValueOfKey = string.Format(MyConfig.numberFormatInfo, "{0:F" + decimals + "}", localParam.Value);
              }
              else
                ValueOfKey = "Nan";
              break;

            default:
              ValueOfKey = localParam.Value.ToString();
              break;
          }
          //формирование одноуровневой строки: indexKey + ValueOfKey
          int localMax = Math.Max(ValueOfKey.Length, paramName.Length);
          string indexKeyFormat = paramName;
          string ValueOfKeyFormat = ValueOfKey;
          indexKeyFormat = string.Format("{0," + localMax + "}", indexKeyFormat);
          ValueOfKeyFormat = string.Format("{0," + localMax + "}", ValueOfKeyFormat);
          strMessA.Replace(string.Format("D2IE(\"{0}\")", paramName), indexKeyFormat);
          boxA.Add(indexKeyFormat, ValueOfKeyFormat);
        } //while
        strMess.AppendFormat(" = \r\n {0} ", strMessA.ToString());
        // strMessA has already been copied into the report, so swapping padded names for padded
        // values here changes only the second formula line; "Sigma>1.4", for example, becomes "
        // 1.25>1.4".
        foreach (DictionaryEntry local_dicEntry in boxA)
        {
          strMessA.Replace(
            local_dicEntry.Key.ToString(),
            local_dicEntry.Value.ToString());
        }
        // The value line is followed by the parameter's LastFunc.
        strMess.AppendFormat("\r\n={0},{1} ", strMessA.ToString(), eParam.LastFunc);
        return string.Format(strMess.ToString());
      }
    } //MessageBuilder class

    /// <summary>
    /// Вычисление запрошенных параметров узла
    /// </summary>
    public ListDictionary GetParams(ListDictionary KmcResult, IGetParams WhoIs_, string WhoIsID, bool SetWhoIsID, string[] zapros, string QueryName)
    {
      // Evaluates the names in zapros for node WhoIsID and returns KmcResult filled with their
      // values or failure values. Internal values and the dictionary for QueryName come from
      // WhoIs_; with SetWhoIsID, non-default database values are pushed into WhoIs instead of
      // being read from it. The outer loop restarts after an automatic switch to another node, and
      // the inner loop repeats a pass while initResolveFunction was set, each pass with a fresh
      // stack and log. WhoIs is assigned before the guard, so a nested call still replaces it.
      WhoIs = WhoIs_;
      ParamForKmc eParam;
      bool isNewWhoIs;
      // At most four automatic switches happen: the counter is decremented before the check, so
      // the values 4, 3, 2 and 1 allow a switch and 0 does not.
      int switchCount = 5;
      // Caps the number of repeated passes for one node at 50.
      int passCount = 50;
      // A nested call made while another GetParams is running returns KmcResult without touching
      // the shared state.
      if (GettingParams)
        return KmcResult;
      try
      {
        bool switched;
        do
        {
          switched = false;
          GettingParams = true;
          // Compared before currentWhoIsID is overwritten; a change of node makes the extra
          // parameters reload their values below.
          isNewWhoIs = currentWhoIsID != WhoIsID;
          currentWhoIsID = WhoIsID;
          // A null dictionary ends the call; the finally block still resets the guard.
          currentListDic = WhoIs.getParamsDic(QueryName, WhoIsID);
          if (currentListDic == null)
            return KmcResult;
          MyConfig.ldDeb["currentListDic"] = currentListDic;

          for (int i = 0; i < zapros.Length; i++)
          {
            if (!currentListDic.Contains(zapros[i]))
            {
              // An entry "a|b" names two alternatives. Whichever one the dictionary holds
              // overwrites the entry in the caller's zapros array, so later calls use that name
              // directly. When both exist, the last one found is kept and the database error is
              // reported, but evaluation goes on.
              if (zapros[i].IndexOf("|") != -1)
              { //допустим один из альтернативных параметров
                string[] alternatives = zapros[i].Split("|".ToCharArray());
                bool[] found = new bool[2];
                for (int k = 0; k < alternatives.Length; k++)
                {
                  if (currentListDic.Contains(alternatives[k]))
                  {
                    zapros[i] = alternatives[k];
                    found[k] = true;
                  }
                }
                if (found[0] && found[1])
                {
                  string message = string.Format("Завершите работу и исправьте базу. В описании узла {0}={1} присутствуют оба параметра: <{2}> и <{3}>, а допустимо использовать один из них (любой на выбор).",
                    WhoIs.WhoIsIDTag, WhoIsID, alternatives[0], alternatives[1]);
                  MessageBox.Show(message, "Ошибка в базе <" + filename + ">", MessageBoxButtons.OK);
                  CtrlUser.Instance.RaiseStatusMessageOccur("Ошибка в базе <" + filename + ">. " + message);
                }
              }
              else
              {
                // Any other unknown name becomes an internal parameter, which the next step binds
                // to a WhoIs getter.
                eParam = new ParamForKmc();
                eParam.flagParam = FlagParam.Intra;
                currentListDic[zapros[i]] = eParam;
              }
            }
          }

          // The special OldWhoIs entry remembers which WhoIs object the internal getters were
          // bound to, so rebinding happens only when a different object, compared by reference, is
          // passed.
          ParamForKmc oldWhoIs = (ParamForKmc)currentListDic["OldWhoIs"];
          if (oldWhoIs == null)
          {
            oldWhoIs = new ParamForKmc();
            oldWhoIs.flagParam = FlagParam.Special;
            oldWhoIs.typeParam = TypeParam.TAny;
            currentListDic["OldWhoIs"] = oldWhoIs;
          }
          if (!object.ReferenceEquals(oldWhoIs.Value, WhoIs))
          { //привязка внутренних параметров к новому узлу
            // Keys and values are copied in the dictionary's order, so keys[i] and values[i]
            // belong to the same entry.
            string[] keys = new string[currentListDic.Keys.Count];
            currentListDic.Keys.CopyTo(keys, 0);
            object[] values = new object[currentListDic.Keys.Count];
            currentListDic.Values.CopyTo(values, 0);
            for (int i = 0; i < currentListDic.Keys.Count; i++)
            {
              ParamForKmc param = (ParamForKmc)values[i];
              if (param.flagParam != FlagParam.Intra)
                continue;
              object getter;
              // When WhoIs has no getter for a name, the getter it returns is expected to list the
              // allowed names. The error is shown, and the call ends without evaluating anything.
              if (!WhoIs.GetParam(keys[i], out getter))
              {
                string message = string.Format("Завершите работу и исправьте базу. Не найден параметр <{0}> для узла {1}={2} \nСмотри список допустимых параметров... \n{3}",
                  keys[i], WhoIs.WhoIsIDTag, WhoIsID, ((dgGetParam)getter).Invoke().ToString());
                MessageBox.Show(message, "Ошибка в базе <" + filename + ">", MessageBoxButtons.OK);
                CtrlUser.Instance.RaiseStatusMessageOccur("Ошибка в базе <" + filename + ">. Не определен параметр <" + keys[i] + "> для " + WhoIs.WhoIsIDTag + "=" + WhoIsID);
                GettingParams = false;
                currentListDic = null;
                return KmcResult;
              }
              // Internal parameters default to TSingle. All except NextIteration, Deficit and
              // Poteri are invoked once while the GettingParam flag is set, and the runtime type
              // of that probe value selects the bool, string or node-set type.
              param.typeParam = TypeParam.TSingle;
              param.сommonSet.Result = getter;
              string key = keys[i];
              if (key != "NextIteration" && key != "Deficit" && key != "Poteri")
              { //определение типа по пробному значению
                MyConfig.setStatusFlag(StatusFlagType.GettingParam);
                object probe = ((dgGetParam)getter).Invoke();
                MyConfig.clearStatusFlag(StatusFlagType.GettingParam);
                if (probe is bool)
                  param.typeParam = TypeParam.TBool;
                else if (probe is string)
                  param.typeParam = TypeParam.TString;
                else if (probe is XPathNavigator)
                  param.typeParam = TypeParam.TNodeSet;
              }
            }
            // Forcing isNewWhoIs makes the reset below reload extra values from the newly bound
            // WhoIs.
            oldWhoIs.Value = WhoIs;
            isNewWhoIs = true;
          }

          // True when WhoIs currently stands for the requested node, that is, when its own ID
          // field equals WhoIsID; extra values are exchanged with WhoIs only in that case.
          bool isOwnNode = WhoIs[WhoIs.WhoIsIDTag].ToString() == WhoIsID;
          do
          {
            int iteration = 0;
            KmcResult.Clear();
            initResolveFunction = false;
            bool hasHooked = false;
            // Resets every entry before a pass; Expression and LastFunc are cleared for all
            // entries, and hooked entries are detected here. Special entries are otherwise left
            // alone. For the own node, extra parameters write non-default values into WhoIs
            // (SetWhoIsID), reload from WhoIs on a new node (null meaning default), or drop
            // default values, while other kinds are cleared. For a foreign node, extras on a new
            // node become default, non-default extras keep their values, and everything else is
            // cleared.
            foreach (DictionaryEntry entry in currentListDic)
            {
              ParamForKmc param = (ParamForKmc)entry.Value;
              param.Expression = "";
              param.LastFunc = "";
              if (param.IsHooked)
                hasHooked = true;
              if (param.flagParam == FlagParam.Special)
                continue;
              bool isExtra = param.flagParam == FlagParam.Extra || param.flagParam == FlagParam.ExtraFresh;
              if (isOwnNode)
              {
                if (isExtra)
                {
                  if (SetWhoIsID)
                  {
                    if (!param.Default)
                      WhoIs[entry.Key.ToString()] = param.Value;
                    else
                      param.Value = null;
                  }
                  else if (isNewWhoIs)
                  {
                    param.Value = WhoIs[entry.Key.ToString()];
                    if (param.Value != null)
                      param.Default = false;
                    else
                      param.Default = true;
                  }
                  else if (param.Default)
                  {
                    param.Value = null;
                  }
                }
                else
                {
                  param.Value = null;
                }
              }
              else
              {
                if (isExtra)
                {
                  if (isNewWhoIs)
                    param.Default = true;
                  else if (!param.Default)
                    continue;
                }
                param.Value = null;
              }
            }

            // Each pass starts with a new name stack and a log whose only element is the root
            // marker 0.
            stack = new Stack(20);
            arrayList = new ArrayList();
            arrayList.Add(0);
            try
            {
              // The AltWhoIsIDTag parameter is evaluated first, and a value of -1 means no switch.
              // Any other successful value moves WhoIsID and WhoIs to that node and restarts the
              // outer loop, setting bit 0 of MyConfig.flags if hooked parameters exist. A failure
              // reports the chain unless a function was resolved in this pass.
              if (!MyConfig.testStatusFlag(StatusFlagType.Stop))
              { //проверка автопереключения на другой узел
                stack.Clear();
                eParam = (ParamForKmc)currentListDic[WhoIs.AltWhoIsIDTag];
                DiveIntoExpression(WhoIs.AltWhoIsIDTag);
                string altWhoIsID = eParam.Value.ToString();
                if (!eParam.Success)
                {
                  if (!initResolveFunction && !MyConfig.testStatusFlag(StatusFlagType.Stop))
                    CtrlUser.Instance.RaiseStatusMessageOccur(MessageBuilder.stoppedChainMessage(stack, currentListDic));
                }
                else if (altWhoIsID != "-1")
                {
                  switchCount--;
                  if (switchCount > 0)
                  {
                    if (hasHooked)
                      MyConfig.flags.Set(0, true);
                    CtrlUser.Instance.RaiseStatusMessageOccur("Автопереключение " + WhoIs.WhoIsIDTag + "=<" + WhoIsID + "> на <" + altWhoIsID + ">");
                    WhoIsID = altWhoIsID;
                    WhoIs.resetWhoIsID(WhoIsID);
                    switched = true;
                  }
                }
              }

              if (!switched)
              {
                for (int n = 0; n < zapros.Length; n++)
                {
                  if (!MyConfig.testStatusFlag(StatusFlagType.Stop))
                  {
                    // Hooked parameters are evaluated before the first requested name and again
                    // right after each NextIteration entry, and only those whose Iteration is -1
                    // or equals the current counter. A failure outside a function-resolving pass
                    // resets the log marker to 0; unless Stop is set, it also reports the chain
                    // and sets the value to NaN.
                    bool afterNextIteration = n > 0 && zapros[n - 1] == "NextIteration";
                    if (n == 0 || afterNextIteration)
                    { //вычисление параметров-ловушек
                      foreach (DictionaryEntry entry in currentListDic)
                      {
                        string key = entry.Key.ToString();
                        eParam = (ParamForKmc)entry.Value;
                        if ((eParam.Iteration == -1 || eParam.Iteration == iteration) && eParam.IsHooked)
                        {
                          stack.Clear();
                          DiveIntoExpression(key);
                          if (!eParam.Success && !initResolveFunction)
                          {
                            arrayList[arrayList.Count - 1] = 0;
                            if (!MyConfig.testStatusFlag(StatusFlagType.Stop))
                            {
                              CtrlUser.Instance.RaiseStatusMessageOccur(MessageBuilder.stoppedChainMessage(stack, currentListDic));
                              eParam.Value = float.NaN;
                            }
                          }
                        }
                      }
                    }
                  }

                  // Normally every requested name is evaluated. Only when the Stop flag is set,
                  // Debug is not set and MyConfig.deb is "1" is evaluation limited to the listed
                  // core names and names containing NextIteration.
                  if (MyConfig.testStatusFlag(StatusFlagType.Debug) || !MyConfig.testStatusFlag(StatusFlagType.Stop) || MyConfig.deb != "1" ||
                    zapros[n] == "Kmc" || zapros[n] == "KmcPass" || zapros[n] == "KmcBend" || zapros[n] == "KmcCollect" ||
                    zapros[n] == "Z" || zapros[n] == "Vz" || zapros[n].IndexOf("NextIteration") != -1 || zapros[n] == "t" ||
                    zapros[n] == "ro" || zapros[n] == "R" || zapros[n] == "n" || zapros[n] == "Lambda" || zapros[n] == "DBHConnectID")
                  {
                    // Once NextIteration has produced a non-zero counter, a name already present
                    // in KmcResult gets the counter appended; a second Kmc at iteration 2, for
                    // example, is stored as Kmc2.
                    string resultKey = zapros[n];
                    if (iteration > 0 && KmcResult.Contains(zapros[n]))
                      resultKey = resultKey + iteration;
                    stack.Clear();
                    eParam = (ParamForKmc)currentListDic[zapros[n]];
                    object value = DiveIntoExpression(zapros[n]);
                    // A failed name stores SendFail's value. The chain is reported only when no
                    // function was resolved in this pass and the stack holds more than the
                    // requested name itself.
                    if (!eParam.Success)
                    {
                      KmcResult[resultKey] = eParam.SendFail();
                      if (!initResolveFunction && stack.Count != 1)
                      {
                        arrayList[arrayList.Count - 1] = 0;
                        if (!MyConfig.testStatusFlag(StatusFlagType.Stop))
                          CtrlUser.Instance.RaiseStatusMessageOccur(MessageBuilder.stoppedChainMessage(stack, currentListDic));
                      }
                    }
                    else
                    {
                      KmcResult[resultKey] = value;
                      // The value of a NextIteration entry becomes the counter used for later keys
                      // and for choosing hooked parameters.
                      if (zapros[n].IndexOf("NextIteration") != -1)
                        iteration = Convert.ToInt32(value);
                    }
                  }
                }
              }
            }
            catch (Exception ex)
            {
              // An exception ends the current pass; its message goes to the status line, and the
              // loop checks below still run.
              CtrlUser.Instance.RaiseStatusMessageOccur(ex.Message);
            }
            // A pass that resolved a function or evaluated a variant for the first time is
            // repeated, at most 50 times. A switch leaves the inner loop so that the outer loop
            // restarts on the new node.
            if (switched || !initResolveFunction)
              break;
            passCount--;
          } while (passCount > 0);
        } while (switched);
      }
      finally
      {
        // Runs on every exit, including the early returns, so the guard does not block the next
        // call.
        GettingParams = false;
        currentListDic = null;
      }
      return KmcResult;
    }//GetParams

    /// <summary>
    /// Рекурсивное вычисление значения параметра
    /// </summary>
    public object DiveIntoExpression(string param)
    {
      // Evaluates one parameter of currentListDic by name, stores the value in its entry and
      // returns it; it needs the stack and log that GetParams creates. Names computed in the same
      // pass are logged in arrayList and not recomputed until a fresh segment starts, and the
      // default flag may come from a paired "_Default_" parameter. Application.DoEvents processes
      // pending window messages on each call.
      Application.DoEvents();
      ParamForKmc eParam = (ParamForKmc)currentListDic[param];
      bool isDefault = eParam.Default;
      // The name stays on the stack when evaluation fails, so the stack then shows the failing
      // chain for stoppedChainMessage.
      stack.Push(param);
      int freshIndex = 0;
      bool failed = false;
      bool skip = false;
      // A parameter linked to a "_Default_" partner evaluates that partner first, and the
      // partner's boolean result replaces the default flag. The partner itself is never evaluated
      // this way, which stops the recursion.
      if (eParam.sat_sp != null && param.IndexOf("_Default_") == -1)
      {
        isDefault = (bool)DiveIntoExpression(param + "_Default_");
        if (!eParam.sat_sp.Success)
        {
          eParam.Value = eParam.SendFail();
          failed = true;
        }
      }
      if (!failed)
      {
        // The current value is kept for iterate parameters and when neither the partner nor the
        // entry marks it as default.
        if ((!isDefault && !eParam.Default) || eParam.flagParam == FlagParam.Iterate)
        {
          skip = true;
        }
        else if (eParam.flagParam == FlagParam.ExtraFresh)
        {
          // An ExtraFresh parameter opens a new segment. Its marker is the current length, so
          // names logged before it no longer count as computed, and its old value is cleared.
          freshIndex = arrayList.Count;
          arrayList.Add(freshIndex);
          eParam.Value = null;
        }
        else
        {
          // Otherwise the name is skipped if it already appears between the current marker and the
          // end of the log. With the log [0, "A", 1], for example, a second request for A searches
          // from index 1, finds it and skips. A parameter named Iteration bypasses this check.
          freshIndex = Convert.ToInt32(arrayList[arrayList.Count - 1]);
          if (param != "Iteration" && arrayList.Count - 1 - freshIndex > 0 &&
            arrayList.LastIndexOf(param, arrayList.Count - 1, arrayList.Count - freshIndex) != -1)
            skip = true; //уже вычислен
        }
      }
      if (!failed && !skip)
      {
        // Internal parameters call the getter that GetParams bound to them.
        if (eParam.flagParam == FlagParam.Intra)
        {
          eParam.Expression = string.Format("Получение внутреннего параметра {0}", param);
          eParam.Value = ((dgGetParam)eParam.сommonSet.Result).Invoke();
        }
        else if (eParam.flagParam == FlagParam.Extra || eParam.flagParam == FlagParam.ExtraFresh)
        {
          // Variants are tried in order. The first variant whose Restrictions expression is true
          // supplies the result, and a variant without Restrictions ends the search and is used as
          // it is. A null restriction result, or running past the last variant, fails the
          // parameter. With the variants [X>1 gives 1] and [no restriction gives 0], for example,
          // X = 0.5 makes the first false, and the second gives 0.
          CommonSet set = eParam.сommonSet;
          while (set.Restrictions != null)
          { //поиск варианта, удовлетворяющего ограничениям
            XPathExpression restExpr = set.Restrictions as XPathExpression;
            if (restExpr != null)
            {
              eParam.Success = true;
              eParam.Expression = restExpr.Expression;
              restExpr.SetContext(this);
              object restResult = xPathNavigator.Evaluate(restExpr);
              if (restResult == null)
              {
                eParam.Value = eParam.SendFail();
                failed = true;
                break;
              }
              // The first evaluation of each restriction or result expression sets
              // initResolveFunction, so GetParams runs the pass again.
              if (!set.IsNotFirstCallRestrictions)
              {
                initResolveFunction = true;
                set.IsNotFirstCallRestrictions = true;
              }
              if (Convert.ToBoolean(restResult, MyConfig.numberFormatInfo))
                break;
            }
            set = (CommonSet)set.next;
            if (set == null)
            {
              eParam.Value = eParam.SendFail();
              failed = true;
              break;
            }
          }
          if (!failed)
          {
            XPathExpression resultExpr = set.Result as XPathExpression;
            if (resultExpr != null)
            {
              eParam.Success = true;
              eParam.Expression = resultExpr.Expression;
              resultExpr.SetContext(this);
              eParam.Value = xPathNavigator.Evaluate(resultExpr);
              if (!set.IsNotFirstCallResult)
              {
                initResolveFunction = true;
                set.IsNotFirstCallResult = true;
              }
            }
            else
            {
              // A Text variant stores its string content as the value.
              eParam.Value = set.Result.ToString();
            }
          }
        }
        else
        {
          // Entries of any other kind return their failure value at once; they are not logged, and
          // their name stays on the stack.
          return eParam.SendFail();
        }
      }
      if (!skip)
      {
        // Closing an ExtraFresh segment puts back the enclosing marker, stored just before this
        // segment's start, so later names join the outer segment; [0, "A", 1], for example,
        // becomes [0, "A", 0] before this name is inserted.
        if (eParam.flagParam == FlagParam.ExtraFresh && freshIndex > 0)
        {
          int previous = Convert.ToInt32(arrayList[freshIndex - 1]);
          arrayList[arrayList.Count - 1] = previous;
        }
        // Names are inserted before the trailing marker, so the marker stays last.
        arrayList.Insert(arrayList.Count - 1, param);
      }
      if (isDefault != eParam.Default)
        eParam.Default = isDefault;
      // On success the name is popped; on failure it stays on the stack so the caller can report
      // the chain.
      if (eParam.TestSuccess())
      {
        eParam.Success = true;
        stack.Pop();
      }
      else
      {
        eParam.Success = false;
      }
      return eParam.Value;
    }//DiveIntoExpression

    /// <summary>
    /// Returns the DefaultTypeID attribute of the Group element whose Type equals GroupType. The
    /// result is "0" when no such group exists, and an empty string when the group lacks the
    /// attribute.
    /// </summary>
    public string getDefaultID(string GroupType)
    {
      XmlElement groupElement = root.SelectSingleNode("Group[@Type='" + GroupType + "']") as XmlElement;
      string defaultID = "0";
      if (groupElement != null)
        defaultID = groupElement.GetAttribute(DefaultTypeID);
      return defaultID;
    }

    /// <summary>
    /// Writes setValue into the group's DefaultTypeID attribute when the group exists, and returns
    /// setValue in both cases.
    /// </summary>
    public string setDefaultID(string GroupType, string setValue)
    {
      XmlElement groupElement = root.SelectSingleNode("Group[@Type='" + GroupType + "']") as XmlElement;
      if (groupElement != null)
        groupElement.SetAttribute(DefaultTypeID, setValue);
      return setValue;
    }

    /// <summary>
    /// Characters that end a token in getParams. '.' is not among them, so a decimal number stays
    /// one token.
    /// </summary>
    private bool IsDelim(char c)
    {//если разделитель, то возвращаем true
      if (" ,+-*=()><!/".IndexOf(c) != -1)
        return true;
      return false;
    }

    /// <summary>
    /// getParams puts spaces around these operators to keep them apart from neighbouring tokens.
    /// </summary>
    private bool IsOperator(char c)
    {
      if ("+-*/".IndexOf(c) != -1)
        return true;
      return false;
    }

    /// <summary>
    /// Трансформация формулы в правильную - обработка кавычек, объявление параметров D2IE()
    /// </summary>
    public void getParams(ref string formula, ListDictionary listDic)
    {
      // Rewrites a formula in place for XPath. Text in double quotes is copied unchanged, with '/'
      // protected by a placeholder. Outside quotes, tokens end at delimiters, and a token is
      // wrapped as D2IE("token") unless it starts with a digit, quote, apostrophe, '#', ',', '.',
      // '&' or a Cyrillic letter, or is a known function name; a wrapped name missing from listDic
      // is added as an internal single parameter. For example, a/b + 2 ends as D2IE("a") div
      // D2IE("b") + 2 with extra spaces.
      bool inQuotes = false;
      // format-number contains the delimiter '-', so it is renamed for the scan and restored at
      // the end.
      bool bFormatNumber = formula.IndexOf("format-number") != -1;
      if (bFormatNumber)
        formula = formula.Replace("format-number", "formatMSnumber");
      string formulaRec = "";
      int i1 = 0;
      string strToken = "";
      // The trailing space acts as a delimiter, so the last token is flushed inside the loop.
      formula = formula + " ";
      for (; i1 < formula.Length; i1++)
      {
        if (formula[i1] == "\"".ToCharArray()[0])
        {
          formulaRec = formulaRec + formula[i1];
          inQuotes = !inQuotes;
          continue;
        }
        if (inQuotes)
        { //если внутри кавычек, то все копируем
          if (formula[i1] == "/".ToCharArray()[0])
            formulaRec += "слэшсимвол";
          else
            formulaRec = formulaRec + formula[i1];
          continue;
        }
        if (IsDelim(formula[i1]))
        {//если разделитель
          if (strToken != "")
          {
            if ("\"'#,.&0123456789АБВГДЕЖЗИКЛМНОПРСТУФХЦЧШЩЭЮЯЫЪЬЙабвгдежзиклмнопрстуфхцчшщэюяыъьй".IndexOf(strToken[0]) == -1)
            { //это не число
              // Known function names are compared case-insensitively and kept as written.
              switch (strToken.ToUpper())
              {
                case "DIV": break;
                case "INTERPOLATION": break;
                case "TRANSFORMATION": break;
                case "POWER": break;
                case "NEAR": break;
                case "D2IE": break;
                case "ITERATE": break;
                case "ITERATE2": break;
                case "ISDEFAULT": break;
                case "ARCTANGENS": break;
                case "TANGENS": break;
                case "ARCCOSINUS": break;
                case "ARCSINUS": break;
                case "SINUS": break;
                case "ABS": break;
                case "NOT": break;
                case "AND": break;
                case "CONCAT": break;
                case "FORMATMSNUMBER": break;
                case "OR": break;
                case "ITEM": break;
                case "INDEXMIN": break;
                case "INDEXMAX": break;
                case "FALSE": break;
                case "TRUE": break;

                default:
                  if (!listDic.Contains(strToken))
                  { //добавляем неизвестный параметр в список для запроса
                    ParamForKmc intraParam = new ParamForKmc();
                    intraParam.flagParam = FlagParam.Intra;
                    intraParam.typeParam = TypeParam.TSingle;
                    listDic.Add(strToken, intraParam);
                  }
                  strToken = "D2IE(\"" + strToken + "\")"; //переделки
                  break;
              }//switch
            }
            formulaRec = formulaRec + strToken;
            strToken = "";
          }
          if (IsOperator(formula[i1]))//добавляем пробелы вокруг типовых разделителей
            formulaRec = formulaRec + " " + formula[i1] + " ";
          else
            formulaRec = formulaRec + formula[i1];
          continue;
        }
        strToken = strToken + formula[i1];
      }//for
      // Unquoted '/' becomes div only after the scan, and then the quoted slashes are restored
      // from the placeholder.
      formulaRec = formulaRec.Replace("/", "div");
      formulaRec = formulaRec.Replace("слэшсимвол", "/");
      formula = formulaRec;
      if (bFormatNumber)
        formula = formula.Replace("formatMSnumber", "format-number");
    }//getParams

    /// <summary>
    /// Names containing "_Default_" are boolean. Otherwise the ParamType attribute decides, with
    /// unknown values falling back to TSingle, and an element without the attribute but with
    /// XmlData or XsltData children is a node set.
    /// </summary>
    private static TypeParam ResolveType(XmlNode ParamNode)
    {
      if (ParamNode.Name.IndexOf("_Default_") != -1)
      {
        return TypeParam.TBool;
      }

      XmlAttribute eAttribute = ParamNode.Attributes["ParamType"];
      if (eAttribute != null)
      {
        switch (eAttribute.Value)
        {
          case "String":
            return TypeParam.TString;

          case "Boolean":
            return TypeParam.TBool;

          case "Float":
            return TypeParam.TSingle;

          case "NodeSet":
            return TypeParam.TNodeSet;
        }
        return TypeParam.TSingle;
      }
      else if (ParamNode.SelectNodes("XmlData|XsltData").Count != 0)
      {
        return TypeParam.TNodeSet;
      }
      return TypeParam.TSingle;
    }

    /// <summary>
    /// GetParams sets it and clears it on exit; DiveIntoExpression and stoppedChainMessage read it.
    /// </summary>
    public ListDictionary currentListDic
    {
      get { return _currentListDic; }
      set { _currentListDic = value; }
    }

    public Stack stack
    {
      get { return _stack; }
      set { _stack = value; }
    }

    public ArrayList arrayList
    {
      get { return _arrayList; }
      set { _arrayList = value; }
    }

    /// <summary>
    /// Created empty on first read.
    /// </summary>
    public ArrayList ErrorSelectList
    {
      get
      {
        if (_ErrorSelectList == null)
          _ErrorSelectList = new ArrayList();
        return _ErrorSelectList;
      }
      set { _ErrorSelectList = value; }
    }

    public bool JustLeftInvoke
    {
      get { return _JustLeftInvoke; }
      set
      {
        _JustLeftInvoke = value;
      }
    }

    /// <summary>
    /// Конструктор XPath Context для KmcXR.
    /// </summary>
    public ComplectsHolder()
      : base(new NameTable())
    {
    }

    private ListDictionary funcList = new ListDictionary();

    /// <summary>
    /// Разбор XML-узла каждого параметра и запись его значения в список
    /// </summary>
    /// <param name="ParamNode">XML-узел</param>
    /// <param name="listDic">Выходной список</param>
    private void ReadParam(XmlNode ParamNode, ListDictionary listDic)
    { //ParamNode - узел, описывающий текущий параметр
      // Adds one parameter element to listDic or extends an existing entry. A new name becomes
      // Extra, or ExtraFresh when it has a Fresh attribute, and an internal placeholder left by an
      // earlier formula is turned into Extra in place. An Extra name read before gets a new
      // variant appended to its chain, so repeated elements act as alternatives tried in document
      // order. Table and XML/XSLT data go into the shared Tables and XMLXSLData arrays at the
      // index stored in the element, and then Restrictions, Text or Result fill the variant.
      XmlNode restrictionsNode, ResultNode, textNode;
      string expr;
      bool res = false;
      ParamForKmc param;

      //Процедура получения/разбора/названия параметра

      param = listDic[ParamNode.Name] as ParamForKmc;
      CommonSet variant;
      if (param == null)
      { //Если его нет в списке
        param = new ParamForKmc();
        param.flagParam = FlagParam.Extra;
        if (ParamNode.Attributes["Fresh"] != null)
          param.flagParam = FlagParam.ExtraFresh;

        param.typeParam = ResolveType(ParamNode);
        listDic.Add(ParamNode.Name, param);
        variant = param.сommonSet;
      }
      else if (param.flagParam == FlagParam.Intra)
      {
        param.flagParam = FlagParam.Extra;
        if (ParamNode.Attributes["Fresh"] != null)
          param.flagParam = FlagParam.ExtraFresh;

        param.typeParam = ResolveType(ParamNode);
        variant = param.сommonSet;
      }
      else
      {
        variant = param.сommonSet;
        while (variant.next != null)
        {
          variant = (CommonSet)variant.next;
        }
        CommonSet newSet = new CommonSet();
        variant.SetNext(newSet);
        variant = newSet;
      }
      XmlAttribute iterationAttribute = ParamNode.Attributes["Iteration"];
      int intParse;
      if (iterationAttribute != null && int.TryParse(iterationAttribute.Value, out intParse))
      {
        param.Iteration = intParse;
      }

      // Пример: Sigma>1,4 or Kmc='s2' Then Sigma=1,4 Else Sigma=Sigma xForm
      // выборка данных в formulaFile
      // обрабатываю Sigma>1,4 or Kmc='s2'
      // перевожу в - D2IE("Sigma")>1.4 or D2IE("Kmc")='s2'
      // попутно в словарь закладывать новые параметры, если они нашлись

      if (ParamNode.SelectSingleNode("InSet") != null &&
        ParamNode.SelectSingleNode("OutSet") != null)
      {
        res = true;
        // Needs the Tables entry and the TableIndex element that getParamsDicExact creates
        // beforehand.
        ParamForKmc tablesParam = (ParamForKmc)listDic["Tables"];
        object[,] tablesList = (object[,])tablesParam.Value;
        int tableIndex = Convert.ToInt16(ParamNode.SelectSingleNode("TableIndex").InnerText);
        tablesList[0, tableIndex] = DeepToXmlNode(ParamNode, "InSet");
        tablesList[1, tableIndex] = DeepToXmlNode(ParamNode, "OutSet");
        // With a single InSet element, the OutSet array is replaced by its only entry.
        if (((Array)tablesList[0, tableIndex]).GetLength(0) == 1)
        {//если был задан лишь один элемент в InSet, то в OutSet должен быть тоже только один!
          tablesList[1, tableIndex] = ((Array)tablesList[1, tableIndex]).GetValue(0);
        }
      }


      if (ParamNode.SelectSingleNode("XmlData|XsltData") != null)
      {
        res = true;
        ParamForKmc XmlXslParam = (ParamForKmc)listDic["XMLXSLData"];
        object[,] XmlXslList = (object[,])XmlXslParam.Value;
        // Both this index and the XMLXSLData entry come from getParamsDicExact.
        int XMLXSLDataIndex = Convert.ToInt16(ParamNode.SelectSingleNode("XMLXSLDataIndex").InnerText);
        //***Загрузка XML по шаблону из БД
        XmlNode XmlDataNode = ParamNode.SelectSingleNode("XmlData");
        if (XmlDataNode != null)
        {
          XmlDocument tempXmlBdDoc = new XmlDocument();
          tempXmlBdDoc.LoadXml(XmlDataNode.OuterXml);
          XmlXslList[0, XMLXSLDataIndex] = tempXmlBdDoc;
        }

        XmlNode XsltDataNode = ParamNode.SelectSingleNode("XsltData");
        if (XsltDataNode != null)
        { //***Загрузка XSL трансформации из БД
          System.Text.StringBuilder tempXSltBuilder = new System.Text.StringBuilder(XsltDataNode.InnerXml.Length);
          // Node-set parameters get html output; all others get text output.
          string strMethod = param.typeParam == TypeParam.TNodeSet ? "html" : "text";
          tempXSltBuilder.AppendFormat(@"<xsl:stylesheet xmlns:xsl=""http://www.w3.org/1999/XSL/Transform"" version=""1.0"" xmlns:msxsl=""urn:schemas-microsoft-com:xslt""><xsl:output method=""{0}""/>", strMethod);
          XmlNode XmlParamsNode = ParamNode.SelectSingleNode("XmlParams");
          if (XmlParamsNode != null)
          {
            string strparam = XmlParamsNode.InnerText;
            // XmlParams is a comma-separated list, and each non-blank name becomes an xsl:param
            // declaration.
            foreach (string item in strparam.Split(",".ToCharArray()))
            {
              string itemStr = item.Trim();
              if (itemStr != "")
                tempXSltBuilder.AppendFormat(@"<xsl:param name=""{0}"" />", itemStr);
            }
          }
          XmlAttribute IsOneTemplateAttribute = XsltDataNode.Attributes["IsOneTemplate"];
          bool IsOneTemplate = true; //true по умолчанию всегда
          // bool.TryParse yields false for an unparsable value, so only a missing attribute keeps
          // the default true. With true, the XsltData element itself is wrapped in a template
          // matching "/"; with false, its content is placed directly in the stylesheet.
          if (IsOneTemplateAttribute != null) bool.TryParse(IsOneTemplateAttribute.Value, out IsOneTemplate);
          tempXSltBuilder.AppendFormat(@"{0}{1}{2}{3}",
            IsOneTemplate ? @"<xsl:template match=""/"">" : "",
            IsOneTemplate ? XsltDataNode.OuterXml : XsltDataNode.InnerXml,
            IsOneTemplate ? @"</xsl:template>" : "",
            @"</xsl:stylesheet>"
            );
          XmlDocument tempXSltDoc = new XmlDocument();
          tempXSltDoc.LoadXml(tempXSltBuilder.ToString());
          XmlXslList[1, XMLXSLDataIndex] = tempXSltDoc;
        }//***XSL трансформация из БД
      }


      //формирование''''''''''''''''''''''''''''''''''''
      restrictionsNode = ParamNode.SelectSingleNode("Restrictions");
      if (restrictionsNode != null)
      { //Если есть секция Restrictions
        XPathExpression xpA;
        res = true;
        expr = restrictionsNode.InnerText;
        // Restrictions are rewritten like results and must compile to a boolean expression; a
        // compile error becomes an SVException that names the parameter.
        getParams(ref expr, listDic);

        try
        {
          xpA = xPathNavigator.Compile(expr);
        }
        catch (Exception ex)
        {
          throw new SVException(string.Format("Невозможно обработать формулу : {0}, Результат секции <Restrictions> параметра {1} должен быть логическим значением: истина или ложь", ex.Message, ParamNode.Name));
        }
        variant.SetRest(xpA);
      }

      textNode = ParamNode.SelectSingleNode("Text");
      if (textNode != null)
      {
        // Text content is stored as a plain string and forces the type to TString.
        variant.Set(textNode.InnerXml);
        param.typeParam = TypeParam.TString;
      }
      else
      {//если строка то, то обрабатываем следующий параметр
        ResultNode = ParamNode.SelectSingleNode("Result");
        // Without a Result section, the element's own text is the formula. If a table, data or
        // restriction section was found, Result is required.
        if (ResultNode == null)//Если нет секции Result, собираем формулу из параметра
        {
          if (!res)
            ResultNode = ParamNode;
          else
            throw new SVException("Не сформирована секция <Result>");
        }
        if (ResultNode != null)
        { //Если есть секция Result
          expr = ResultNode.InnerText; //выборка данных в formula

          // Control characters such as line breaks become spaces before rewriting; Replace changes
          // every occurrence of that character at once.
          for (int i = 0; i < expr.Length; i++)
          {
            if (Char.IsControl(expr, i)) expr = expr.Replace(expr[i], ' ');
          }

          getParams(ref expr, listDic); //трансформация формулы

          XPathExpression xpB = null;

          try
          {
            xpB = xPathNavigator.Compile(expr);
          }
          catch (Exception ex)
          {
            throw new SVException(string.Format("Невозможно обработать формулу : {0}, Если это некий текст, напишите: <{1}><Text>некий текст</Text></{1}>", ex.Message, ParamNode.Name));
          }
          variant.Set(xpB);
        }//if (ResultNode != null)
      }//else
    }//ReadParam

    /// <summary>
    /// Parses comma-separated strings into an object array of doubles, using a new NumberFormatInfo
    /// whose defaults take '.' as the decimal separator; lowerIndex is added to the lower bound.
    /// For example, [" ", "1.5", "2"] with lowerIndex 0 has one leading blank, so the array has
    /// length 2 and lower bound 1, with 1.5 at index 1 and 2 at index 2. For ["1", "", "2", "3"]
    /// the run count reaches 3 at position 2, and the gap is reported. Non-numeric text becomes an
    /// SVException quoting the string.
    /// </summary>
    public static Array createArray(string[] source, int lowerIndex)
    {
      bool bIndicator = true; //индикатор (пробелом символ закончен?)
      int runCount = 0;
      int lowerIndex2 = 0;
      int length = source.Length; //реальное число выбранных элементов
      // The first pass stops before the last element, so a blank final entry is not subtracted
      // from length; with runCount counting runs, values must form one contiguous run, and
      // runCount > 2 means a gap in the middle. Leading blanks shift the lower bound.
      for (int i = source.GetLowerBound(0); i < source.GetUpperBound(0); i++)
      {
        if (source[i].Trim() == "")
        {//строка является пробелом
          if (!bIndicator)
          {//если до пробела был элемент, то прибавляем 
            runCount++;
            bIndicator = true;
          }
          else
            lowerIndex2++;
          length--;
        }
        else
        { //строка не пробел
          if (bIndicator)
          {
            runCount++;
            bIndicator = false;
          }
        }
        if (runCount > 2)
        {
          throw (new SVException("Не соблюдается непрерывность числового ряда (пропуски в середине): позиция <" + i + ">"));
        }
      }
      lowerIndex2 = lowerIndex + lowerIndex2;
      NumberFormatInfo localNFI = new NumberFormatInfo();
      localNFI.CurrencyDecimalSeparator = ".";
      Array array = Array.CreateInstance(
        typeof(object),
        new int[] { length },
        new int[] { lowerIndex2 });
      for (int i = source.GetLowerBound(0), j = lowerIndex2; i <= source.GetUpperBound(0); i++)
      {
        if (source[i].Trim() != "")
        { //непутой символ, преобразуем его в double 
          try
          {
            array.SetValue(double.Parse(source[i], localNFI), j);
          }
          catch (Exception ex)
          {
            throw (new SVException(ex.Message + ": Не распознается число: <" + source[i] + ">"));
          }
          j++;
        }
      }
      return array;
    }//end of createArray

    /// <summary>
    /// Рекурсивная функция, формирующая массив span'ов
    /// </summary>
    /// <param name="node">Узел с загружаемыми в массив элементами</param>
    /// <param name="xPath">Путь для рекурсии</param>
    /// <returns>Возвращает массив объектов</returns>
    public Array DeepToXmlNode(XmlNode node, string xPath)
    {
      // Works recursively. If the node has children matching xPath, the result is a zero-based
      // array holding the result for each child; otherwise the node's comma-separated text is
      // parsed by createArray, with the Shift attribute as the lower index. Called with "InSet", a
      // parameter element yields one entry per InSet element, and nested InSet elements give
      // nested arrays.
      Array returnArray;
      XmlNodeList nodes = node.SelectNodes(xPath);
      if (nodes.Count != 0)
      {//это списки таблиц
        returnArray = Array.CreateInstance(
          typeof(Object),
          new int[] { nodes.Count },
          new int[] { 0 });
        for (int loop = returnArray.GetLowerBound(0); loop <= returnArray.GetUpperBound(0); loop++)
        {
          returnArray.SetValue(DeepToXmlNode(nodes[loop], xPath), loop);
        }
      }
      else
      {
        int lowIndex = 0;
        XmlAttribute LowIndexAttr;
        LowIndexAttr = node.Attributes["Shift"]; //если есть атрибут LowIndex, то приводим к инт              
        if (LowIndexAttr != null)
        {
          try
          {
            lowIndex = Int32.Parse(LowIndexAttr.InnerText);
          }
          catch (Exception)
          {
            // A Shift value that is not an integer is reported as an SVException.
            throw new SVException("Значение атрибута <Shift> должно быть целым числом");
          }
        }
        else
          lowIndex = 0;
        try
        {
          returnArray = createArray(node.InnerText.Split(",".ToCharArray()), lowIndex); //если значения (от InSet)
        }
        catch (Exception ex)
        {
          throw new SVException(ex.Message + ", строка <" + node.InnerText + ">");
        }
      }
      return returnArray;
    }

    /// <summary>
    /// Returns the parameter dictionary for the first XPathAttrs entry that is cached or selects
    /// exactly one node. Each entry is a comma-separated list of arguments for the XPathQuery
    /// format string. A dictionary cached under a later entry is also stored under the first one,
    /// so the next lookup finds it at once. The database is parsed when nothing is cached or
    /// ElementDB is null, and ElementDB then receives the selected element.
    /// </summary>
    public ListDictionary getParamsDic(ref string XPathQuery, ref string[] XPathAttrs, string AltWhoIsIDTag, ref System.Xml.XmlElement ElementDB)
    {
      string sQueryKmc = "";
      ListDictionary listDic = null;
      for (int i = XPathAttrs.GetLowerBound(0); i <= (XPathAttrs.GetUpperBound(0)); i++)
      {
        listDic = (ListDictionary)_Dictionaries[XPathAttrs[i]];
        if (listDic != null)
        {
          if (i > XPathAttrs.GetLowerBound(0))
          {
            _Dictionaries[XPathAttrs[0]] = listDic;
          }
          break;
        }
      } //for
      if ((listDic == null) || (ElementDB == null))
      {
        bool notFound = true;
        try
        {
          for (int i = XPathAttrs.GetLowerBound(0); i <= XPathAttrs.GetUpperBound(0); i++)
          {
            string[] ExactXPathAttrs = XPathAttrs[i].Split(",".ToCharArray());
            sQueryKmc = string.Format(XPathQuery, ExactXPathAttrs);
            // Exactly one match is required: zero matches move on to the next entry, and more than
            // one is an error.
            XmlNodeList nlKMCNodes = xmlDataDocument.DocumentElement.SelectNodes(sQueryKmc);
            if (nlKMCNodes.Count == 1)
            {
              XmlDocumentFragment node = xmlDataDocument.CreateDocumentFragment();
              XmlNode eNode = nlKMCNodes.Item(0);
              // Elements with a common attribute are replaced, one at a time, by the content of
              // the single node their XPath selects, and the search restarts so that references
              // inside inserted content are replaced too. Inserting the fragment moves its
              // children, which lets the same fragment be reused.
              XmlNode commonNode = eNode.SelectSingleNode(".//*[@common]");

              while (commonNode != null)
              {
                string exp = (commonNode.Attributes["common"]).Value;
                XmlNodeList nl = xmlDataDocument.DocumentElement.SelectNodes(exp);
                if (nl.Count > 1)
                  throw new SVException("Не уникален узел по запросу <" + exp + ">");
                node.InnerXml = nl.Item(0).InnerXml;
                XmlNode parent = commonNode.ParentNode;
                parent.InsertAfter(node, commonNode);
                parent.RemoveChild(commonNode);
                commonNode = eNode.SelectSingleNode(".//*[@common]");
              }
              ElementDB = eNode as XmlElement;
              getParamsDicExact(out listDic, eNode);
              // The dictionary is cached under the matching entry and under the first entry.
              _Dictionaries[XPathAttrs[i]] = listDic;
              if (i != XPathAttrs.GetLowerBound(0))
              {
                _Dictionaries[XPathAttrs[0]] = listDic;
              }
              if (notFound)
              { //Делаем definalt: alt_whois_id (AltWhoIsIDTag)
                // Adds a Text variant "-1" for AltWhoIsIDTag. If the node already defines that
                // parameter, this variant is appended last and serves as the fallback when the
                // restrictions of the earlier variants fail.
                XmlDocumentFragment nodeAltWhoIsID = xmlDataDocument.CreateDocumentFragment();
                nodeAltWhoIsID.InnerXml = string.Format("<{0}><Text>-1</Text></{0}>", AltWhoIsIDTag);
                ReadParam(nodeAltWhoIsID.FirstChild, listDic);
                notFound = false;
              }
              break;
            }
            else if (nlKMCNodes.Count > 1)
            {
              throw new SVException("Не уникален узел по запросу <" + sQueryKmc + ">");
            }
          }//for
          // notFound is still true only when no query matched exactly one node.
          if (notFound)
            throw new SVException("Не найден узел по запросу <" + sQueryKmc + ">");
        }
        catch (Exception ex)
        {
          // Errors are shown and reported and the Conditions flag is set; whatever listDic holds,
          // possibly null, is returned.
          string message;
          message = string.Format("Ошибка {0}.\nНе удался выбор узла из базы {1} по запросу {2}.\nНазначьте другой узел или завершите работу и исправьте базу.",
            ex.Message, filename, sQueryKmc);
          MessageBox.Show(message, "Ошибка в базе <" + filename + ">", MessageBoxButtons.OK);
          MyConfig.setStatusFlag(StatusFlagType.Conditions);
          CtrlUser.Instance.RaiseStatusMessageOccur(message);
        }//end-catch
      }
      return listDic;
    }

    public void getParamsDicExact(out ListDictionary listDictionary, XmlNode KMCNode)
    {
      // Builds a new dictionary from KMCNode and edits the node first. Every descendant with InSet
      // children gets a generated Interpolation(i, ...) Result and TableIndex i, and every direct
      // child with XmlData or XsltData gets a Transformation(i, ...) Result and XMLXSLDataIndex i,
      // overwriting any existing Result text. The special Tables and XMLXSLData entries are
      // created before ReadParam runs over the children other than Param, because ReadParam stores
      // data into them. Finally, "_Default_" entries are linked to their base entries.
      listDictionary = new ListDictionary();

      object[,] Tables = null;
      XmlNodeList DictInSet = KMCNode.SelectNodes(".//*[InSet]");
      if (DictInSet.Count != 0)
      {
        Tables = (object[,])Array.CreateInstance(typeof(System.Object), 2, DictInSet.Count);
        ParamForKmc tablesParam = new ParamForKmc();
        tablesParam.flagParam = FlagParam.Special;
        tablesParam.typeParam = TypeParam.TAny;
        tablesParam.Value = Tables;
        listDictionary.Add("Tables", tablesParam);
        for (int i = 0; i < DictInSet.Count; i++)
        {
          XmlElement eElement = (XmlElement)DictInSet[i];
          XmlElement eResultNode = eElement.SelectSingleNode("Result") as XmlElement;
          if (eResultNode == null)
          {
            eResultNode = xmlDataDocument.CreateElement("Result");
            eElement.PrependChild(eResultNode);
          }
          // InSet values Sigma and T, the first with LeftBoundPrecision 0.05, give
          // Interpolation(0,0.05,0.1,Sigma,0.1,0.1,T). A missing precision defaults to 0.1, and
          // getParams later wraps Sigma and T in D2IE.
          String formula = "Interpolation(" + i;
          XmlNodeList nl = eElement.SelectNodes("InSet");
          foreach (XmlElement nlElement in nl)
          {
            String lpStr = (nlElement.HasAttribute("LeftBoundPrecision") ? nlElement.Attributes["LeftBoundPrecision"].Value : "0.1");
            String rpStr = (nlElement.HasAttribute("RightBoundPrecision") ? nlElement.Attributes["RightBoundPrecision"].Value : "0.1");
            formula += "," + lpStr + "," + rpStr + "," + nlElement.Attributes["value"].Value;
          }
          formula += ")";
          eResultNode.InnerText = formula;

          eResultNode = eElement.SelectSingleNode("TableIndex") as XmlElement;
          if (eResultNode == null)
          {
            eResultNode = xmlDataDocument.CreateElement("TableIndex");
            eElement.PrependChild(eResultNode);
          }
          eResultNode.InnerText = (i.ToString());
        }
      }

      //XML/XSLT-трансформации в List
      object[,] XMLXSLData = null;
      XmlNodeList DictXMLXSL = KMCNode.SelectNodes("./*[XmlData|XsltData]");
      if (DictXMLXSL.Count != 0)
      {
        XMLXSLData = (object[,])Array.CreateInstance(typeof(System.Object), 2, DictXMLXSL.Count);
        ParamForKmc xmlXslParam = new ParamForKmc();
        xmlXslParam.flagParam = FlagParam.Special;
        xmlXslParam.typeParam = TypeParam.TAny;
        xmlXslParam.Value = XMLXSLData;
        listDictionary.Add("XMLXSLData", xmlXslParam);
        for (int i = 0; i < DictXMLXSL.Count; i++)
        {
          XmlElement eElement = (XmlElement)DictXMLXSL[i];
          XmlElement eResultNode = eElement.SelectSingleNode("Result") as XmlElement;
          if (eResultNode == null)
          {
            eResultNode = xmlDataDocument.CreateElement("Result");
            eElement.PrependChild(eResultNode);
          }
          String formula = "Transformation(" + i;

          XmlNode xmlParamsNode = eElement.SelectSingleNode("XmlParams");
          if (xmlParamsNode != null)
          {
            // XmlParams "a, b" gives Transformation(0,"a, b",a, b): the quoted copy survives
            // rewriting as text, while the unquoted names become D2IE calls. Without XmlParams, an
            // empty string is passed.
            formula += ",\"" + xmlParamsNode.InnerText + "\"," + xmlParamsNode.InnerText;
          }
          else
          {
            formula += ",\"\"";
          }
          formula += ")";
          eResultNode.InnerText = formula;

          eResultNode = eElement.SelectSingleNode("XMLXSLDataIndex") as XmlElement;
          if (eResultNode == null)
          {
            eResultNode = xmlDataDocument.CreateElement("XMLXSLDataIndex");
            eElement.PrependChild(eResultNode);
          }
          eResultNode.InnerText = (i.ToString());
        }
      }


      // Children are read in document order, so repeated names become variants in that order.
      XmlNodeList DictParam = KMCNode.SelectNodes("*[name()!=\"Param\"]"); //параметры, кроме Param
      for (int i = 0; i < DictParam.Count; i++)
      {
        ReadParam(DictParam[i], listDictionary);
      }

      XmlNodeList attributeNames = KMCNode.SelectNodes("Param/attribute::name");
      foreach (XmlNode attrEach in attributeNames)
      {
        object param = listDictionary[attrEach.Value];
        if (param != null)
        {
          KMCNode.SelectSingleNode(attrEach.Value);
        }
      }//foreach (XmlNode attrEach in attributeNames)


      // For each "X_Default_" whose base X exists, the two entries point at each other through
      // sat_sp, and DiveIntoExpression evaluates the "_Default_" entry to decide whether X is
      // default.
      string[] keys = new string[listDictionary.Keys.Count];
      listDictionary.Keys.CopyTo(keys, 0);
      object[] values = new object[listDictionary.Keys.Count];
      listDictionary.Values.CopyTo(values, 0);
      for (int i = 0; i < listDictionary.Keys.Count; i++)
      { //проверка объекта ListDictionary на записи с суффиксом _Default_ , связь с записью без суффикса
        if (keys[i].ToString().IndexOf("_Default_") != -1)
        {
          ParamForKmc paramBase = listDictionary[keys[i].ToString().Replace("_Default_", "")] as ParamForKmc;
          if (paramBase != null)
          {
            paramBase.sat_sp = (ParamForKmc)values[i];
            ((ParamForKmc)values[i]).sat_sp = paramBase;
          }
        }
      }//for
    }//getParamsDicExact
  }//класс ComplectsHolder
}
