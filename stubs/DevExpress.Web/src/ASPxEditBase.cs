// Replacement for the DevExpress ASP.NET editors: the common base of the editors. Each editor is
// a plain WebControl that renders a standard HTML input under its UniqueID and reads its value
// back from the posted form.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Utils;

namespace DevExpress.Web.ASPxEditors
{
    public enum EditFormat
    {
        Date,
        DateTime,
        Time,
        Custom
    }

    public enum DropDownStyle
    {
        DropDownList,
        DropDown
    }

    public abstract class ASPxEditBase : WebControl, IPostBackDataHandler
    {
        private DefaultBoolean m_rightToLeft = DefaultBoolean.Default;
        private HorizontalAlign m_horizontalAlign = HorizontalAlign.NotSet;

        protected ASPxEditBase()
            : base(HtmlTextWriterTag.Input)
        {
        }

        public DefaultBoolean RightToLeft
        {
            get { return m_rightToLeft; }
            set { m_rightToLeft = value; }
        }

        public HorizontalAlign HorizontalAlign
        {
            get { return m_horizontalAlign; }
            set { m_horizontalAlign = value; }
        }

        /// <summary>The text the editor shows and posts.</summary>
        protected abstract string EditText { get; }

        /// <summary>Takes the posted text; returns true when the value changed.</summary>
        protected abstract bool SetPostedText(string text);

        protected virtual string InputType
        {
            get { return "text"; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, InputType);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, EditText);
            if (m_rightToLeft == DefaultBoolean.True)
                writer.AddAttribute(HtmlTextWriterAttribute.Dir, "rtl");
            if (m_horizontalAlign != HorizontalAlign.NotSet)
                writer.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, m_horizontalAlign.ToString().ToLowerInvariant());
            base.AddAttributesToRender(writer);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string text = postCollection[postDataKey];
            if (text == null)
                return false;
            return SetPostedText(text);
        }

        public void RaisePostDataChangedEvent()
        {
        }

        internal static string Format(DateTime value, string format)
        {
            return value.ToString(string.IsNullOrEmpty(format) ? "d" : format, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>Padding values of an editor's style part.</summary>
    public class Paddings
    {
        public Unit PaddingTop { get; set; }
        public Unit PaddingBottom { get; set; }
        public Unit PaddingLeft { get; set; }
        public Unit PaddingRight { get; set; }
    }

    /// <summary>A style part of an editor that carries paddings.</summary>
    public class EditorStyle
    {
        private Paddings m_paddings = new Paddings();

        public Paddings Paddings
        {
            get { return m_paddings; }
        }
    }
}
