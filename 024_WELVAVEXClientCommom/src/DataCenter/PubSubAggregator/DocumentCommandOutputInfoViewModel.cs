using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.PubSubAggregator
{
    /// <summary>
    /// 文件单指令导出 (DocumentCommandOutputInfoView): the document commands of the dates from
    /// BeginDate to EndDate (today by default), reloaded from the server (DocumentCommandDC,
    /// tdsecuL.3.85) on each query, newest document batch first. A record the server gave no
    /// date is kept, as the store holds the day's document commands.
    /// </summary>
    public class DocumentCommandOutputInfoViewModel : BindableBase
    {
        private DateTime beginDate = DateTime.Today;
        private DateTime endDate = DateTime.Today;
        private ObservableCollection<DocumentCommandData> infoList = new ObservableCollection<DocumentCommandData>();

        public DateTime BeginDate
        {
            get { return beginDate; }
            set { SetProperty(ref beginDate, value, "BeginDate"); }
        }

        public DateTime EndDate
        {
            get { return endDate; }
            set { SetProperty(ref endDate, value, "EndDate"); }
        }

        /// <summary>The listed document commands.</summary>
        public ObservableCollection<DocumentCommandData> InfoList
        {
            get { return infoList; }
            set { SetProperty(ref infoList, value, "InfoList"); }
        }

        /// <summary>The query button.</summary>
        public DelegateCommand QueryCommand
        {
            get { return new DelegateCommand(DoQuery); }
        }

        /// <summary>Reloads the document commands and lists those of the chosen dates.</summary>
        public void DoQuery()
        {
            DocumentCommandDC.Ins.Refresh();
            int begin = Convert.ToInt32(BeginDate.ToString("yyyyMMdd"));
            int end = Convert.ToInt32(EndDate.ToString("yyyyMMdd"));
            InfoList = new ObservableCollection<DocumentCommandData>(DocumentCommandDC.Ins
                .FindAll(d => d.CommandDate == 0 || (d.CommandDate >= begin && d.CommandDate <= end))
                .OrderByDescending(d => d.DocumentCommBatchNo));
        }

        /// <summary>
        /// Shows the grid's columns as saved for the screen, then lists the document commands.
        /// </summary>
        public void SetRadGridView(global::Telerik.Windows.Controls.RadGridView docCommandOutputView, string gridParentName)
        {
            GridFieldManager.InitGridField(gridParentName, docCommandOutputView);
            DoQuery();
        }

        public void SetFilterItems(global::Telerik.Windows.Data.DataItemCollection collection)
        {
        }

        public void UnInit()
        {
        }
    }
}
