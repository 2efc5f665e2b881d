namespace MyNewsList
{
    public partial class NewsList
    {
        /// <summary>
        /// form1 控件。
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
