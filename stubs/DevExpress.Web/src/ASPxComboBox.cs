// Replacement for the DevExpress ASP.NET editors: the combo box. A drop-down list renders a
// <select>; an editable drop-down renders a text input with a <datalist> of its items. Both post
// the item text.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace DevExpress.Web.ASPxEditors
{
    public class ListEditItem
    {
        public ListEditItem(string text)
            : this(text, text)
        {
        }

        public ListEditItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }
        public object Value { get; set; }
    }

    public class ListEditItemCollection : List<ListEditItem>
    {
        public ListEditItem FindByText(string text)
        {
            return Find(delegate (ListEditItem item) { return item.Text == text; });
        }
    }

    public class ASPxComboBox : ASPxEditBase
    {
        private ListEditItemCollection m_items = new ListEditItemCollection();
        private ListEditItem m_selectedItem;
        private string m_text;

        public ListEditItemCollection Items
        {
            get { return m_items; }
        }

        public DropDownStyle DropDownStyle { get; set; }

        public ListEditItem SelectedItem
        {
            get { return m_selectedItem; }
            set { m_selectedItem = value; m_text = null; }
        }

        public string Text
        {
            get { return m_text ?? (m_selectedItem != null ? m_selectedItem.Text : string.Empty); }
            set { m_text = value; m_selectedItem = m_items.FindByText(value); }
        }

        protected override string EditText
        {
            get { return Text; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return DropDownStyle == DropDownStyle.DropDownList ? HtmlTextWriterTag.Select : HtmlTextWriterTag.Input; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (DropDownStyle == DropDownStyle.DropDownList)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                if (RightToLeft == DevExpress.Utils.DefaultBoolean.True)
                    writer.AddAttribute(HtmlTextWriterAttribute.Dir, "rtl");
                AddBaseAttributes(writer);
            }
            else
            {
                writer.AddAttribute("list", ClientID + "_list");
                base.AddAttributesToRender(writer);
            }
        }

        private void AddBaseAttributes(HtmlTextWriter writer)
        {
            if (ID != null)
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            if (!Enabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            foreach (string key in Style.Keys)
                writer.AddStyleAttribute(key, Style[key]);
            if (!Width.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString());
            if (!Height.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Height, Height.ToString());
            if (!ForeColor.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Color, System.Drawing.ColorTranslator.ToHtml(ForeColor));
            if (!BackColor.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, System.Drawing.ColorTranslator.ToHtml(BackColor));
            if (!string.IsNullOrEmpty(Font.Name)) writer.AddStyleAttribute(HtmlTextWriterStyle.FontFamily, Font.Name);
            if (!Font.Size.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.FontSize, Font.Size.ToString());
        }

        /// <summary>
        /// A native select, or an input with a datalist, takes the place of the DevExpress
        /// drop-down, which renders its own markup and client script.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (DropDownStyle != DropDownStyle.DropDownList)
                return;
            foreach (ListEditItem item in m_items)
            {
                writer.Write("<option" + (item == m_selectedItem ? " selected=\"selected\"" : "") + " value=\"" +
                    HttpUtility.HtmlAttributeEncode(item.Text) + "\">" + HttpUtility.HtmlEncode(item.Text) + "</option>");
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (DropDownStyle == DropDownStyle.DropDownList)
                return;
            writer.Write("<datalist id=\"" + ClientID + "_list\">");
            foreach (ListEditItem item in m_items)
                writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(item.Text) + "\"></option>");
            writer.Write("</datalist>");
        }

        protected override bool SetPostedText(string text)
        {
            bool changed = text != Text;
            Text = text;
            return changed;
        }
    }
}
