/*
 * Lets the user pick an Excel workbook in a file dialog and reads one worksheet from it into a
 * DataTable through OLE DB. One overload opens on the Desktop and always reads "Sheet1". The other
 * opens in a given folder and reads a named sheet. Both pass the chosen path back through the ref
 * parameter. They return null when the dialog is cancelled, when the file has no extension or when
 * no table was filled. Read errors are passed on to the caller.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace WELVAVEX.Client.Basket
{
    /// <summary>
    /// Excel帮助类
    /// </summary>
    public class ExcelHelper
    {
        #region 读取Excel表格
        /// <summary>
        /// 从Excel中取得数据到DataTable
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="hasTitle"></param>
        /// <returns></returns>
        public static DataTable GetDataFromExcelByConn(ref string filePath, bool hasTitle = false)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "Excel Files (*.xls,*.xlsm,*.xlsx)|*.xls;*xlsm;*xlsx";//选择文件类型
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);//初始路径
                dialog.Multiselect = false;//是否可以多选
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                {
                    // On cancel, filePath keeps whatever value the caller passed in.
                    return null;
                }
                // The path is written back before the file is read, so the caller sees the chosen
                // file even if reading later throws.
                filePath = dialog.FileName;
                var extension = Path.GetExtension(filePath);
                if (string.IsNullOrEmpty(extension))
                {
                    return null;
                }

                using (DataSet ds = new DataSet())
                {
                    OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
                    // The provider is picked by exact, case-sensitive extension match: ".xls"
                    // gives "Microsoft.Jet.OLEDB.4.0", and any other extension (".xlsx", ".xlsm",
                    // even ".XLS") gives "Microsoft.ACE.OLEDB.12.0".
                    builder.Provider = string.Format("Microsoft.{0}.OLEDB.{1}.0", extension == ".xls" ? "Jet" : "ACE", extension == ".xls" ? 4 : 12);
                    builder.DataSource = filePath;
                    // Excel 8.0 goes with the Jet provider and 12.0 with ACE. HDR=Yes makes the
                    // first row the column names, while HDR=NO yields generic column names and
                    // keeps row one as data. IMEX=1 has the driver read mixed-type columns as
                    // text.
                    builder["Extended Properties"] = string.Format("Excel {0}.0;HDR={1};IMEX=1;", extension == ".xls" ? 8 : 12, hasTitle ? "Yes" : "NO");
                    string strConn = builder.ConnectionString;
                    // The trailing "$" inside brackets is how the Jet/ACE driver addresses a whole
                    // worksheet as a table.
                    string strExcel = " SELECT * FROM [Sheet1$]";
                    using (OleDbConnection conn = new OleDbConnection(strConn))
                    {
                        using (OleDbDataAdapter adapter = new OleDbDataAdapter(strExcel, conn))
                        {
                            conn.Open();
                            adapter.Fill(ds);
                        }
                    }
                    if (ds == null || ds.Tables.Count <= 0)
                    {
                        return null;
                    }
                    // A single SELECT fills exactly one table, so the first table is the sheet's
                    // data.
                    return ds.Tables[0];
                }
            }
            catch (Exception ex)
            {
                // 读取失败，异常信息返回给调度函数处理
                throw ex;
            }
        }

        /// <summary>
        /// 从指定初始路径选择Excel并取得数据到DataTable
        /// </summary>
        /// <returns></returns>
        public static DataTable GetDataFromExcelByConn(ref string filePath, string initialDirectory, string pagename, bool hasTitle = false)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "Excel Files (*.xls,*.xlsm,*.xlsx)|*.xls;*xlsm;*xlsx";//选择文件类型
                // Unlike the other overload, the dialog starts in the caller's folder rather than
                // the Desktop.
                dialog.InitialDirectory = initialDirectory;//初始路径
                dialog.Multiselect = false;//是否可以多选
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                {
                    return null;
                }
                filePath = dialog.FileName;
                var extension = Path.GetExtension(filePath);
                if (string.IsNullOrEmpty(extension))
                {
                    return null;
                }

                using (DataSet ds = new DataSet())
                {
                    OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
                    builder.Provider = string.Format("Microsoft.{0}.OLEDB.{1}.0", extension == ".xls" ? "Jet" : "ACE", extension == ".xls" ? 4 : 12);
                    builder.DataSource = filePath;
                    builder["Extended Properties"] = string.Format("Excel {0}.0;HDR={1};IMEX=1;", extension == ".xls" ? 8 : 12, hasTitle ? "Yes" : "NO");
                    string strConn = builder.ConnectionString;
                    // The sheet name is placed inside the brackets as given, e.g. pagename "Data"
                    // produces " SELECT * FROM [Data$]". A name that does not match a sheet makes
                    // Fill throw, and that error reaches the caller.
                    string strExcel = string.Format(" SELECT * FROM [{0}$]", pagename);
                    using (OleDbConnection conn = new OleDbConnection(strConn))
                    {
                        using (OleDbDataAdapter adapter = new OleDbDataAdapter(strExcel, conn))
                        {
                            conn.Open();
                            adapter.Fill(ds);
                        }
                    }
                    if (ds == null || ds.Tables.Count <= 0)
                    {
                        return null;
                    }
                    return ds.Tables[0];
                }
            }
            catch (Exception ex)
            {
                // 读取失败，异常信息返回给调度函数处理
                throw ex;
            }
        }
        #endregion
    }
}
