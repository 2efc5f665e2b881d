/*
 * Answers AJAX requests for one page of news. ProcessRequest reads pageno and orderby from the
 * request and asks PageData for up to ten tb_news rows, sorted descending by that column. It then
 * shortens long news_content values and writes the rows as JSON text through DataTableToJSON.
 * PageData counts the rows, clamps the page number into range, loads the whole sorted table and
 * copies only the slice for the requested page. No state survives between requests.
 */
using System;
using System.Linq;
using System.Web;
using System.Data.OleDb;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.IO;
using Newtonsoft.Json.Serialization;
using System.Web.Configuration;

namespace MyNewsList.ajax
{
    /// <summary>
    /// NewsHandler 的摘要说明
    /// </summary>
    public class NewsHandler : IHttpHandler
    {
         //要求处理请求的类
        public void ProcessRequest(HttpContext context)
        {
            //禁止Ajax请求的输出结果被浏览器所缓存
            context.Response.Buffer = true;
            context.Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
            context.Response.AddHeader("pragma", "no-cache");
            context.Response.AddHeader("cache-control", "");
            context.Response.CacheControl = "no-cache";
            context.Response.ContentType = "text/plain";


            //逐个处理请求，并格式化返回结果
            int page_no; //需要加载的分页的页码
            // An absent or non-numeric pageno leaves page_no at 0, which PageData turns into page
            // 1.
            Int32.TryParse(context.Request["pageno"],out page_no); //转换页码为int
            string orderBy= context.Request["orderby"]; //排序字段
            DataTable data = new DataTable(); // 用于接收从数据库层返回的datatable

            // An orderby that fails IsSafeColumnName yields an empty table with no columns, so the
            // response is {"News":[]}.
            data = PageData(page_no, 10, "tb_news", orderBy);

            //这块是因为html获取网页内text，会自动除去其中的<br>换行标识，而<br>和<p>有去不掉的，
            //并且直接用div套p显示text，p里会渗入一些广告代码，
            //于是只好直接控制数据库中text字符串的正文长度。
            //不断根据实际需求进行页面调整。
            if (data != null && data.Rows.Count > 0)
            {
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // A 400-character content becomes its first 299 characters plus "...", 302 in
                    // all. Content of 300 characters or fewer is left as is.
                    if (data.Rows[i]["news_content"].ToString().Length > 300)
                    {
                        data.Rows[i]["news_content"] = data.Rows[i]["news_content"].ToString().Substring(0, 299) + "...";
                    }
                }
            }
            
            string json = DataTableToJSON(data, "News");
            context.Response.Write(json);
            
        }

        /// <summary>
        /// 根据分页数据，返回新闻列表
        /// </summary>
        /// <param name="pageindex">当前页</param>
        /// <param name="pagesize">每页显示数</param>
        /// <param name="table">表名</param>
        /// <param name="orderby">排序字段</param>
        /// <returns>返回新闻列表</returns>
        public DataTable PageData(int pageindex, int pagesize, string table, string orderby)
        {
            //根据所有参数，生成连接数据库的字符串connString
            string connString = WebConfigurationManager.ConnectionStrings["NewsConnection"].ToString();

            //纠正页码
            if (pageindex < 1)
                pageindex = 1;

            //数据库连接
            OleDbConnection conn = new OleDbConnection(connString);
            
            //返回DataTable表格结果
            DataTable dt = new DataTable();

            //排序字段只允许合法的列名
            if (!IsSafeColumnName(orderby))
                return dt;
                
            // There is no catch here: a failure while opening or querying propagates out to
            // ProcessRequest after finally closes the connection.
            try
            {
                conn.Open();

                //计算需要返回的分页数据
                //计算总记录数
                OleDbCommand cmd = new OleDbCommand(@"select count(0) from " + table, conn);
                int count = Convert.ToInt32(cmd.ExecuteScalar());
                int pagecount;
                // Ceiling division: 25 rows at 10 per page gives 2 remainder 5, so 3 pages. A
                // requested page 5 then drops to 3. With zero rows, pagecount is 0 and Math.Max
                // keeps page 1.
                if (count % pagesize > 0)
                    pagecount = count / pagesize + 1;
                else
                    pagecount = count / pagesize;

                //纠正页码
                if (pageindex > pagecount)
                    pageindex = Math.Max(pagecount, 1);

                //第二次读取数据库，获得全数据的datatable表
                //在表中筛选需要的分页数据进入最终反馈的表
                DataTable tmpTable = new DataTable();
                // orderby goes into the SQL text unchanged; only values made of word characters
                // get this far, after the IsSafeColumnName check.
                string selectorder = @"select * from " + table + " order by " + orderby + " desc";
                OleDbCommand cmd1 = new OleDbCommand(selectorder, conn);
                OleDbDataAdapter da = new OleDbDataAdapter(cmd1);
                da.Fill(tmpTable);
                // Clone copies the columns but no rows, so the page table keeps the full schema
                // even when no rows are added.
                dt = tmpTable.Clone();
                for (int i = 0; i < pagesize; i++)
                {
                    // Stops after the last row. For 25 rows on page 3 the start index is 20, and
                    // the loop breaks at i = 5, giving five rows. With zero rows it breaks at i =
                    // 0.
                    if (count <= pagesize * (pageindex - 1) + i)
                        break;
                    dt.Rows.Add(tmpTable.Rows[pagesize * (pageindex - 1) + i].ItemArray);
                }
            }
            finally
            {
                //关闭数据库连接
                conn.Close();

            }

            return dt;
        }

        //检查排序字段是否为合法的列名
        private static bool IsSafeColumnName(string name)
        {
            // \w matches letters, digits and underscore, so names containing spaces, dots,
            // brackets or other punctuation are refused, as are null and empty strings.
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, @"^\w+$");
        }

        //DataTable转换成JSON格式
        public static string DataTableToJSON(DataTable dt, string dtName)
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            using (JsonWriter jw = new JsonTextWriter(sw)) 
            {
                JsonSerializer js = new JsonSerializer();
                // Output shape is {dtName: [ {column: value, ...}, ... ]}, with one object per row
                // in table order.
                jw.WriteStartObject();
                jw.WritePropertyName(dtName);
                jw.WriteStartArray();

                foreach (DataRow dr in dt.Rows)
                {
                    jw.WriteStartObject();
                    foreach (DataColumn dc in dt.Columns)
                    {
                        jw.WritePropertyName(dc.ColumnName);
                        // Every value is written as its ToString text, so numbers and dates become
                        // JSON strings and DBNull becomes an empty string.
                        js.Serialize(jw, dr[dc].ToString());
                    }
                    jw.WriteEndObject();
                }

                jw.WriteEndArray();
                jw.WriteEndObject();

                sw.Close();
            }

            
            return sb.ToString();
        }

        public bool IsReusable
        {
            get
            {
                // Returning false tells ASP.NET not to reuse this instance for later requests.
                return false;
            }
        }

       
    }
}
