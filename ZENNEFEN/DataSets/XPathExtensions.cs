/*
 * Implements custom functions for XPath expressions that are evaluated inside a ComplectsHolder
 * context, where each function writes its outcome into the parameter record currently being
 * calculated. Invoke takes that record from the top of the holder's stack and the holder's
 * currentListDic, then dispatches on the function name. Several functions evaluate other
 * parameters' expressions through DiveIntoExpression and read their Success and Value afterwards.
 * The shared typeParam field is rewritten by most calls, so ReturnType reports the type set by the
 * latest Invoke. A variable class and a serializable result holder complete the set.
 */
namespace ZENNEFEN.DataSets
{
    using System;
    using System.Xml;
    using System.Data;
    using System.Text;
    using System.Xml.Xsl;
    using System.Xml.XPath;
    using System.Windows.Forms;
    using System.IO;
    using CommonUse;
    using TableSeeker;

    /// <summary>
    /// One instance stands for one named extension function. The context calls Invoke for each
    /// evaluation. The argument bounds are fixed at 0 to 255, so each function checks its own
    /// argument count inside Invoke and throws SVException on a wrong count.
    /// </summary>
    public class XPathStringExtensionFunctions : IXsltContextFunction
    {
        private string paramName;

        private XPathResultType[] m_ArgTypes;
        private int m_MinArgs;
        private int m_MaxArgs;

        private string FunctionName;
        /// <summary>
        /// Drives ReturnType. It starts as TString and most Invoke cases overwrite it, so the
        /// reported type follows the last call rather than the function.
        /// </summary>
        private TypeParam typeParam;

        public XPathStringExtensionFunctions(string p_FunctionName, XPathResultType[] p_ArgTypes, string paramName)
        {
            this.paramName = paramName;
            // With 0 and 255 as bounds, arity is never narrowed here, whatever function is
            // registered.
            m_MinArgs = 0;
            m_MaxArgs = 255;
            typeParam = TypeParam.TString;
            m_ArgTypes = p_ArgTypes;
            FunctionName = p_FunctionName;
        }

        #region IXsltContextFunction Members

        public XPathResultType[] ArgTypes
        {
            get
            {
                return m_ArgTypes;
            }
        }

        public int Maxargs
        {
            get
            {
                return m_MaxArgs;
            }
        }

        public int Minargs
        {
            get
            {
                return m_MinArgs;
            }
        }

        /// <summary>
        /// TString and TNodeSet both report String, TSingle reports Number and TBool reports
        /// Boolean; any other TypeParam value throws SVException.
        /// </summary>
        public XPathResultType ReturnType
        {
            get
            {
                switch (typeParam)
                {
                    case TypeParam.TString:
                        return XPathResultType.String;
                    case TypeParam.TSingle:
                        return XPathResultType.Number;
                    case TypeParam.TBool:
                        return XPathResultType.Boolean;
                    case TypeParam.TNodeSet:
                        return XPathResultType.String;
                    default:

                        throw new SVException("непредусмотренный тип параметра");
                }
            }
        }

        public delegate bool Cast2(Array group, int i);
        /// <summary>
        /// True when i is at most the upper bound of dimension 0. For a three-element zero-based
        /// array, i = 2 gives true and i = 3 gives false. The lower bound is not tested, so a
        /// negative i also gives true.
        /// </summary>
        public bool cast2(Array group, int i)
        {
            return i <= group.GetUpperBound(0);
        }
        /// <summary>
        /// Requires xsltContext to be a ComplectsHolder. Every path either returns the calling
        /// record's SendSuccess or SendFail result or throws SVException.
        /// </summary>
        public object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            // The name on top of the holder's stack selects the calling parameter record. Each
            // case writes its value, success and LastFunc into that record.
            string calcName = ((ComplectsHolder)xsltContext).stack.Peek().ToString();
            ParamForKmc param = (ParamForKmc)((ComplectsHolder)xsltContext).currentListDic[calcName];
            // Once the calling record has failed, no function runs and its fail result is returned
            // at once, so one failure stops the rest of the expression.
            if (!param.Success) return param.SendFail();
            
            // This is a default label for error text. Several cases replace it with a more
            // specific description before doing work that can fail.
            param.LastFunc = FunctionName;
            switch (FunctionName)
            {
                // D2IE evaluates another parameter's expression and returns its result, switching
                // ReturnType to that parameter's type. When the target fails, break leads to the
                // final SendFail with LastFunc naming the target.
                case "D2IE":
                    {
                    string paramName = Convert.ToString(args[0], CommonUse.MyConfig.numberFormatInfo);
                    ParamForKmc currentParam = (ParamForKmc)((ComplectsHolder)xsltContext).currentListDic[paramName];
                    typeParam = currentParam.typeParam;
                    // LastFunc is set before the evaluation, so a failed target leaves the caller
                    // with the "invalid value" message that names it.
                    param.LastFunc = String.Format("недействительное значение <{0}>", paramName);
                    ((ComplectsHolder)xsltContext).DiveIntoExpression(paramName);
                    if (currentParam.Success)
                    {
                        param.Success = true;
                        return currentParam.SendSuccess();
                    }
                    }
                    break;
                // This case leaves typeParam unchanged, so ReturnType stays whatever the previous
                // call set. A missing parameter name shows a message box and a status message,
                // then throws.
                case "IsDefault":
                    {
                        if (args.Length == 1)
                        {
                            ParamForKmc currentParam = (ParamForKmc)((ComplectsHolder)xsltContext).currentListDic[args[0].ToString()];
                            if (currentParam == null)
                            {
                                string error = String.Format("Не найден параметр <{0}> при вызове {1}", args[0].ToString(), param.LastFunc);
                                string mess = "Ошибка в базе:";
                                MessageBoxButtons repeat = MessageBoxButtons.OK;
                                MessageBox.Show(error, mess, repeat);
                                CtrlUser.Instance.RaiseStatusMessageOccur(mess + error);
                                throw new SVException();
                            }
                            // The named parameter's Default flag is returned through the caller's
                            // record, not the named one.
                            return param.SendSuccess(currentParam.Default);
                        }
                        else
                        {
                            throw new SVException("Для данной функции допустимо 1 аргумент: имя существующего параметра, для которого проверить свойство Default:   логическое.зн.=IsDefault(имя)");
                        }

                    }
                // Iterate(name, need, min, max, appr) searches the calling parameter's value in
                // [min, max] so that the expression of parameter name evaluates to need. The
                // search bisects with at most 100 steps. Convergence is relative: the search stops
                // when |f - need| < appr * |need|; for need = 0 it is absolute, |f| < appr.
                case "Iterate":
                    {
                        // Both flags saved below are restored at done and again in finally, so an
                        // exception from conversion or evaluation also restores them.
                        typeParam = TypeParam.TSingle;
                        ParamForKmc currentParam = param;
                        // The whole args array fills the five placeholders. Fewer than five
                        // arguments make String.Format throw FormatException.
                        currentParam.LastFunc = String.Format("Iterate({0},{1},{2},{3},{4})", args);
                        object ret=null;
                        FlagParam tempFlag = currentParam.flagParam;
                        currentParam.flagParam = FlagParam.Iterate;

                        string paramName = args[0].ToString();
                        ParamForKmc prm = (ParamForKmc)((ComplectsHolder)xsltContext).currentListDic[paramName];
                        FlagParam prmFlag = prm.flagParam;
                        // The target parameter carries ExtraFresh while the caller's value is
                        // varied. Its previous flag comes back when the search ends.
                        prm.flagParam = FlagParam.ExtraFresh;
                        try
                        {
                            float need = Convert.ToSingle(args[1]);
                            float pmin = Convert.ToSingle(args[2]);
                            float pmax = Convert.ToSingle(args[3]);
                            float appr = Convert.ToSingle(args[4]);
                            float min = pmin;
                            float max = pmax;
                            float cur;
                            currentParam.LastFunc = String.Format("Iterate({0}({1}))",paramName,min);
                            // cur holds the target's value with the caller at min, and fmax its
                            // value with the caller at max. Each probe fails the whole call if the
                            // target's evaluation fails.
                            currentParam.Value = min;
                            object evaluated = ((ComplectsHolder)xsltContext).DiveIntoExpression(paramName);
                            if (prm.Success)
                                cur = Convert.ToSingle(evaluated);
                            else
                            {
                                ret = currentParam.SendFail();
                                goto done;
                            }
                            currentParam.Value = max;
                            currentParam.LastFunc = String.Format("Iterate({0}({1}))",paramName,max);
                            evaluated = ((ComplectsHolder)xsltContext).DiveIntoExpression(paramName);
                            float fmax;
                            if (prm.Success)
                                fmax = Convert.ToSingle(evaluated);
                            else
                            {
                                ret = currentParam.SendFail();
                                goto done;
                            }
                            // When need is at or beyond fmax, measured from cur, this block is
                            // skipped. The caller keeps Value = max and succeeds. Example: cur =
                            // 0, fmax = 10, need = 15 gives 15 >= 10 with equal signs, so the
                            // result clamps to max.
                            if (!((Math.Abs((double)need - cur) >= Math.Abs((double)fmax - cur)) && ((Math.Sign((double)need - cur)==Math.Sign((double)fmax-cur)) ) ))
                            {
                                // When need lies at or beyond cur, seen from fmax, the result
                                // clamps to min. Example: cur = 0, fmax = 10, need = -5 gives 15
                                // >= 10 with equal signs. The target's Value and Success are set
                                // to match min directly.
                                if ((Math.Abs(need - fmax) >= Math.Abs(cur - fmax)) && (Math.Sign(need - fmax) == Math.Sign(cur - fmax)))
                                {
                                    currentParam.Value = min;
                                    prm.Value = cur;
                                    prm.Success = true;
                                }
                                else
                                {
                                    // Reached only when need lies strictly between cur and fmax,
                                    // for example cur = 0, fmax = 10, need = 5. The step choice
                                    // assumes the target's value changes monotonically between min
                                    // and max.
                                    for (int i = 0; i < 100; i++)
                                    {
                                        float middle = (min + max) / 2f;
                                        currentParam.Value = middle;
                                        currentParam.LastFunc = String.Format("Iterate({0}({1}))",paramName,middle);
                                        evaluated = ((ComplectsHolder)xsltContext).DiveIntoExpression(paramName);
                                        float fmiddle;
                                        if (prm.Success)
                                            fmiddle = Convert.ToSingle(evaluated);
                                        else
                                        {
                                            ret = currentParam.SendFail();
                                            goto done;
                                        }
                                        if (Math.Abs(fmiddle - need) < appr * (need == 0 ? 1 : Math.Abs(need)))
                                        {
                                            ret = currentParam.SendSuccess();
                                            goto done;
                                        }
                                        // If the midpoint's result is still nearer to cur than
                                        // need is, the match lies above middle. Example: cur = 0,
                                        // need = 5, fmiddle = 3 moves min to middle and cur to 3.
                                        // Otherwise max and fmax move down.
                                        if (Math.Abs(fmiddle - cur) < Math.Abs(need - cur))
                                        {
                                            min = middle;
                                            cur = fmiddle;
                                        }
                                        else
                                        {
                                            max = middle;
                                            fmax = fmiddle;
                                        }
                                    }
                                    // After 100 halvings without meeting the tolerance, the caller
                                    // fails with an iteration-limit message that names calcName.
                                    currentParam.LastFunc = String.Format("Поиск {0} остановлен из-за превышения лимита итераций", calcName, paramName);
                                    ret = currentParam.SendFail();
                                    goto done;
                                }
                            }
                            ret=currentParam.SendSuccess();
                        // Flags are restored here before the return, and the finally block
                        // restores them once more with the same saved values.
                        done:
                            prm.flagParam = prmFlag;
                            currentParam.flagParam = tempFlag;
                            return ret;
                        }
                        catch
                        {
                            throw;
                        }
                        finally
                        {
                            prm.flagParam = prmFlag;
                            currentParam.flagParam = tempFlag;
                        }
                    }
                // Iterate2(name, needed, wish, set) tries each Description of the elements in set
                // as the caller's value. With needed empty, the first candidate whose name
                // expression succeeds wins. Otherwise the candidate whose needed value is nearest
                // wish wins. ReturnType follows the caller's own type.
                case "Iterate2":
                    {
                        // Undef marks that no target flag was saved, so the restore at the end is
                        // skipped when the target was not found.
                        FlagParam prmFlag = FlagParam.Undef;
                        StringBuilder errorMess = new StringBuilder(100);
                        string mess = "Ошибка в базе узлов: ";

                        typeParam = param.typeParam;

                        ParamForKmc currentParam = param;
                        currentParam.LastFunc = String.Format("Iterate2({0},{1},{2},{3})", args);
                        object ret = null;
                        FlagParam tempFlag = currentParam.flagParam;
                        currentParam.flagParam = FlagParam.Iterate;

                        string paramName = args[0].ToString();
                        string neededName = args[1].ToString();
                        ParamForKmc prm = (ParamForKmc)((ComplectsHolder)xsltContext).currentListDic[paramName];
                        // Problems are collected instead of thrown one at a time, so a single
                        // message at badstart lists every argument error.
                        if (prm == null)
                            errorMess.AppendFormat(" не найден параметр <{0}>;", args[0]);
                        else
                        {
                            prmFlag = prm.flagParam;
                            prm.flagParam = FlagParam.ExtraFresh;
                        }

                        ParamForKmc need = null;
                        if (neededName != "")
                        {
                            need = (ParamForKmc)((ComplectsHolder)xsltContext).currentListDic[neededName];
                            if (need == null)
                                errorMess.AppendFormat(" не найден параметр <{0}>;", args[1]);
                        }

                        // The fourth argument has to arrive as an XPathNavigator; anything else is
                        // recorded as an error.
                        XPathNavigator nodeSet = (args[3] as XPathNavigator);
                        if (nodeSet == null)
                            errorMess.AppendFormat(" должен быть передан набор <{0}>;", args[3]);

                        float wish = 0;
                        // NaN means no successful candidate has been seen yet.
                        float bestValue = float.NaN;
                        if (neededName != "")
                            try { wish = Convert.ToSingle(args[2]); }
                            catch { errorMess.AppendFormat(" требуемое значение <{0}> должно быть числовым;", args[2]); }
                        // With any error recorded, the prefixed message falls through to badstart,
                        // which reports it and throws.
                        if (errorMess.Length != 0)
                            errorMess.Insert(0, String.Format("Завершите работу и исправьте базу. При вызове <{0}>", currentParam.LastFunc));
                        else
                        {
                            //all preparations have been successfully fullfiled
                            string bestDescription = null;
                            // Only child elements that carry a Description attribute are
                            // candidates, taken in document order.
                            XPathNodeIterator iter = nodeSet.Select("*[@Description]");
                            while (iter.MoveNext())
                            {
                                object description = iter.Current.GetAttribute("Description", "");
                                currentParam.LastFunc = String.Format("Iterate2({0},{1}({2}))",paramName,neededName,description);
                                bool flag=true;
                                // The caller's value is set to the candidate before the name
                                // expression is evaluated, so that evaluation sees this candidate.
                                currentParam.Value = description;
                                ((ComplectsHolder)xsltContext).DiveIntoExpression(paramName);
                                flag = flag && prm.Success;
                                if (neededName != "")
                                {
                                    flag = flag && need.Success;
                                    if (flag)
                                    {
                                        try
                                        {
                                            float val = Convert.ToSingle(need.Value);
                                            // A later candidate replaces the best only when it is
                                            // strictly nearer to wish, so ties keep the earlier
                                            // one. Example: wish = 5 and values 3, 7, 6 give 3
                                            // first, then keep 3 for 7 (both 2 away), then switch
                                            // to 6.
                                            if (float.IsNaN(bestValue))
                                            {
                                                bestValue = val;
                                                bestDescription = (string)description;
                                            }
                                            else if (Math.Abs(bestValue - wish) > Math.Abs(val - wish))
                                            {
                                                bestValue = val;
                                                bestDescription = (string)description;
                                            }
                                        }
                                        catch
                                        {
                                            // A needed value that cannot convert to a number ends
                                            // the whole call through badstart, not just this
                                            // candidate.
                                            errorMess.AppendFormat("Завершите работу и исправьте базу. При вызове <{0}> значение <{1}={2}> должно быть числовым.", currentParam.LastFunc, args[1], need.Value);
                                            goto badstart;
                                        }

                                    }
                                }
                                else if (flag)
                                {
                                    ret = currentParam.SendSuccess();
                                    goto doneokstart; //в этом случае первое значение принимается бесповоротно
                                }
                            }
                            // Only the caller's value is set back to the best description. Other
                            // parameters keep the state left by the last candidate evaluated.
                            if (bestDescription == null)
                                ret = currentParam.SendFail();
                            else
                            {
                                currentParam.Value = bestDescription;
                                ret = currentParam.SendSuccess();
                            }
                        doneokstart:
                            if (prmFlag != FlagParam.Undef)
                                prm.flagParam = prmFlag; //если prm был взят из репозитория
                            currentParam.flagParam = tempFlag;
                            return ret;
                        }
                    // Shows the collected errors in a message box, sends them as a status message
                    // and throws SVException.
                    badstart:
                        MessageBoxButtons repeat = MessageBoxButtons.OK;
                        MessageBox.Show(errorMess.ToString(), mess, repeat);
                        CtrlUser.Instance.RaiseStatusMessageOccur(mess + errorMess);
                        throw new SVException();
                    }
                // Transformation(column, names, values...) reads the XMLXSLData parameter as a
                // two-row object array: row 0 holds source documents and row 1 holds stylesheets,
                // both chosen by column. A source without a stylesheet is returned as a navigator.
                // A stylesheet is applied and its output returned as text or as a navigator.
                case "Transformation":
                    {
                        // With IsOld false, every transform runs through XslCompiledTransform. The
                        // XslTransform branches run only when this is true.
                        bool IsOld = false; //XSLTransform
                        ParamForKmc XMLXSLDataParam = (ParamForKmc)((ComplectsHolder)xsltContext).currentListDic["XMLXSLData"];
                        object[,] arrayDataXMLXSL = (object[,])XMLXSLDataParam.Value;
                        // A column index outside the array's second dimension throws
                        // IndexOutOfRangeException.
                        XmlDocument sourceDoc = arrayDataXMLXSL[0, Convert.ToInt16(args[0])] as XmlDocument;
                        XmlDocument stylesheetDoc = arrayDataXMLXSL[1, Convert.ToInt16(args[0])] as XmlDocument;
                        XslTransform oldTransform = new XslTransform();
                        XslCompiledTransform compiledTransform = new XslCompiledTransform();
                        if (sourceDoc != null && stylesheetDoc == null)
                        {
                            param.Value = sourceDoc.DocumentElement.CreateNavigator();
                            return param.SendSuccess();
                        }
                        if (stylesheetDoc != null)
                        {
                            if (IsOld == true)
                            {
                                // SpecTimer first holds the start ticks, then is replaced by the
                                // elapsed ticks.
                                MyConfig.SpecTimer["old"] = DateTime.Now.Ticks;
                                oldTransform.Load(stylesheetDoc.DocumentElement, null);
                                MyConfig.SpecTimer["old"] = DateTime.Now.Ticks - (long)MyConfig.SpecTimer["old"];
                            }
                            else
                                compiledTransform.Load(stylesheetDoc.DocumentElement);
                            XsltArgumentList argList = new XsltArgumentList();
                            string paramNames = Convert.ToString(args[1]);
                            if (paramNames != "")
                            {
                                // The i-th comma-separated name binds to args[i + 2] with an empty
                                // namespace. Blank names still use a position. Example: "a, ,b"
                                // binds a to args[2] and b to args[4].
                                string[] paramsN = paramNames.Split(',');
                                for (int i = 0; i < paramsN.Length; i++)
                                {
                                    string paramName = paramsN[i].Trim();
                                    if (paramName != "")
                                    {
                                        argList.AddParam(paramName, "", args[i + 2]);
                                    }
                                }
                            }
                            XmlDocument tempdoc;
                            // Without a source document, the stylesheet runs against an empty
                            // document.
                            if (sourceDoc == null)
                                tempdoc = new XmlDocument();
                            else
                                tempdoc = sourceDoc;
                            XmlDocument docOut = new XmlDocument();
                            XmlDocument docresultXSLTn = new XmlDocument();
                            if (IsOld == true)
                            {
                                MyConfig.SpecTimer["old"] = DateTime.Now.Ticks;
                                // Success is cleared and LastFunc set before the transform, so an
                                // exception leaves the record failed at "Transform". Success is
                                // set again only after the transform completes.
                                param.Success = false;
                                param.LastFunc = "Transform";
                                docOut.Load(oldTransform.Transform(tempdoc, argList));
                                param.Success = true;
                                MyConfig.SpecTimer["old"] = DateTime.Now.Ticks - (long)MyConfig.SpecTimer["old"];
                            }
                            else
                            {
                                // MyConfig.ms is a shared buffer. It is rewound and truncated so
                                // no earlier output remains, and CloseOutput false keeps it open
                                // after the writer is disposed so it can be read back.
                                MyConfig.ms.Seek(0, SeekOrigin.Begin);
                                MyConfig.ms.SetLength(0);
                                XmlWriterSettings settings = new XmlWriterSettings();
                                settings.CloseOutput = false;
                                using (XmlWriter writer = XmlWriter.Create(MyConfig.ms, settings))
                                {
                                    param.Success = false;
                                    param.LastFunc = "Transform";
                                    compiledTransform.Transform(tempdoc, argList, writer);
                                    param.Success = true;
                                    writer.Close();
                                }
                                // Rewinding is needed before reading because the writer left the
                                // position at the end of the output.
                                MyConfig.ms.Seek(0, SeekOrigin.Begin);
                                using (XmlReader reader = XmlReader.Create(MyConfig.ms))
                                {
                                    docresultXSLTn.Load(reader);
                                    reader.Close();
                                }
                            }
                            typeParam = param.typeParam;
                            // Scalar types take the root element's inner text as the value.
                            // TNodeSet returns a navigator on the result's root element.
                            switch (param.typeParam)
                            {
                                case TypeParam.TSingle:
                                case TypeParam.TString:
                                case TypeParam.TBool:
                                    if (IsOld == true)
                                        param.Value = docOut.DocumentElement.InnerText;
                                    else
                                        param.Value = docresultXSLTn.DocumentElement.InnerText;
                                    return param.SendSuccess();
                                case TypeParam.TNodeSet:
                                    if (IsOld == true)
                                        param.Value = docOut.DocumentElement.CreateNavigator();
                                    else
                                        param.Value = docresultXSLTn.DocumentElement.CreateNavigator();
                                    return param.SendSuccess();
                                default:
                                    throw new SVException("непредусмотренный тип параметра " + param.typeParam.ToString());
                            }
                        }
                        // Reached only when neither a source document nor a stylesheet exists for
                        // the column.
                        return param.SendFail();
                    }
                // Interpolation(table, lp1, rp1, x1, lp2, rp2, x2, ...) looks up column table of
                // the Tables parameter. Row 0 holds the InSet grids and row 1 the OutSet table. The
                // remaining arguments are read in triples. Example: 7 arguments give (7-1)/3 = 2
                // triples.
                case "Interpolation":
                    {
                        typeParam = TypeParam.TSingle;
                        object ret = null;
                        ParamForKmc TablesParam = (ParamForKmc)((ComplectsHolder)xsltContext).currentListDic["Tables"];
                        object[,] pair = (object[,])TablesParam.Value;
                        Array grids = (Array)pair[0, Convert.ToInt16(args[0])];
                        Array table = (Array)pair[1, Convert.ToInt16(args[0])];
                        // Argument counts not of the form 1 + 3k make the loop below index past
                        // these arrays and throw. Example: 6 arguments give size 1, but the loop
                        // tries i = 1.
                        object[] leftPrecisions = (object[])Array.CreateInstance(typeof(object), (args.Length - 1) / 3);
                        object[] rightPrecisions = (object[])Array.CreateInstance(typeof(object), (args.Length - 1) / 3);
                        object[] xValues = (object[])Array.CreateInstance(typeof(object), (args.Length - 1) / 3);
                        {
                            int pos = 0;
                            for (int i = 0; pos < args.Length - 1; i++)
                            {
                                leftPrecisions[i] = Convert.ToDouble(args[pos + 1], CommonUse.MyConfig.numberFormatInfo);
                                rightPrecisions[i] = Convert.ToDouble(args[pos + 2], CommonUse.MyConfig.numberFormatInfo);
                                double x = Convert.ToDouble(args[pos + 3], CommonUse.MyConfig.numberFormatInfo);
                                // A NaN or infinite x fails the call before MSeeker is
                                // reached.
                                if (double.IsNaN(x) || double.IsInfinity(x))
                                {
                                    return param.SendFail(FunctionName);
                                }
                                xValues[i] = x;
                                pos += 3;
                            }
                        }

                        // Grids and table go by reference into the lookup. A null result is
                        // reported as a failure named by FunctionName.
                        ret = MSeeker.CalcDzeta(ProviderFlag.Single, leftPrecisions, rightPrecisions, xValues, ref grids, ref table, 0);
                        if (ret != null)
                            return param.SendSuccess(ret);
                        else
                            return param.SendFail(FunctionName);
                    }

                // True when |a - b| <= tolerance, compared in single precision. Example: Near(1,
                // 1.05, 0.1) gives 0.05 <= 0.1, so true.
                case "Near":
                    typeParam = TypeParam.TBool;
                    if (args.Length == 3)
                        return param.SendSuccess(Math.Abs(Convert.ToSingle(args[0], CommonUse.MyConfig.numberFormatInfo) - Convert.ToSingle(args[1], CommonUse.MyConfig.numberFormatInfo)) <= Convert.ToSingle(args[2], CommonUse.MyConfig.numberFormatInfo));
                    else
                        throw new SVException("Для данной функции допустимо ровно 3 аргумента: boolean Near(число1,число2, допустимая разница)");

                // Both arguments are narrowed to float before Math.Pow, so double inputs lose
                // precision first.
                case "Power":
                    typeParam = TypeParam.TSingle;
                    if (args.Length == 2)
                        return param.SendSuccess(Math.Pow(Convert.ToSingle(args[0], CommonUse.MyConfig.numberFormatInfo), Convert.ToSingle(args[1], CommonUse.MyConfig.numberFormatInfo)));
                    else
                        throw new SVException("Для данной функции допустимо ровно 2 аргумента: число1 в степени число2=Power(,число2)");

                case "Abs":
                    typeParam = TypeParam.TSingle;
                    if (args.Length == 1)
                        return param.SendSuccess(Math.Abs(Convert.ToSingle(args[0], CommonUse.MyConfig.numberFormatInfo)));
                    else
                        throw new SVException("Для данной функции допустимо ровно 1 аргумент: число1 по модулю=Abs(число1)");

                // All trigonometric cases take radians and go through float. Math.Acos and
                // Math.Asin return NaN for arguments outside [-1, 1].
                case "ArcTangens":
                    typeParam = TypeParam.TSingle;
                    if (args.Length == 1)
                        return param.SendSuccess(Math.Atan(Convert.ToSingle(args[0], CommonUse.MyConfig.numberFormatInfo)));
                    else
                        throw new SVException("Для данной функции допустимо ровно 1 аргумент: Арктангенс числа1=ArcTangens(число1)");

                case "ArcCosinus":
                    typeParam = TypeParam.TSingle;
                    if (args.Length == 1)
                        return param.SendSuccess(Math.Acos(Convert.ToSingle(args[0], CommonUse.MyConfig.numberFormatInfo)));
                    else
                        throw new SVException("Для данной функции допустимо ровно 1 аргумент: Арккосинус числа1=ArcCosinus(число1)");

                case "ArcSinus":
                    typeParam = TypeParam.TSingle;
                    if (args.Length == 1)
                        return param.SendSuccess(Math.Asin(Convert.ToSingle(args[0], CommonUse.MyConfig.numberFormatInfo)));
                    else
                        throw new SVException("Для данной функции допустимо ровно 1 аргумент: Арксинус числа1=ArcSinus(число1)");

                // args[1] becomes the format section of "{0:...}". Example: value 3.14159 with
                // "0.00" gives "3.14", using the configured number format. A brace in args[1]
                // makes String.Format throw FormatException.
                case "format-number":
                    typeParam = TypeParam.TString;
                    if (args.Length == 2)
                        return param.SendSuccess(String.Format(CommonUse.MyConfig.numberFormatInfo, "{0:" + args[1].ToString() + "}", args[0]));
                    else
                        throw new SVException("Для данной функции допустимо ровно 2 аргумента: формат число1 по правилу строка2=format-number(число1,строка2)");

                case "Tangens":
                    typeParam = TypeParam.TSingle;
                    if (args.Length == 1)
                        return param.SendSuccess(Math.Tan(Convert.ToSingle(args[0], CommonUse.MyConfig.numberFormatInfo)));
                    else
                        throw new SVException("Для данной функции допустимо ровно 1 аргумент: Тангенс числа1=Tangens(число1[рад])");

                case "Sinus":
                    typeParam = TypeParam.TSingle;
                    if (args.Length == 1)
                        return param.SendSuccess(Math.Sin(Convert.ToSingle(args[0], CommonUse.MyConfig.numberFormatInfo)));
                    else
                        throw new SVException("Для данной функции допустимо ровно 1 аргумент: Синус числа1=Sinus(число1[рад])");

                // Returns the 1-based position of the first smallest argument, because the strict
                // comparison keeps the earliest tie. Example: IndexMin(5, 2, 2) returns 2.
                case "IndexMin":
                    typeParam = TypeParam.TSingle;
                    if (args.Length >= 2)
                    {
                        int imin = args.GetLowerBound(0);
                        for (int i = imin + 1; i <= args.GetUpperBound(0); i++)
                            if (Convert.ToSingle(args[i], CommonUse.MyConfig.numberFormatInfo) < Convert.ToSingle(args[imin], CommonUse.MyConfig.numberFormatInfo)) imin = i;
                        return param.SendSuccess(imin + 1);
                    }
                    else
                        throw new SVException("Для данной функции допустимо не менее 2 аргументов: Индекс Минимального числа=IndexMin(число1,число2)");

                // Returns the 1-based position of the first largest argument. Example: IndexMax(1,
                // 9, 9) returns 2.
                case "IndexMax":
                    typeParam = TypeParam.TSingle;
                    if (args.Length >= 2)
                    {
                        int imax = args.GetLowerBound(0);
                        for (int i = imax + 1; i <= args.GetUpperBound(0); i++)
                            if (Convert.ToSingle(args[i], CommonUse.MyConfig.numberFormatInfo) > Convert.ToSingle(args[imax], CommonUse.MyConfig.numberFormatInfo)) imax = i;
                        return param.SendSuccess(imax + 1);
                    }
                    else
                        throw new SVException("Для данной функции допустимо не менее 2 аргументов: Индекс Максимального числа=IndexMax(число1,число2)");

                // args[0] is a 1-based index into the remaining arguments, valid from 1 to
                // args.Length - 1. Example: Item(2, a, b, c) returns b, which is args[2].
                case "Item":
                    typeParam = param.typeParam;
                    if (args.Length >= 2)
                    {
                        int index = Convert.ToInt32(args[args.GetLowerBound(0)]);
                        if (index < 1 || index > args.GetUpperBound(0))
                            throw new SVException(String.Format("Выход индекса за пределы массива: Член массива A[{0}]=Item(индекс,A[1],A[2],...,A[{1}])", index, args.GetUpperBound(0)));
                        return param.SendSuccess(args[index]);
                    }

                    else
                        throw new SVException("Для данной функции допустимо не менее 2 аргументов: Член массива A[] по индексу=Item(индекс,A[0],A[1]...)");

                default:
                    throw new SVException(" Неизвестная функция");
            }

            // Only D2IE reaches here, when the target parameter's evaluation did not succeed.
            return param.SendFail();
        }

        #endregion
    }

    /// <summary>
    /// Resolves a named variable for the XSLT context, reporting itself as global (neither local
    /// nor a parameter) with type Any.
    /// </summary>
    public class XPathExtensionVariable : IXsltContextVariable
    {
        string m_VarName;

        public XPathExtensionVariable(string VarName)
        {
            m_VarName = VarName;
        }


        #region IXsltContextVariable Members

        public object Evaluate(XsltContext xsltContext)
        {
            ParamForKmc currentParam = (ParamForKmc)((ComplectsHolder)xsltContext).currentListDic[m_VarName];
            return null;
        }

        public bool IsLocal
        {
            get { return false; }
        }

        public bool IsParam
        {
            get { return false; }
        }

        public XPathResultType VariableType
        {
            get { return XPathResultType.Any; }
        }

        #endregion


    }

    /// <summary>
    /// A serializable holder of restriction and result objects, a next link and two first-call
    /// flags. The setters only assign their field and never change the flags.
    /// </summary>
    [Serializable]
    public class CommonSet
    {
        public bool IsNotFirstCallRestrictions;
        public bool IsNotFirstCallResult;
        public Object Restrictions;
        public Object Result;
        public Object next;

        public void SetNext(object next)
        {
            this.next = next;
        }

        public void SetRest(object Restrictions)
        {
            this.Restrictions = Restrictions;
        }

        public void Set(object Result)
        {
            this.Result = Result;
        }
    }
}
