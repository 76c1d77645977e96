using System; using System.Collections.Generic; using System.Text;

using System.Reflection;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using System.Windows.Forms;

using Microsoft.VisualBasic;

namespace CommonUse
{
    public class AcadLink
    {
        /// <summary>
        /// Shared instance; every member shown here is static, so it holds no state.
        /// </summary>
        public static readonly AcadLink AcadLinkSingleton = new AcadLink();

        [DllImport("USER32.DLL")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        //将指定的窗口设置到前台，并且激活该窗口。键盘输入转向该窗口，并为用户改各种可视的记号。
        //系统给创建前台窗口的线程分配的权限稍高于其他线程。
        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        
        //设置将键盘焦点置于某个组合控件的编辑框。
        [DllImport("USER32.DLL")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// 鼠标输入多边形线段（01.2009）
        /// </summary>
        /// <param name="hwnd">Подключенный к Acad'у hwnd через FindWindow</param>
        /// <param name="Mashtab">Масштаб для длин/площадей. [mm]=>[m]</param>
        /// <param name="what">Area/Distance</param>
        /// <returns>Вычисленные значения [моя_единица_измерения]</returns>
        /// <remarks>
        /// Если err=InvalidCastException, то может быть не выбраны все точки:
        ///  Success.
        ///  Continue prompting for distances.
        ///     Продолжить ввод дополнительных точек.
        ///  No previous distance selected.
        ///  Cancel the GetDistance method.
        ///     Закрыть ранее введенный контур.
        /// </remarks>
        public static double Acad_getDistOrArea(IntPtr hwnd, double Mashtab,string what)
        {
            double dist = 0;
            double vX, vY, vZ, v;
            Boolean b_activeAutocad=false;
            try
            {                 
                // Запускаем Автокад
                object objAcad = Interaction.GetObject(null, "AutoCAD.Application");
               
                // The ProgID type lets the raw COM object be wrapped and then read through
                // reflection, so no AutoCAD interop assembly is referenced at build time.
                Type t = Type.GetTypeFromProgID("AutoCAD.Application");
                object objTyped = Marshal.CreateWrapperOfType(objAcad, t);
                   
                PropertyInfo nameProperty = t.GetProperty("Name");
                object appName = nameProperty.GetValue(objTyped, null);
                // AppActivate takes a window title, so the application's Name property is used to
                // bring AutoCAD forward before points are picked.
                Interaction.AppActivate(appName.ToString());

                PropertyInfo activeDocumentProperty = t.GetProperty("ActiveDocument");

                object activeDocument = activeDocumentProperty.GetValue(objTyped, null);
                // Once this is set, a later failure is reported as AutoCAD being busy with a
                // command rather than with the exception text.
                b_activeAutocad = true;

                PropertyInfo utilityProperty = activeDocument.GetType().GetProperty("Utility");
                object utility = utilityProperty.GetValue(activeDocument, null);
                MethodInfo getPoint = utility.GetType().GetMethod("GetPoint");

                // POINTS becomes the flat X,Y vertex list passed to AddLightWeightPolyline for the
                // area; Z is dropped.
                double[] POINTS = new double[3];
                int lastY = 1;
                dist = 0;
                try
                {
                    object[] val = { POINTS, "!!!!!!!!Первая точка(First point): " };
                    double[] result;
                    //результат метода -> пересчет -> проверка
                    while (FSingle.F1EqualF2(
                        (result = ((double[])getPoint.Invoke(utility, val)))[0], 
                        0.0) &&
                        FSingle.F1EqualF2(
                            result[1],
                        0.0))
                    {
                        // A first pick at (0,0) within tolerance is taken as a failed pick and
                        // asked for again, so a real point at the origin cannot be chosen.
                        val = new object[] { POINTS, "Вероятно, выбор точки не сработал, повторите еще раз первую точку:" };
                    }
                    //в массив записали
                    POINTS[0] = result[0]; POINTS[1] = result[1];
                    //в вычислительные переменные
                    vX = result[0]; 
                    vY = result[1]; 
                    vZ = result[2];
                    lastY = 1;
                    // After the first point POINTS holds two values, X at index 0 and Y at index
                    // 1.
                    Array.Resize<double>(ref POINTS, lastY + 1);
                    //повтор запроса на новую точку
                    val = new object[] { result, "Следующая точка(Next point): " };
                    // Passing the previous point makes AutoCAD draw a rubber-band line from it;
                    // cancelling throws, and the empty catch below ends input with the points
                    // collected so far.
                    object obj = getPoint.Invoke(utility, val);
                    while (obj != null)
                    {
                        double[] res = (double[])obj;
                        //в массив записали точки
                        lastY += 2;
                        // Each new point adds two values, so lastY is always the index of the last Y:
                        // 1, 3, 5, and so on.
                        Array.Resize<double>(ref POINTS, lastY + 1);
                        POINTS[lastY - 1] = res[0]; 
                        POINTS[lastY] = res[1];
                        
                    //перерасчет. длин отрезков в <b_seg> и суммарной longs
                        //X координаты
                        v = vX - res[0];
                        v *= v;
                        //Y координаты
                        vY = vY - res[1];
                        vY *= vY;
                        //Z координаты
                        vZ = vZ - res[2];
                        vZ *= vZ;
                        //вычисление длины (корень квадратный из суммы квадратов координат с переводом из мм в единицы измерения)
                        double seg = Mashtab * Math.Sqrt(v + vY + vZ);
                        // A segment of zero length is still added, and the repeated point is
                        // already stored, before the loop stops.
                        dist += seg;
                        //Форма закрывается кнопкой Esc или двойным кликом левой кнопки мыши。
                        if (seg == 0)
                            break;
                        vX = res[0]; 
                        vY = res[1]; 
                        vZ = res[2];
                        //Повторный запрос на новую точку
                        obj = null;
                        obj = getPoint.Invoke(utility, new object[] { 
                            res, 
                            "Следующая точка(Next point): " });
                    }
                }
                catch
                {
                }

                // For "Area" the summed distance is discarded and a closed lightweight polyline is
                // built in model space from the picked points, then measured.
                if (what == "Area")
                {
                    /*Пространство ModelSpace Автокада.*/
                    PropertyInfo modelSpaceProperty = activeDocument.GetType().GetProperty("ModelSpace"); 
                    var modelSpace = modelSpaceProperty.GetValue(activeDocument, null);
                    MethodInfo addPolyline = modelSpace.GetType().GetMethod("AddLightWeightPolyline");
                    object[] par = new object[] {POINTS};
                    var polyline = addPolyline.Invoke(modelSpace, par);
                    
                    //Устанавливает или определяет, является ли полилиния закрытой.
                    PropertyInfo closedProperty = polyline.GetType().GetProperty("Closed");
                    // Closing the polyline adds the edge from the last point back to the first, so
                    // the area covers the whole contour.
                    closedProperty.SetValue(polyline, true, null);
                    
                    MethodInfo update = polyline.GetType().GetMethod("Update");
                    update.Invoke(polyline, null);
                    
                    PropertyInfo areaProperty = polyline.GetType().GetProperty("Area");

                    object area = areaProperty.GetValue(polyline, null);
                    
                    //Возвращает площадь свойства
                    dist = Math.Pow(Mashtab, 2) * Convert.ToDouble(area);
                }
           
                // Focus goes back to the calling window on success; after an error only the
                // message box is shown.
                SetForegroundWindow(hwnd);
            }
            catch (Exception ex)
            {
                string msg = String.Format(
                    "Автокад не отзывается: {0}",
                    !b_activeAutocad?
                    ex.Message:
                    "возможно, активна какая-то команда.\n" +
                    " Переключитесь в Автокад и нажмите Esc (несколько раз),\n" +
                    " потом переключитесь в СИНС и попробуйте снова."
                    );
                string capt = "Предупреждение";
                MessageBoxButtons button = MessageBoxButtons.OK;
                MessageBox.Show(msg, capt, button);
            }
            // Returns 0 if AutoCAD could not be reached before any segment was measured.
            return dist;
        }
    }
}
