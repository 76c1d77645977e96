/*
 * Defines three knot kinds: Grade, a Twist; Turn, a BaseTwist; and Shiber, a Turn. Each joins a
 * back section (backTwoBind, reached through backPath) to a forward section (paths[1] and its
 * forthTwoBind). TransformTwist picks a replacement knot from whether the two direction entries
 * differ and whether the two section numbers differ: differing directions with differing numbers
 * always give a Twist, and each class returns null for its own combination. Turn and Shiber
 * compute local loss in dzetaShot from coefficients fetched through the knots holder, and
 * Turn.Balance runs that step before recursing forward. Grade and Shiber write an XML attribute Q
 * and AutoLISP insertion text to a StreamWriter, and Shiber also draws a marker on a Graphics.
 */
using System;
using System.Collections.Generic;
using CommonUse;
using System.Collections.Specialized;
using System.Xml;
using ZENNEFEN.DataSets;

namespace ZENNEFEN {
  /// <summary>
  /// Винт
  /// </summary>
  [global::System.Serializable]
  public class Grade : Twist {

    protected override bool IsAllowIncrease {
      get {
        return true;
      }
    }

    /// <summary>
    /// The four cases give: differing directions and numbers, a Twist; differing directions with
    /// equal numbers, a Turn; equal directions and equal numbers, a Shiber; equal directions with
    /// differing numbers, null, the case a Grade occupies.
    /// </summary>
    protected override IConnect TransformTwist(Dir3D[] dirs3D) {
      if (dirs3D[0] != dirs3D[1]) {
        if (backTwoBind.number != forthTwoBind.number) { // винт в смещении
          return new Twist();
        } else { // Поворот с левым вращением в спец. исполнении
          return new Turn();
        }
      } else { // dirs3D[0] == dirs3D[1]
        if (backTwoBind.number != forthTwoBind.number) { 
          return null;
        } else { // шибер в спец. исполнении
          return new Shiber();
        }
      }
    }

    public Grade(XmlTextReader xmlReader, string knotconvention)
      : base(xmlReader, knotconvention) {
    }

    public Grade() {
    }
    
    public override Object knotConvention() {
      return "Grade";
    }
    #region переделка forthMK, backMK

    /// <summary>
    /// Uses the forward path's forthMK, falling back to this grade when that path reports none.
    /// </summary>
    public override Knot forthMK {
      get {
        Knot retVal = pathP.forthMK;
        return retVal == null ? this : retVal;
      }
    }

    public override Knot backMK {
      get {
        Knot retVal = backPath.backMK;
        return retVal == null ? this : retVal;
      }
    }

    /// <summary>
    /// The forward path fills the array first, so the array needs at least five slots; this grade
    /// takes slot 4 if it is still empty, otherwise slot 3 just before it.
    /// </summary>
    public override void forthMKInclude(ref System.Array elements) {
      pathP.forthMKInclude(ref elements);
      if (elements.GetValue(4) != null) {
        elements.SetValue(this, 3);
      } else {
        elements.SetValue(this, 4);
      }
    }

    /// <summary>
    /// Mirrors forthMKInclude at the low end: the back path fills first, then this grade takes slot
    /// 0, or slot 1 if slot 0 is already set.
    /// </summary>
    public override void backMKInclude(ref System.Array elements) {
      backPath.backMKInclude(ref elements);
      if (elements.GetValue(0) != null) {
        elements.SetValue(this, 1);
      } else {
        elements.SetValue(this, 0);
      }
    }

    /// <summary>
    /// Alias for paths[1], the forward path that forthMK and forthMKInclude delegate to.
    /// </summary>
    protected IConnect pathP {
      get {
        return paths[1];
      }
      set {
        paths[1] = value;
      }
    }

    #endregion

    /// <summary>
    /// Sets dg to a getter delegate and returns true for a known name. "TurnIsG" is refused here
    /// even if a base class would answer it. For an unknown name, dg is replaced by
    /// GetAllowedParameters and false is returned, so the caller can show the list of names.
    /// </summary>
    public override bool GetParam(string name, out Object dg) {
      switch (name) {
        case "TurnIsG":
          dg = new dgGetParam(GetAllowedParameters);
          return false;
        case "DBHstringForth":
          dg = new dgGetParam(GetDBHForth);
          return true;
        default:
          if (!base.GetParam(name, out dg)) {
            dg = new dgGetParam(GetAllowedParameters);
            return false;
          } else {
            return true;
          }
      }
    }

    /// <summary>
    /// Formats the forward section's size with a leading space: a circle of D 250 gives " 250",
    /// since the " #" format rounds to a whole number; a rectangle of B 400 and H 200 gives "
    /// 400x200".
    /// </summary>
    public virtual object GetDBHForth() {
      if (forthTwoBind.cutOut.isCircle)
        return forthTwoBind.cutOut.D.ToString(" #");
      else
        return
          string.Format(" {0}x{1}", forthTwoBind.cutOut.B, forthTwoBind.cutOut.H);
    }


    /// <summary>
    /// Lines of the form name:description are joined with newlines, with this class's entries
    /// placed ahead of the base list.
    /// </summary>
    public override Object GetAllowedParameters() {
      return
        "TurnIsG:исключен для данного узла!" +
          "\n" +
        "DBHstringForth:" +
          "строковое значение сечения присоединенного воздуховода в формате D или BxH" +
          "\n" +
        base.GetAllowedParameters();
    }

    // 24.12.2011 вывод доп. свойствами attr лини
    public override void OutLSPElementAx0(object p) {
      // The base output runs before the StreamWriter check, so it also runs when p has another
      // type.
      _OutLSPElementAx0(p);
      // No transition block is written when both sections have equal area by FSingle.F1EqualF2 and
      // the same shape, circular or not.
      if (FSingle.F1EqualF2(forthTwoBind.cutOut.Area, backTwoBind.cutOut.Area) &&
          forthTwoBind.cutOut.isCircle == backTwoBind.cutOut.isCircle) return;
      double alfaRing = 0;
      System.IO.StreamWriter sw = p as System.IO.StreamWriter;
      string
        blockName = "kd_", lsp;
      if (sw != null) {
        try {
          #region осовка к которой вращать на кольце
          TwoBindPointElement[] backNeighbours;
          backTwoBind.GetBackNeighbourhood(out backNeighbours);
          if (backNeighbours.Length > 0) {
            // Slots 0 and 1 are left for the two axes of a candidate plane, slots 2 to n+1 take
            // the n back neighbours' directions, and the last slot takes the back section's own
            // direction.
            Dir3D[] arrDir3Ds = new Dir3D[backNeighbours.Length + 2 + 1];
            for (int i = 2; i < arrDir3Ds.Length - 1; i++) {
              arrDir3Ds[i] = backNeighbours[i - 2].dir3D; // сосем соседей
            }
            arrDir3Ds[arrDir3Ds.Length - 1] = backTwoBind.dir3D;
            ListDictionary
              vectors = new ListDictionary();
            // ListDictionary enumerates in insertion order, so planes are tried as xy, xz, then
            // yz, and the first one wins.
            vectors.Add("xy_", new Dir3D[] { new Dir3D(PoluOs.pX), new Dir3D(PoluOs.pY) });
            vectors.Add("xz_", new Dir3D[] { new Dir3D(PoluOs.pX), new Dir3D(PoluOs.pZ) });
            vectors.Add("yz_", new Dir3D[] { new Dir3D(PoluOs.pY), new Dir3D(PoluOs.pZ) });
            String[] keys = new String[vectors.Keys.Count];
            vectors.Keys.CopyTo(keys, 0);
            Object[] values = new Object[vectors.Keys.Count];
            vectors.Values.CopyTo(values, 0);
            string planeName = "";
            for (int i = 0; i < keys.Length; i++) {
              for (int j = 0; j < ((Dir3D[])values[i]).Length; j++) {
                arrDir3Ds[j] = ((Dir3D[])values[i])[j];
              }
              // The first plane whose two axes are coplanar with every neighbour and the back
              // direction names the block. If none matches, planeName stays empty and the name is
              // "kd_" plus the axis suffix.
              if (Direction.Complanar(arrDir3Ds)) {
                planeName = keys[i];
                break;
              }
            }
            blockName += planeName;
            #endregion
            // The angle starts at 0 when the section narrows forward in an inflate system or
            // widens forward in a suck system; every other case, including equal areas with
            // different shapes, starts at π.
            if ((SVent.selectedSystemType == SystemType.InflateSystem
              && forthTwoBind.cutOut.Area < backTwoBind.cutOut.Area) ||
            (SVent.selectedSystemType == SystemType.SuckSystem &&
            forthTwoBind.cutOut.Area > backTwoBind.cutOut.Area))
              alfaRing = 0;
            else
              alfaRing = Math.PI;
            // Negative axis directions reuse the positive block and add π. For example, an inflate
            // system narrowing along nX in the xy plane gives "kd_xy_pX" at π. Widening along nX
            // gives π+π = 2π, a full turn.
            switch (backTwoBind.dir3D.poluOs) {
              case PoluOs.nX:
                blockName += "pX";
                alfaRing += Math.PI;
                break;
              case PoluOs.pX:
                blockName += "pX";
                break;
              case PoluOs.nY:
                blockName += "pY";
                alfaRing += Math.PI;
                break;
              case PoluOs.pY:
                blockName += "pY";
                break;
              case PoluOs.nZ:
                blockName += "pZ";
                alfaRing += Math.PI;
                break;
              case PoluOs.pZ:
                blockName += "pZ";
                break;
            }
            // Inserts the block at FinVertex with z 0, scale sv-Gauge on all three axes and
            // rotation alfaRing, then moves it to layer sv-airway-s for suck systems or
            // sv-airway-i otherwise.
            lsp = String.Format(PRESENTATION.Chief.numberFormatInfo,
                "(ru-block-insert-obj \"{0}\" (append FinVertex '(0)) sv-Gauge sv-Gauge sv-Gauge {1}) (vlax-put-property (vlax-ename->vla-object (entlast)) 'Layer \"sv-airway-{2}\")",
                blockName, alfaRing, SVent.selectedSystemType == SystemType.SuckSystem ? "s" : "i");
            sw.Write(lsp);
            // Appends this knot's edata() list to the entity just inserted, which entlast returns
            // because it is the latest object.
            lsp = @"  (setq lw (entget (entlast)))" + String.Format(PRESENTATION.Chief.numberFormatInfo,
              "(entmod (append lw {0}))", edata());
            sw.Write(lsp);
          }
        } catch (Exception ex) {
          // Any exception while building or writing is reported as a status message with the back
          // section number and is not rethrown, so the rest of the script keeps being written.
          CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Ошибка при выводе в сценарий AutoCAD узла спереди участка {0}.{1}: {2}",
            backTwoBind.number, backTwoBind.subNumber(), ex.Message));
        }
      } else {
        // Only a non-StreamWriter argument reaches this throw.
        throw new ExProgrammer("Должен быть передан StreamWriter");
      }
    }

    /// <summary>
    /// Q is taken from the back section and written with the program's shared number format, so the
    /// decimal separator does not follow the machine culture.
    /// </summary>
    protected override void OutSpecificXML(XmlWriter xmlWriter) {
      xmlWriter.WriteAttributeString(
        "Q", backTwoBind.q.ToString(PRESENTATION.Chief.numberFormatInfo));
    }
  }

  /// <summary>
  /// Отвод
  /// </summary>
  [global::System.Serializable]
  public class Turn : BaseTwist {

    /// <summary>
    /// Equal directions give a Grade when the numbers differ and a Shiber when they match.
    /// Differing directions give a Twist when the numbers differ, and null when they match, the
    /// case a Turn occupies.
    /// </summary>
    protected override IConnect TransformTwist(Dir3D[] dirs3D) {
      if (dirs3D[0] == dirs3D[1]) {
        if (backTwoBind.number != forthTwoBind.number) { // Грыжа
          return new Grade();
        } else { // Шибер в спец. исполнении
          return new Shiber();
        }
      } else { // dirs3D[0] != dirs3D[1]
        if (backTwoBind.number != forthTwoBind.number) { // Винт
          return new Twist();
        } else { // Отвод
          return null;
        }
      }
    }
    
    public Turn(XmlTextReader xmlReader, string knotconvention)
      : base(xmlReader, knotconvention) {
    }

    public Turn() {
    }

    public override void ReloadCutOutCombination(object p) {
    }

    public override Object knotConvention() {
      return "Turn";
    }

    /// <summary>
    /// A turn takes its sub-number from the back path, and isAffectNumber below reports that it
    /// does not alter numbering.
    /// </summary>
    public override UInt32 subNumber() {
      return backPath.subNumber();
    }

    /// <summary>
    /// Нельзя менять номер
    /// </summary>
    public override bool isAffectNumber {
      get {
        return false;
      }
    }

    /// <summary>
    /// The visitor sees this turn first. The walk then continues only one way, backward through
    /// backPath or forward through paths[1], and that path's result is returned.
    /// </summary>
    public override object DoUntilEndOfCutOut(bool Backward, string name, SVent.AffectElement2 dg, ref object p) {
      if (dg != null) dg(name, this, ref p);
      if (Backward) {
        return backPath.DoUntilEndOfCutOut(Backward, name, dg, ref p);
      } else {
        return paths[1].DoUntilEndOfCutOut(Backward, name, dg, ref p);
      }
    }

    public override ListDictionary dzetaShot(string KnotID, bool SetKnotID) {
      // Resets the Iteration counter on every call, including the early null return.
      Iteration = 0;
      #region простановка выбранного коэффициента
      // Knot ID "0" means no coefficient is chosen, so no dictionary is built and null is
      // returned.
      if (KnotID == "0") {
        return null;
      }
      #endregion
      ListDictionary retVal;
      // With the same knot ID, the existing Kmc dictionary is reused, so the Clear below empties
      // Kmc itself before it is refilled.
      if (this.KnotID != KnotID) {
        retVal = new ListDictionary();
      } else {
        retVal = Kmc;
      }
      retVal.Clear();
      // The holder fills the requested keys for this knot; Kmc drives the loss and the other keys
      // are carried along in the result.
      retVal = ((ComplectsHolder)PRESENTATION.Chief.Instance.knotsHolder).GetParams(retVal, this, KnotID, SetKnotID, 
        new string[] { "Kmc", "Subscript", "KnotPic", "Description", "Specification" }, "Knot");

      // A missing Kmc becomes NaN, which then carries through to z.
      float kmc = retVal["Kmc"] == null ? Single.NaN : Convert.ToSingle(retVal["Kmc"]);
      float z = Single.NaN;
      if (!Single.IsNaN(kmc)) {
        // For example, Kmc 0.5 and a forward sqrVrodiv2 of 40 give z = 20.
        z = kmc * paths[1].forthTwoBind.sqrVrodiv2;
      }
      // The loss is stored under the forward section object itself, alongside the string keys.
      retVal.Add(paths[1].forthTwoBind, z);
      // Builds a readable label: z 20 on section 3 with sub-number 1 gives "20.0(3.1)".
      retVal.Add("Z()", String.Format(MyConfig.numberFormatInfo, "{0}({1}.{2})", z.ToString("0.0", MyConfig.numberFormatInfo), paths[1].forthTwoBind.number,
        paths[1].forthTwoBind.subNumber()));
      // A NaN loss is reported to the user unless the DebugCalculation flag is set.
      if (!MyConfig.testStatusFlag(StatusFlagType.DebugCalculation) && Single.IsNaN(z))
        CtrlUser.Instance.RaiseStatusMessageOccur(string.Format(@"Не посчиталось потери на местные сопротивления отвода спереди участка {0}.{1}", backTwoBind.number, backTwoBind.subNumber()));
      return retVal;
    }

    /// <summary>
    /// The four size getters read the back section. Names outside them go to the base, and an
    /// unknown name yields the allowed list with false.
    /// </summary>
    public override bool GetParam(string name, out object dg) {
      switch (name) {
        case "Dekv":
          dg = new dgGetParam(GetDekv);
          return true;
        case "B":
          dg = new dgGetParam(GetB);
          return true;
        case "H":
          dg = new dgGetParam(GetH);
          return true;
        case "F":
          dg = new dgGetParam(GetF);
          return true;
        default:
          if (!base.GetParam(name, out dg)) {
            dg = new dgGetParam(GetAllowedParameters);
            return false;
          } else {
            return true;
          }
      }
    }

    public override Object GetAllowedParameters() {
      return
                "Dekv:[мм] эквивалентный диаметр сечения воздуховода" +
                  "\n" +
                "B:[мм] ширина (для прямоугольных) сечения воздуховода" +
                  "\n" +
                "H:[мм] высота (для прямоугольных) сечения воздуховода" +
                  "\n" +
                "F:[м2] площадь сечения воздуховода" +
                  "\n" +
                base.GetAllowedParameters();
    }

    public virtual object GetF() {
      return backTwoBind.cutOut.Area;
    }

    public virtual object GetDekv() {
      return backTwoBind.cutOut.Dg();
    }

    public virtual object GetB() {
      // Asking B or H of a circular section throws ExCalculation unless DebugUniversal is set;
      // then the stored B or H is returned.
      if (backTwoBind.cutOut.isCircle && !MyConfig.testStatusFlag(StatusFlagType.DebugUniversal))
        throw new ExCalculation("Запрос ширины B у круглого воздуховода");
      return backTwoBind.cutOut.B;
    }

    public virtual object GetH() {
      if (backTwoBind.cutOut.isCircle && !MyConfig.testStatusFlag(StatusFlagType.DebugUniversal))
        throw new ExCalculation("Запрос высоты H у круглого воздуховода");
      return backTwoBind.cutOut.H;
    }

    /// <summary>
    /// Returns true only when both losses are numbers and balancing the forward path reported true.
    /// When the back or forward loss is NaN, guiltyKnot is reset to the back section and false is
    /// returned.
    /// </summary>
    public override bool Balance(int pass, bool MostFraught, ref GuiltyKnot guiltyKnot) {
      // ищем наибольшую нагрузку на отвод
      bool worstElementFound = true;

      // предварительный шаг метода расчета потерь
      this.dzetaShot();

      // Both losses come from the dzetaShot call just made; either one being NaN blocks the
      // recursion.
      if (!float.IsNaN(getZ(backTwoBind)) && !float.IsNaN(getZ(paths[1].forthTwoBind))) {
        worstElementFound = false;
        // Counts this turn in guiltyKnot before the forward path adds its own steps.
        guiltyKnot = guiltyKnot.incCount();
        bool somethingAdded = false;
        if (paths[1].Balance(pass, MostFraught, ref guiltyKnot) != false) {
          somethingAdded = true;
        }
        if (somethingAdded) { return true; }
      }
      if (worstElementFound) {
        guiltyKnot = guiltyKnot.fresh(backTwoBind);
      }
      return false;
    }

    public override void OutLSPElementAx0(Object p) {
    }

    public override void OutLSPElementPlan0(object p) {
      ListDictionary ld = p as ListDictionary;

      object srLSP = ld["srLSP"];
      object ZFloors = ld["ZFloors"];
    }
  }

  /// <summary>
  /// Шибер
  /// </summary>
  [global::System.Serializable]
  public class Shiber : Turn {

    /// <summary>
    /// Shares Grade's mapping for differing directions. With equal directions, equal numbers return
    /// null, the case a Shiber occupies, and differing numbers give a Grade.
    /// </summary>
    protected override IConnect TransformTwist(Dir3D[] dirs3D) {
      if (dirs3D[0] != dirs3D[1]) {
        if (backTwoBind.number != forthTwoBind.number) { // винт в смещении
          return new Twist();
        } else { // Отвод с левым вращением в спец. исполнении
          return new Turn();
        }
      } else { // dirs3D[0] == dirs3D[1]
        if (backTwoBind.number == forthTwoBind.number) {
          return null;
        } else {
          return new Grade();
        }
      }
    }

    public Shiber(XmlTextReader xmlReader, string knotconvention)
      : base(xmlReader, knotconvention) {
    }

    public Shiber() {
    }

    public override Object knotConvention() {
      return "Shiber";
    }
    #region переделка forthMK, backMK

    /// <summary>
    /// Same pattern as Grade's forthMK: paths[1] supplies the element, with this shiber as the
    /// fallback.
    /// </summary>
    public override Knot forthMK {
      get {
        Knot retVal = paths[1].forthMK;
        return retVal == null ? this : retVal;
      }
    }

    public override Knot backMK {
      get {
        Knot retVal = backPath.backMK;
        return retVal == null ? this : retVal;
      }
    }

    /// <summary>
    /// Same slot rule as Grade: slot 4 when free, otherwise slot 3, after paths[1] has filled the
    /// array.
    /// </summary>
    public override void forthMKInclude(ref System.Array elements) {
      paths[1].forthMKInclude(ref elements);
      if (elements.GetValue(4) != null) {
        elements.SetValue(this, 3);
      } else {
        elements.SetValue(this, 4);
      }
    }

    public override void backMKInclude(ref System.Array elements) {
      backPath.backMKInclude(ref elements);
      if (elements.GetValue(0) != null) {
        elements.SetValue(this, 1);
      } else {
        elements.SetValue(this, 0);
      }
    }

    #endregion

    /// <summary>
    /// Follows Turn.dzetaShot for the ID "0" check, the Kmc reuse and the Clear, and adds regulator
    /// handling and a direct Z fallback.
    /// </summary>
    public override ListDictionary dzetaShot(string KnotID, bool SetKnotID) {
      Iteration = 0;
      #region простановка выбранного коэффициента
      if (KnotID == "0") {
        return null;
      }
      #endregion
      ListDictionary retVal;
      if (this.KnotID != KnotID) {
        retVal = new ListDictionary();
      } else {
        retVal = Kmc;
      }
      retVal.Clear();
      // 21.04.2011 при каждом расчете обнициализация Regulation
      if (MyConfig.testStatusFlag(StatusFlagType.DebugInterface))
        if (this["RegulatorName"] != null)
          this[this["RegulatorName"].ToString()] = null;
      // Under DebugInterface, the property named by RegulatorName has just been cleared, so a
      // regulator value from an earlier run is dropped before new values are requested.
      retVal = ((ComplectsHolder)PRESENTATION.Chief.Instance.knotsHolder).GetParams(retVal, this, KnotID, SetKnotID, 
        new string[] { "Regulator", "Kmc|Z", "Vz", "Subscript", "KnotPic", "Description", "Specification" }, "Knot");
      if (MyConfig.testStatusFlag(StatusFlagType.DebugInterface)) { // 21.04.2011 20 апр.
        try {
          // A Regulator value "name|value" sets RegulatorName to name and this[name] to value. The
          // second part always exists once a '|' was found.
          if (retVal.Contains("Regulator") && retVal["Regulator"].ToString().IndexOf("|") != -1) {
            string[] regulation = retVal["Regulator"].ToString().Split('|');
            this["RegulatorName"] = regulation[0];
            this[regulation[0]] = regulation[1];
          }
        } catch {
          // A failure while splitting or storing the regulator is reported only as a status
          // message; loss calculation still continues.
          CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Регулировка узла спереди участка {0}.{1} не получилась.", 
            backTwoBind.number, backTwoBind.subNumber()));
        }
      }
      // новая редакция 23.03.2011
      float z = Single.NaN;
      // Kmc takes priority: it is scaled by the forward section's sqrVrodiv2 as in Turn. Otherwise
      // a Z entry is taken as the loss directly, and with neither, z stays NaN.
      if (retVal.Contains("Kmc")) {
        float kmc = Convert.ToSingle(retVal["Kmc"]);
        if (!Single.IsNaN(kmc)) {
          z = kmc * paths[1].forthTwoBind.sqrVrodiv2;
        }
      } else if (retVal.Contains("Z")) {
        z = Convert.ToSingle(retVal["Z"]);
      }
      // Same key, label and NaN report as Turn.dzetaShot, with a message naming this knot kind.
      retVal.Add(paths[1].forthTwoBind, z);
      retVal.Add("Z()", String.Format(MyConfig.numberFormatInfo, "{0}({1}.{2})", z.ToString("0.0", MyConfig.numberFormatInfo), paths[1].forthTwoBind.number,
        paths[1].forthTwoBind.subNumber()));
      if (!MyConfig.testStatusFlag(StatusFlagType.DebugCalculation) && Single.IsNaN(z))
        CtrlUser.Instance.RaiseStatusMessageOccur(string.Format(@"Не посчиталось потери на местные сопротивления дросселирующего устр-ва спереди участка {0}.{1}", backTwoBind.number, backTwoBind.subNumber()));      
      return retVal;
    }

    /// <summary>
    /// Drops "TurnIsG" and adds the Poteri and Regulator getters on top of Turn's size getters.
    /// </summary>
    public override bool GetParam(string name, out object dg) {
      switch (name) {
        case "TurnIsG":
          dg = new dgGetParam(GetAllowedParameters);
          return false;
        case "Poteri":
          dg = new dgGetParam(GetPoteri);
          return true;
        case "Regulator":
          dg = new dgGetParam(GetRegulator);
          return true;
        default:
          if (!base.GetParam(name, out dg)) {
            dg = new dgGetParam(GetAllowedParameters);
            return false;
          } else {
            return true;
          }
      }
    }

    public override object GetAllowedParameters() {
      return
        "TurnIsG:исключен для данного узла!" +
          "\n" +
        base.GetAllowedParameters();
    }

    // 24.12.2011 вывод доп. свойствами attr лини
    public override void OutLSPElementAx0(object p) {
      // Like Grade, the base output runs before the StreamWriter type check.
      _OutLSPElementAx0(p);
      System.IO.StreamWriter sw = p as System.IO.StreamWriter;

      if (sw != null) {
        string blockName = "Shiber";
        double alfaBlockInsert = 0;
        try {
          string lsp;
          // Every axis direction leaves the insertion angle at 0, so the block is inserted
          // unrotated.
          switch (backTwoBind.dir3D.poluOs) {
            case PoluOs.nX:
              alfaBlockInsert = 0;
              break;
            case PoluOs.pX:
              alfaBlockInsert = 0;
              break;
            case PoluOs.nY:
              alfaBlockInsert = 0;
              break;
            case PoluOs.pY:
              alfaBlockInsert = 0;
              break;
            case PoluOs.nZ:
              alfaBlockInsert = 0;
              break;
            case PoluOs.pZ:
              alfaBlockInsert = 0;
              break;
          }
          // Вставка, слой и атрибуты блока - под if: без FinVertex ничего не вставляется и
          // последний объект чертежа не меняется.
          lsp = String.Format(PRESENTATION.Chief.numberFormatInfo,
                "(if FinVertex (progn (ru-block-insert-obj \"{0}\" (append FinVertex '(0)) sv-Gauge sv-Gauge sv-Gauge {1}) (vlax-put-property (vlax-ename->vla-object (entlast)) 'Layer \"sv-airway-{2}\")))",
                blockName, alfaBlockInsert, SVent.selectedSystemType == SystemType.SuckSystem ? "s" : "i");
          // Unlike Grade's output, the block name is fixed and no area comparison or plane search
          // runs.
          sw.Write(lsp);
          lsp = @"  (if FinVertex (progn (setq lw (entget (entlast)))" + String.Format(PRESENTATION.Chief.numberFormatInfo,
            "(entmod (append lw {0}))))", edata());
          sw.Write(lsp);
        } catch (Exception ex) {
          CtrlUser.Instance.RaiseStatusMessageOccur(string.Format("Ошибка при выводе в сценарий AutoCAD узла спереди участка {0}.{1}: {2}",
            backTwoBind.number, backTwoBind.subNumber(), ex.Message));
        }
      } else {
        throw new ExProgrammer("Должен быть передан StreamWriter");
      }
    }

		/// <summary>
		/// Draws the knot along half the paint direction and, only for the first element of a back
		/// neighbourhood, adds a crossing stroke with a small circle at its outer end.
		/// </summary>
		public override void DrawInGroup(
			System.Drawing.Graphics graphics, ref PointF3D pointF3D,
			Dir3D paintDir3D, System.Drawing.Pen pen,
			ref ExtenceF fragmentExtence, bool isCurrent,
			int first, // 0 - undefined, 
				   // 1 - first element of BackNeigh,
				   // 2 - first element of Neigh
				   // 3 - alone in neighbourhood
			bool IsFragmentWindow) {
				AxonoVector av;
				PointF3D startPoint = pointF3D;
				// drawInGroup advances pointF3D past the drawn half step, and startPoint keeps the
				// position from before the call.
				Knot.drawInGroup(graphics, out av, ref pointF3D,
					paintDir3D.scaled(0.5F), pen, ref fragmentExtence,
					IsFragmentWindow);

				// Every other first value stops after the plain segment.
				if (first != 1) return;
					// отрисовка "жепки"
					av = new AxonoVector(pointF3D, startPoint);
					System.Drawing.PointF outerPoint, strokeEnd1, strokeEnd2;
					// The stroke is tilted 45 degrees from the segment.
					double alfa = Math.PI / 4;
					// Length 1 is used in the fragment window; elsewhere 12 is multiplied by
					// reverseScale.
					float length =
						IsFragmentWindow ?
							1 : // длина вех жепки
							SVent.reverseScale * 12;
					// For example, length 12 gives a circle of radius 4.
					float circleRadius = // размер кружочка в конце жепки
						length / 3;
					// Angle of the drawn segment, measured from outPoint toward inPoint in screen
					// coordinates.
					double lineAngle = Math.Atan2(
						av.inPoint.Y - av.outPoint.Y,
						av.inPoint.X - av.outPoint.X);
					// The first stroke end lies at the segment angle minus 45 degrees from
					// outPoint.
					strokeEnd1 = new System.Drawing.PointF(
						av.outPoint.X +
							(float)Math.Cos(lineAngle - alfa) *
							length,
						av.outPoint.Y +
							(float)Math.Sin(lineAngle - alfa) *
							length);
					// Adding π sends the second end the opposite way, so both strokes form one
					// straight line through outPoint of total length 2·length. At segment angle 0
					// the ends lie at −45 and 135 degrees.
					strokeEnd2 = new System.Drawing.PointF(
						av.outPoint.X +
							(float)Math.Cos(lineAngle - alfa + Math.PI) *
							length,
						av.outPoint.Y +
							(float)Math.Sin(lineAngle - alfa + Math.PI) *
							length);
					outerPoint = av.outPoint;
					// With no Graphics, the stroke geometry is computed but nothing is drawn.
					if (graphics != null) {
						av = new AxonoVector(outerPoint, strokeEnd1);
						av.Draw(graphics, pen);
						av = new AxonoVector(outerPoint, strokeEnd2);
						av.Draw(graphics, pen);
						// The circle, a full 0 to 360 degree arc around outPoint, is left out in
						// the fragment window.
						if (!IsFragmentWindow) // x, y, width, height,
							graphics.DrawArc(
								pen,
								outerPoint.X -
									circleRadius,
								outerPoint.Y -
									circleRadius,
								circleRadius * 2,
								circleRadius * 2,
								0,
								360);
					}
		}

    /// <summary>
    /// Same Q attribute as Grade: the back section's q in the shared number format.
    /// </summary>
    protected override void OutSpecificXML(XmlWriter xmlWriter) {
      xmlWriter.WriteAttributeString(
        "Q", backTwoBind.q.ToString(PRESENTATION.Chief.numberFormatInfo));
    }
  }
}
