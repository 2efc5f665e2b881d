/*
 * Code-behind for a page that, on its first load only, counts the rows of tb_news and keeps that
 * count as text in pagecount. A second method opens the configured connection and writes a success
 * or failure message to the response. Both methods use the static connection string and the conn
 * field. Each creates a fresh connection and closes it in finally.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Configuration;
using System.Data.OleDb;
using System.Data;

namespace MyNewsList
{
    public partial class NewsList : System.Web.UI.Page
    {
        /// <summary>
        /// Read once, when the type is first used. If NewsConnection is missing from configuration,
        /// the indexer returns null and ToString throws.
        /// </summary>
        public static string connectionString = WebConfigurationManager.ConnectionStrings["NewsConnection"].ToString();
        /// <summary>
        /// Holds the tb_news row count as text, not a number of pages, or "0" after a failed query.
        /// </summary>
        protected string pagecount;
        /// <summary>
        /// Each request has a page instance of its own, and so a connection of its own. Each
        /// method replaces it with a new connection before use.
        /// </summary>
        public OleDbConnection conn;
        

        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks skip the count, so pagecount stays null on them.
            if (!this.IsPostBack)
            {
                InitPageCount();
            }
            
            
        }


        //测试数据库连接
        protected void TestConnection()
        {
            conn = new OleDbConnection(connectionString);
            
            try
            {
                conn.Open();
                if (conn.State == ConnectionState.Open)
                {

                    Response.Write("数据库连接成功！");
                }
                else
                {
                    Response.Write("连接状态是关闭的");
                }
            }
            catch (Exception ex)
            {
                Response.Write("连接失败，错误原因：" + ex.Message);
            }
            finally
            {
                conn.Close();
            }
        }


        //计算分页最大数量
        protected void InitPageCount()
        {
            
            conn = new OleDbConnection(connectionString);

            try
            {

                conn.Open();

                // A count query without grouping yields exactly one row, so Rows[0] exists
                // whenever Fill succeeds.
                string getstrsql = @"select count(0) as pages from tb_news";
                OleDbCommand cmd = new OleDbCommand(getstrsql, conn);
                DataTable mydt = new DataTable();
                OleDbDataAdapter myda = new OleDbDataAdapter(cmd);
                myda.Fill(mydt);
                
                if (mydt != null)
                {
                    pagecount = mydt.Rows[0]["pages"].ToString();
                }
            }
            catch (Exception ex)
            {
                pagecount = "0";
                Response.Write("Error："+ex.Message);
            }
            finally 
            {
                conn.Close();
            }
            
        }
    }
}
