/*
 * Holds one lazily created shared instance whose two conversion handlers show a true bool as "*"
 * and false as an empty string, and turn "*" back into true.
 */
using System.Windows.Forms;

namespace PRESENTATION {
    public class FormatLabels {
        private static FormatLabels _Instance;
        public static FormatLabels Instance {
            get { if (_Instance == null) { _Instance = new FormatLabels(); } return _Instance; }

        }


        public void Bool1ToString(object sender, ConvertEventArgs cevent) {
            if (cevent.DesiredType != typeof(string)) return;
            // Only runs when a string is wanted, so true becomes "*" and false becomes "".
            if ((bool)cevent.Value == true) { 
                cevent.Value = "*"; 
            } else
                cevent.Value = "";
        }

        public void StringToBool1(object sender, ConvertEventArgs cevent) {
            if (cevent.DesiredType != typeof(bool)) return;            
            // Any other string, including an empty one or null, becomes false.
            if ((string)cevent.Value == "*") { cevent.Value = true; } else cevent.Value = false;
        }
    }
}
