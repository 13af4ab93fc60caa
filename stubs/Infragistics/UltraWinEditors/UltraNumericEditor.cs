// Stand-in of the WinForms control suite for this project (not the vendor's code): the numeric
// editor, a WinForms NumericUpDown whose Value is a boxed int.
using System;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraNumericEditor : NumericUpDown
    {
        public string MaskInput { get; set; }
        public UIElementButtonStyle ButtonStyle { get; set; }
        public ButtonDisplayStyle SpinButtonDisplayStyle { get; set; }

        public new object Value
        {
            get { return (int)base.Value; }
            set { base.Value = Convert.ToDecimal(value); }
        }

        public object MinValue
        {
            get { return (int)this.Minimum; }
            set { this.Minimum = Convert.ToDecimal(value); }
        }

        public object MaxValue
        {
            get { return (int)this.Maximum; }
            set { this.Maximum = Convert.ToDecimal(value); }
        }
    }
}
