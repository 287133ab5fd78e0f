// Stand-in for the CMS back office's Web Forms controls the settings forms use; they render plainly.
using System.Web.UI;

namespace umbraco.uicontrols
{
    /// <summary>
    /// A labelled row of the settings form holding its child controls.
    /// </summary>
    public class PropertyPanel : Control
    {
        public string Text { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"propertyItem\"><div class=\"propertyItemheader\">{0}</div><div class=\"propertyItemContent\">", Text);
            RenderChildren(writer);
            writer.Write("</div></div>");
        }
    }

    /// <summary>
    /// A message box of the kind that its type names.
    /// </summary>
    public class Feedback : Control
    {
        public enum feedbacktype
        {
            notice
        }

        public feedbacktype type { get; set; }

        public string Text { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"{0}\"><p>{1}</p></div>", type, Text);
        }
    }
}
