/*
 * Reads and writes Excel workbooks with NPOI. It imports an instruction sheet into a DataTable
 * after checking its header row, exports a DataTable to a new sheet, and builds a fill-in template
 * workbook. The constructor stores the path used by import and export, while template creation
 * takes its path from a save dialog. Import lets the user pick a sheet through a dialog view
 * model, and it reports a bad template through AlertError before returning null. The fs field
 * holds the export stream open until Dispose closes it.
 */
using WELVAVEX.Client.Basket.View;
using WELVAVEX.Client.Basket.ViewModel;
using WELVAVEX.Client.Commom;
using LogHelper = WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.ClientPlugin;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;
using VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Windows;

namespace WELVAVEX.Client.Basket
{
    /// <summary>
    /// Implements IDisposable because DataTableToExcel leaves its FileStream open in fs; callers
    /// should dispose the helper after exporting.
    /// </summary>
    public class NPOIExcelHelper : LDViewModelBase, IDisposable
    {


        #region Data
        /// <summary> 
        /// Excel文件名
        /// </summary> 
        private string fileName;

        /// <summary>
        /// Shared by two methods. ExcelToDataTable opens and disposes it inside a using block, and
        /// DataTableToExcel leaves it open; Dispose closes whatever stream it last holds.
        /// </summary>
        private FileStream fs;

        /// <summary>
        /// Returned by WriteToExcel, and so by CreateExcelTemplet, when creating or writing the
        /// file throws; on success a directory path is returned instead.
        /// </summary>
        public static string FailedResult = "failed";

        /// <summary>
        /// Returned by CreateExcelTemplet when the user closes the save dialog without choosing a
        /// file.
        /// </summary>
        public static string CancelResult = "cancel";

        #endregion

        #region .Net Framework
        /// <summary> 
        /// 构造XlsHelper，创建Excel操作对象,并设置当前操作的excel文件名。 
        /// </summary> 
        /// <param name="fileName">Excel文件名，可为绝对路径。 
        /// 注：若设置为"folder1/a.xls"，则当前操作的Excel文件为 
        /// "[程序默认文件夹]/forders/folder1/a.xls"; 
        /// 若设置为:"D:/folder1/a,xls",则当前操作的文件为"D:/folder1/a.xls" 
        /// </param> 
        public NPOIExcelHelper(string fileName)
        {
            // The path is opened later by FileStream, so a relative path resolves against the
            // process's current directory.
            this.fileName = fileName;
            disposed = false;
        }
        #endregion

        #region Other
        #region ExcelToDataTable（"D:/folder1/a.xls"）
        /// <summary> 
        /// 导出Excel数据到DataTable 
        /// sheetName要导入的名称,若为空或无此Sheet则导入第一个sheet 
        /// hasTitle第一行是否是标题,若hasTitle为true则表的第一行为标题Row,导入时将忽略第一行
        /// </summary>
        public DataTable ExcelToDataTable(string sheetName, bool hasTitle)
        {
            IWorkbook workbook = null;
            ISheet sheet = null;
            DataTable data = new DataTable();
            int startRow = 0;
            try
            {

                // WorkbookFactory.Create reads the workbook into memory and detects .xls or .xlsx
                // from the content, so the stream can be closed at once; everything below works on
                // the in-memory workbook.
                using (fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    workbook = WorkbookFactory.Create(fs);
                    fs.Close();
                    fs.Dispose();
                }

                //获取 所有sheet的名字
                List<SheetModel> sheetModels = new List<SheetModel>();
                // Collects the index and name of every sheet so the picker dialog lists them in
                // workbook order.
                for (int i = 0; i < workbook.NumberOfSheets; i++)
                {
                    sheetModels.Add(new SheetModel(i, workbook.GetSheetAt(i).SheetName));
                }
                SheetSelectDlgViewModel viewModel = new SheetSelectDlgViewModel();
                viewModel.Infos = new ObservableCollection<SheetModel>(sheetModels);
                // Any dialog result other than true ends the import with null and no alert;
                // otherwise the sheetName argument is replaced by the user's choice.
                if (ShowDialog<SheetSelectDlgView>(viewModel) != true)
                {
                    return null;
                }
                //弹出 sheet 选择框，选择那个sheet导入
                sheetName = viewModel.SelectedItem.SheetName;
                // GetSheet returns null for an unknown name, so both branches fall back to the
                // first sheet at index 0.
                if (sheetName != null)
                {
                    sheet = workbook.GetSheet(sheetName);
                    //如果没有找到指定的sheetName对应的sheet，则尝试获取第一个sheet
                    if (sheet == null)
                        sheet = workbook.GetSheetAt(0);
                }
                else
                {
                    sheet = workbook.GetSheetAt(0);
                }

                if (sheet != null)
                {
                    // Row 0 is read as the header even when hasTitle is false; a sheet without a
                    // physical first row is rejected as a wrong template.
                    IRow firstRow = sheet.GetRow(0);
                    if (firstRow == null)
                    {
                        AlertError("请确认导入的数据模板是否正确!");
                        return null;
                    }
                    // LastCellNum is one past the last cell index, so a header filled in A through
                    // E gives 5; fewer than five columns is rejected before any header text is
                    // checked.
                    int cellCount = firstRow.LastCellNum;
                    if (cellCount < 5)
                    {
                        AlertError("请确认导入的数据模板是否正确!");
                        return null;
                    }
                    // With a title row, each header cell from FirstCellNum to cellCount - 1 must
                    // match the fixed template name at its index. A missing cell, a wrong name or
                    // an index above 6 aborts with an alert. For example, headers in A through G
                    // give cellCount 7 and pass, while an extra header in H reaches j = 7 and
                    // fails.
                    if (hasTitle)
                    {
                        for (int j = firstRow.FirstCellNum; j < cellCount; j++)
                        {
                            ICell cell = firstRow.GetCell(j);
                            if (cell != null)
                            {
                                // Forcing string type lets a numeric header be read through
                                // StringCellValue; this changes only the in-memory workbook.
                                cell.SetCellType(CellType.String);
                                string cellValue = cell.StringCellValue;
                                if (cellValue != null)
                                {
                                    //调仓指令导入模版

                                    if ((j == 0) && (cellValue != "证券代码"))
                                    {
                                        AlertError("请确认导入的数据模板是否正确!");
                                        return null;
                                    }

                                    if ((j == 1) && (cellValue != "市场"))
                                    {
                                        AlertError("请确认导入的数据模板是否正确!");
                                        return null;
                                    }

                                    if ((j == 2) && (cellValue != "成份数量"))
                                    {
                                        AlertError("请确认导入的数据模板是否正确!");
                                        return null;
                                    }

                                    if ((j == 3) && (cellValue != "权重"))
                                    {
                                        AlertError("请确认导入的数据模板是否正确!");
                                        return null;
                                    }

                                    if ((j == 4) && (cellValue != "替代证券代码"))
                                    {
                                        AlertError("请确认导入的数据模板是否正确!");
                                        return null;
                                    }

                                    if ((j == 5) && (cellValue != "替代证券市场"))
                                    {
                                        AlertError("请确认导入的数据模板是否正确!");
                                        return null;
                                    }

                                    if ((j == 6) && (cellValue != "替代数量"))
                                    {
                                        AlertError("请确认导入的数据模板是否正确!");
                                        return null;
                                    }

                                    if (j > 6)
                                    {
                                        AlertError("请确认导入的数据模板是否正确!");
                                        return null;
                                    }

                                    // The header text becomes the column name, and later cells are
                                    // stored by index j, so the column order matches the sheet.
                                    DataColumn column = new DataColumn(cellValue);
                                    data.Columns.Add(column);
                                }
                                else
                                {
                                    AlertError("请确认导入的数据模板是否正确!");
                                    return null;
                                }
                            }
                            else
                            {
                                AlertError("请确认导入的数据模板是否正确!");
                                return null;
                            }

                        }
                        // Data starts on the row after the sheet's first physical row, skipping
                        // the title.
                        startRow = sheet.FirstRowNum + 1;
                    }
                    else
                    {
                        // Without a title, the columns get DataTable's default names, and their
                        // count comes from row 0's LastCellNum.
                        for (int j = 0; j < cellCount; j++)
                        {
                            data.Columns.Add(new DataColumn());
                        }
                        startRow = sheet.FirstRowNum;
                    }


                    //最后一行的标号
                    int rowCount = sheet.LastRowNum;
                    // LastRowNum is an index, so the loop is inclusive. GetRow returns null for
                    // physically missing rows, and these are skipped, so blank lines produce no
                    // DataRow.
                    for (int i = startRow; i <= rowCount; i++)
                    {
                        IRow row = sheet.GetRow(i);
                        if (row == null) continue;
                        DataRow dataRow = data.NewRow();
                        // FirstCellNum is -1 for a row with no cells, so Math.Max clamps the start
                        // to 0. Cells at or past cellCount are ignored, and absent cells leave the
                        // field as DBNull.
                        for (int j = Math.Max((int)row.FirstCellNum, 0); j < cellCount; j++)
                        {
                            if (row.GetCell(j) != null)
                            {
                                // Every value is stored as the cell's ToString text, so all
                                // columns hold strings regardless of cell type.
                                dataRow[j] = row.GetCell(j).ToString();
                            }
                        }
                        data.Rows.Add(dataRow);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception goes back to the caller, so no table is returned in that case.
                data = null;
                throw ex;
            }

            return data;
        }
        #endregion

        #region DataTableToExcel
        /// <summary> 
        /// 将DataTable数据导入到excel中 
        /// data要导入的数据 
        /// isColumnWritten DataTable的列名是否要导入 
        /// sheetName 要导入的excel的sheet的名称 
        /// </summary> 
        public int DataTableToExcel(DataTable data, string sheetName, bool isColumnWritten)
        {
            IWorkbook workbook = null;
            int i = 0;
            int j = 0;
            int count = 0;
            ISheet sheet = null;

            // FileMode.Create creates or truncates the target before the extension is checked. The
            // stream stays in fs after return and is closed only by Dispose.
            fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
            // ".xlsx" is tested first because ".xls" is a substring of it; otherwise "a.xlsx"
            // would get the 2003 format. A name with neither extension leaves workbook null and
            // returns -1.
            if (fileName.IndexOf(".xlsx") > 0) // 2007版本 
                workbook = new XSSFWorkbook();
            else if (fileName.IndexOf(".xls") > 0) // 2003版本 
                workbook = new HSSFWorkbook();

            try
            {
                if (workbook != null)
                {
                    // The workbook is new and empty, so the written file holds only this one
                    // sheet.
                    sheet = workbook.CreateSheet(sheetName);
                }
                else
                {
                    return -1;
                }

                // count is the next sheet row index; a header takes row 0 and shifts the data down
                // by one.
                if (isColumnWritten == true) //写入DataTable的列名 
                {
                    IRow row = sheet.CreateRow(0);
                    for (j = 0; j < data.Columns.Count; ++j)
                    {
                        row.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
                    }
                    count = 1;
                }
                else
                {
                    count = 0;
                }

                // Every field is written as text via ToString, so numbers and dates lose their
                // type, and DBNull becomes an empty string.
                for (i = 0; i < data.Rows.Count; ++i)
                {
                    IRow row = sheet.CreateRow(count);
                    for (j = 0; j < data.Columns.Count; ++j)
                    {
                        row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());
                    }
                    ++count;
                }
                workbook.Write(fs); //写入到excel 

                // The result counts the rows written, including the header; for example, three
                // data rows with isColumnWritten true give 4.
                return count;
            }
            catch (Exception ex)
            {
                // Failures are only written to the console and reported as -1, not rethrown.
                Console.WriteLine("Exception: " + ex.Message);
                return -1;
            }
        }
        #endregion

        #region CreateExcelTemplet
        public string CreateExcelTemplet(string Path = "")
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            // Default file name; the dialog adds DefaultExt when the user types no extension.
            saveDialog.FileName = "调仓指令导入模版";
            saveDialog.DefaultExt = "xls";
            // Produces "Excel files (*.xls)|*.xls", which limits the dialog to .xls files.
            saveDialog.Filter = string.Format("{1} files (*.{0})|*.{0}", "xls", "Excel");
            // ShowDialog returns bool?, so comparing with true treats both false and null as a
            // cancel.
            if (saveDialog.ShowDialog() == true)
            {
                string fileName = saveDialog.FileName.ToString();
                return WriteToExcel(fileName);
            }
            else
            {
                return CancelResult;
            }
        }
        #endregion

        #region WriteToExcel
        public string WriteToExcel(string filePath)
        {
            string desdir = "";
            IWorkbook wk = null;
            // The comparison is case-sensitive, so only a lower-case ".xls" gets the 2003 format;
            // every other extension, including ".XLS", gets an .xlsx workbook.
            if (Path.GetExtension(filePath).Equals(".xls"))
            {
                wk = new HSSFWorkbook();
            }
            else
            {
                wk = new XSSFWorkbook();
            }

            // Text style for all template cells. Data format "@" marks the cells as text, so codes
            // such as "000001" keep their leading zeros when typed in.
            ICellStyle textStyle = wk.CreateCellStyle();
            textStyle.Alignment = HorizontalAlignment.Left;//水平对齐
            textStyle.VerticalAlignment = VerticalAlignment.Center;//垂直对齐   
            textStyle.BorderBottom = BorderStyle.Thin;//下边框
            textStyle.BorderLeft = BorderStyle.Thin;//左边框
            textStyle.BorderRight = BorderStyle.Thin;//右边框  
            textStyle.BorderTop = BorderStyle.Thin;//上边框
            textStyle.WrapText = true;//自动换行                          
            IDataFormat format = wk.CreateDataFormat();
            textStyle.DataFormat = format.GetFormat("@");

            // Red-on-yellow style with a solid fill, built on the same workbook.
            ICellStyle headerTextStyle = wk.CreateCellStyle();
            IFont font3 = wk.CreateFont();
            font3.FontName = "楷体";
            font3.Color = HSSFColor.Red.Index;//文字颜色
            font3.Boldweight = 400;//1~32767 400正常 
            headerTextStyle.SetFont(font3);
            headerTextStyle.FillForegroundColor = HSSFColor.Yellow.Index;//单元格的背景色
            headerTextStyle.FillPattern = FillPattern.SolidForeground;
            headerTextStyle.FillBackgroundColor = HSSFColor.Yellow.Index;
            headerTextStyle.Alignment = HorizontalAlignment.Left;
            headerTextStyle.VerticalAlignment = VerticalAlignment.Center;//垂直对齐

            // Used instead of textStyle only for cells whose value is a DateTime.
            ICellStyle dateStyle = wk.CreateCellStyle();
            dateStyle.Alignment = HorizontalAlignment.Left;//水平对齐
            dateStyle.VerticalAlignment = VerticalAlignment.Center;//垂直对齐
            IDataFormat format2 = wk.CreateDataFormat();
            dateStyle.DataFormat = format2.GetFormat("yyyy-MM-dd HH:mm:ss");
            ISheet sheet1 = wk.CreateSheet("Sheet0");

            // Widths are in 1/256 of a character, so 256 * 15 = 3840 is about fifteen characters
            // wide; widths are set for columns A to D.
            int[] arrColWidth = { 15, 15, 15, 10 };
            for (int i = 0; i < arrColWidth.Length; i++)
            {
                sheet1.SetColumnWidth(i, 256 * arrColWidth[i]);
            }

            // Rows 0 to 3 hold the header and three sample lines from values; colsTotal limits
            // cells to columns A to C.
            int headerRowsTotal = 4;
            int colsTotal = 3;
            // Each entry keeps its CLR type, so SetCellValue writes the ints and the double as
            // numbers and the codes as strings.
            object[,] values = { {"证券代码","导入数量", "导入价格"},

                            {"600600", 600, 35},
                           {"600570",2000,48},
                           {"000001",2000, 13.5}
                               };
            // Creates 4 + 2000 = 2004 rows. Each row is 500 twips (25 points) high, giving 2000
            // pre-styled blank rows below the samples.
            for (int i = 0; i < headerRowsTotal + 2000; ++i)
            {
                IRow row = sheet1.CreateRow(i);
                row.Height = 500; //行高500
                for (int j = 0; j < colsTotal; j++)
                {
                    ICell cel = row.CreateCell(j);
                    cel.CellStyle = textStyle;
                    // Only the first headerRowsTotal rows receive values; the rest keep empty
                    // text-styled cells.
                    if (i < headerRowsTotal)
                    {
                        var value = values[i, j];
                        SetCellValue(cel, values[i, j]);

                        if (value.GetType() == typeof(DateTime))
                        {
                            cel.CellStyle = dateStyle;
                        }
                    }

                }
            }

            // On success the directory of the file is returned. Any exception while creating or
            // writing is logged at debug level and turned into FailedResult.
            try
            {
                FileStream file = System.IO.File.Create(filePath);
                wk.Write(file);
                file.Close();
                desdir = Path.GetDirectoryName(filePath);
            }
            catch (Exception e)
            {
                LogHelper.Logger.Debug(e.Message);
                desdir = FailedResult;
            }
            return desdir;
        }
        #endregion

        /// <summary>
        /// Chooses the NPOI overload by the object's exact runtime type. Subclasses and other
        /// numeric types, such as decimal or float, fall through to the string overload, and a null
        /// obj throws at GetType.
        /// </summary>
        public static void SetCellValue(ICell cell, object obj)
        {

            if (obj.GetType() == typeof(int))
            {
                cell.SetCellValue((int)obj);
                return;
            }
            if (obj.GetType() == typeof(long))
            {
                cell.SetCellValue((long)obj);
                return;
            }
            if (obj.GetType() == typeof(double))
            {
                cell.SetCellValue((double)obj);
                return;
            }
            if (obj.GetType() == typeof(IRichTextString))
            {
                cell.SetCellValue((IRichTextString)obj);
                return;
            }
            if (obj.GetType() == typeof(string))
            {
                cell.SetCellValue(obj.ToString());
                return;
            }
            if (obj.GetType() == typeof(DateTime))
            {
                cell.SetCellValue((DateTime)obj);
                return;
            }
            if (obj.GetType() == typeof(bool))
            {
                cell.SetCellValue((bool)obj);
                return;
            }
            // Fallback for unmatched types writes the ToString text.
            cell.SetCellValue(obj.ToString());
        }
        #endregion
        /// <summary>
        /// Set once cleanup has run, so a repeated Dispose call does nothing.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Runs the cleanup, then calls GC.SuppressFinalize so finalization is skipped for this
        /// object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // The stream is closed only when disposing is true; fs is cleared in either case.
                if (disposing)
                {
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                    }
                }
                fs = null;
                disposed = true;
            }
        }
    }
}
