// Replacement for the DevExpress ASP.NET editors: the spin editor, a number input posted under
// its UniqueID, with a hidden "<ClientID>_Raw" field that carries the plain invariant number.
using System;
using System.Globalization;
using System.Web.UI;

namespace DevExpress.Web.ASPxEditors
{
    public class SpinButtonImage
    {
        public string Url { get; set; }
        public string ToolTip { get; set; }
    }

    public class SpinButtons
    {
        private SpinButtonImage m_largeIncrementImage = new SpinButtonImage();
        private SpinButtonImage m_largeDecrementImage = new SpinButtonImage();

        public SpinButtons()
        {
            ShowIncrementButtons = true;
        }

        public bool ShowIncrementButtons { get; set; }
        public bool ShowLargeIncrementButtons { get; set; }

        public SpinButtonImage LargeIncrementImage
        {
            get { return m_largeIncrementImage; }
        }

        public SpinButtonImage LargeDecrementImage
        {
            get { return m_largeDecrementImage; }
        }
    }

    public class ASPxSpinEdit : ASPxEditBase
    {
        private SpinButtons m_spinButtons = new SpinButtons();
        private decimal m_number;
        private decimal m_increment = 1;

        public decimal Number
        {
            get { return m_number; }
            set { m_number = value; }
        }

        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        /// <summary>
        /// LargeIncrement, DisplayFormatString and the large-button images are only stored.
        /// DevExpress uses them for large steps and the shown text, while this stub always shows
        /// the plain invariant number.
        /// </summary>
        public decimal LargeIncrement { get; set; }
        public string DisplayFormatString { get; set; }

        public decimal Increment
        {
            get { return m_increment; }
            set { m_increment = value; }
        }

        public SpinButtons SpinButtons
        {
            get { return m_spinButtons; }
        }

        private string RawText
        {
            get { return m_number.ToString(CultureInfo.InvariantCulture); }
        }

        protected override string InputType
        {
            get { return "number"; }
        }

        protected override string EditText
        {
            get { return RawText; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (MinValue < MaxValue)
            {
                writer.AddAttribute("min", MinValue.ToString(CultureInfo.InvariantCulture));
                writer.AddAttribute("max", MaxValue.ToString(CultureInfo.InvariantCulture));
            }
            if (m_spinButtons.ShowIncrementButtons && m_increment != 0)
                writer.AddAttribute("step", Math.Abs(m_increment).ToString(CultureInfo.InvariantCulture));
            else
                writer.AddAttribute("step", "any");
            writer.AddAttribute("onchange", "document.getElementById('" + ClientID + "_Raw').value=this.value;");
            base.AddAttributesToRender(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.Write("<input type=\"hidden\" id=\"" + ClientID + "_Raw\" name=\"" + ClientID + "_Raw\" value=\"" + RawText + "\" />");
        }

        protected override bool SetPostedText(string text)
        {
            decimal number;
            if (!decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                return false;
            if (MinValue < MaxValue)
                number = Math.Min(MaxValue, Math.Max(MinValue, number));
            bool changed = number != m_number;
            m_number = number;
            return changed;
        }
    }
}
