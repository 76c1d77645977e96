/*
 * Lets the user select or unselect segments, either all at once, as a chain, or by from/to bounds
 * on conditions chosen with checkboxes, by passing a parameter dictionary to
 * Chief.sVent.ApplyFilter_ and showing the count and number list it writes back. The constructor
 * builds parallel arrays of input controls, bound values and key names, then Subscribe binds each
 * input's text to a ParamForKmc so bounds are read from pfk at apply time. Every button routes
 * into the single btApplyFilter(Action). Closing only hides the form, so one instance is reshown
 * through ShowFilter.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using ZENNEFEN;
using ZENNEFEN.DataSets;

namespace PRESENTATION
{
    public partial class Filter : Form
    {
        /// <summary>
        /// Keys indexed in step with sn and pfk: checkbox cb[i] owns slots 2*i and 2*i+1, e.g.
        /// cbFar (i=2) owns Farfrom and Farto; the empty strings sit at slots whose sn entry is
        /// null and are never read.
        /// </summary>
        private string[] namesForSelected = new string[] { "Qfrom", "Qto", "QtoQfrom", "QtoQto", "Farfrom", "Farto", "FixedCutOut", "", "KnotContainText", "" };                   //для вставки в коллекцию строки параметра


        /// <summary>
        /// pfk[k] holds the bound value of sn[k], and is null where sn[k] is null.
        /// </summary>
        private ParamForKmc[] pfk;                                  //элементы с данными о параметрах           
        private CheckBox[] cb;                                      //нужные контролы
        private RadioButton[] rb;                                   //нужные контролы
        private SomeNumeric[] sn;

        /// <summary>
        /// Last edited text box, handed to the binder as the changed control.
        /// </summary>
        Control lastModified;
        public Filter()
        {
            InitializeComponent();

            // Slot order must match namesForSelected and sn, since all three are indexed by the
            // same 2*i+j.
            pfk = new ParamForKmc[] { new ParamForKmc(snQfrom), new ParamForKmc(snQto), 
                                     new ParamForKmc(snQtoQfrom),new ParamForKmc(snQtoQto),
                                     new ParamForKmc(snFarfrom),new ParamForKmc(snFarto),
                                    new ParamForKmc(snFixedCutOut),null,new ParamForKmc(snKnotContainText),null };

            sn = new SomeNumeric[] { snQfrom,snQto,
                                     snQtoQfrom,snQtoQto,
                                     snFarfrom,snFarto,
                                     snFixedCutOut,null,snKnotContainText,null };
            // This order defines i in 2*i+j; adding a checkbox needs two matching slots in each of
            // the other three arrays.
            cb = new CheckBox[] { cbQ, cbQtoQ, cbFar, cbFixedCutOut, cbKnotContainText };

            rb = new RadioButton[] { rbSelect, rbUnselect };


            // Subscribe walks sn and pfk, so it must run after both arrays are built.
            this.Closing += new System.ComponentModel.CancelEventHandler(Form_Cancel);
            Subscribe();
        }

        /// <summary>
        /// Показать фильтр
        /// </summary>
        public void ShowFilter()
        {
            Chief.sVent.VNumerize(true);
            this.Show();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.Hide();
        }


        protected void Form_Cancel(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps the form alive so ShowFilter can show the same instance
            // again.
            e.Cancel = true;
            this.Hide();
        }



        private SvoyBinder svoyBinder;

        /// <summary>
        /// заставляет реагировать SomeNumeric'a и текущий выбраный объект на изменение
        /// </summary>
        private void Subscribe()
        {
            svoyBinder = new SvoyBinder();

            for (int i = sn.GetLowerBound(0); i <= sn.GetUpperBound(0); i++)
            {
                if (sn[i] != null)
                {
                    // Binds the inner control's Text to SValue, so pfk[i].Value follows what the
                    // user types.
                    svoyBinder.BindControlToBObject(sn[i].NumericControl, "Text", pfk[i], "SValue");
                    sn[i].NumericControl.TextChanged += new EventHandler(num_TextChanged);
                }
            }
            // The callback is named by string here, so renaming CurrentChanged needs this string
            // changed too.
            CtrlUser.Instance.AddSubscriber(this, "CurrentChanged", "currentChanged");      //слушаем изменение текущего выбранного объекта
        }



        /// <summary>
        /// если участок - поставить его данные
        /// иначе затереть данные, что-то не то...
        /// Коллбэк
        /// </summary>
        public void CurrentChanged(object o)
        {
            Segment s = o as Segment;

            if (s == null)
            {
                lbQQ.Text = "";
                lbFar.Text = "";
                return;
            }
            // Percentage of the segment's q against backPath.backTwoBind.q, padded to width 3; q=2
            // against 8 gives 25, shown as "( 25)".
            lbQQ.Text = string.Format("({0,3:##})",s.q*100f / s.backPath.backTwoBind.q );
            lbFar.Text = string.Format("({0})", s.VNumber);
        }

        private void num_TextChanged(object sender, EventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null) return;
            lastModified = textBox;
            // Pushes the edit through the binder so the matching pfk entry is updated before any
            // apply.
            svoyBinder.RaiseControlChg(lastModified, "Text");

        }


        /// <summary>
        /// Применить фильтр, нажата кнопка выполнить
        /// </summary>
        private void btApplyFilter(object sender, EventArgs e)
        {
            btApplyFilter(Action.Choose);
        }

        private void btApplyFilter(Action action)
        {

            // Serves as both input and output: ApplyFilter_ receives it by ref and the results are
            // read back from ApplyCount and NumberList.
            ListDictionary param = new ListDictionary();

            switch (action)
            {
                // Bulk actions force the radio button so the Select key below matches the button
                // pressed.
                case Action.SelectAll:

                    param["All"] = true;
                    rbSelect.Checked = true;
                    break;
                case Action.UnselectAll:

                    param["All"] = true;
                    rbUnselect.Checked = true;
                    break;
                case Action.Choose:

                    param["All"] = false;
                    break;
                case Action.SelectChain:
                    param["All"] = false;
                    param["Chain"] = true;
                    rbSelect.Checked = true;
                    break;
            }
            // With Choose the radios keep the user's state, and the designer checks neither, so
            // the command aborts until one is picked.
            if (rbSelect.Checked) param["Select"] = true;
            else if (rbUnselect.Checked) param["Select"] = false;
            else
            {
                CtrlUser.Instance.RaiseStatusMessageOccur("Требуется выбрать команду: выделить или снять выделение");
                return;
            }

            // Defaults so the reads after ApplyFilter_ always find these keys; ApplyCount is a
            // boxed int, which the (int) cast below expects.
            param["ApplyCount"] = 0;
            param["NumberList"] = "";

            if (action == Action.Choose)
            {
                bool anyChecked = false;
                // For each checked condition both slots are read; null slots are skipped, and a
                // null or empty value leaves its key out, so one bound can be given alone.
                for (int i = cb.GetLowerBound(0); i <= cb.GetUpperBound(0); i++)
                {
                    if (cb[i].Checked)
                    {
                        anyChecked = true;
                        for (int j = 0; j <= 1; j++)
                            try
                            {
                                if (sn[2 * i + j] == null) continue;
                                if ((pfk[2 * i + j].Value != null) && (pfk[2 * i + j].Value).ToString() != "")
                                {
                                    // Converts by the control's declared type; text such as "abc"
                                    // in a float field throws FormatException, caught below.
                                    switch (sn[2 * i + j].numericType)
                                    {
                                        case NumericType.NumericUint:
                                            param[namesForSelected[2 * i + j]] = Convert.ToInt32(pfk[2 * i + j].Value);
                                            break;
                                        case NumericType.NumericFloat:
                                            param[namesForSelected[2 * i + j]] = Convert.ToSingle(pfk[2 * i + j].Value);
                                            break;
                                        case NumericType.NumericStr:
                                            param[namesForSelected[2 * i + j]] = Convert.ToString(pfk[2 * i + j].Value);
                                            break;
                                    }
                                }
                            }
                            catch (FormatException)
                            {
                                // Names the condition's label and the raw text, and stops before
                                // anything is sent to ApplyFilter_.
                                CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Не распознается значение '{1}' для <{0}>",
                                                               cb[i].Text, sn[2 * i + j].NumericControlText));
                                return;
                            }
                    }
                }
                // Choose without any checked condition is refused rather than sent with no bounds.
                if (anyChecked == false)
                {
                    CtrlUser.Instance.RaiseStatusMessageOccur("Команда не выполнена.Требуется выбрать выбрать условия фильтра...");
                    return;
                }
                // AddToSelection is only sent for Choose; the bulk and chain actions never set it.
                if (cbAdd.Checked) param["AddToSelection"] = true;
                else param["AddToSelection"] = false;
            }

            Chief.sVent.ApplyFilter_(ref param);
            // A nonzero count shows the count and reports the segment numbers through the status
            // message.
            if ((int)((param)["ApplyCount"]) != 0)
            {
                lbResultCount.Text = "Найдено участков: " + (param)["ApplyCount"].ToString();
                CtrlUser.Instance.RaiseStatusMessageOccur("В результате работы фильтра найдены участки с номерами: " + (param)["NumberList"].ToString());
                return;
            }
            lbResultCount.Text = "Не найдено участков";

            return;


        }

        /// <summary>
        /// Selects which keys btApplyFilter sets and which radio button it forces.
        /// </summary>
        private enum Action { SelectAll, UnselectAll, SelectChain, Choose };

        private void btUnselectAll_Click(object sender, EventArgs e)
        {
            btApplyFilter(Action.UnselectAll);
        }

        private void btSelectAll_Click(object sender, EventArgs e)
        {
            btApplyFilter(Action.SelectAll);
        }

        private void btSelectChain_Click(object sender, EventArgs e)
        {
            btApplyFilter(Action.SelectChain);
        }

        /// <summary>
        /// snFixedCutOut is hidden, so this checkbox writes "1" or "0" into it, which the binding
        /// carries to pfk[6] and the FixedCutOut key; though cbKnotContainText also raises this
        /// handler, only cbFixedCutOut's state is read.
        /// </summary>
        private void cbFixedCutOut_CheckedChanged(object sender, EventArgs e)
        {
            if (cbFixedCutOut.Checked)
            {
                snFixedCutOut.NumericControl.Text = "1";
            }
            else
            {
                snFixedCutOut.NumericControl.Text = "0";
            }
        }


    }


}
