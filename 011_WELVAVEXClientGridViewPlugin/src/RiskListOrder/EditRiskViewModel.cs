/*
 * Drives a dialog for entering risk-authorization remarks over a list of RiskListInfo rows. Init
 * copies the incoming rows, subscribes to each copy's remark changes and marks every row as
 * selected. When linked editing is on, a remark typed into a selected row is copied to all
 * selected rows. The view must supply its grid through SetRadGridView before the column-settings
 * and export commands run, since both act on that grid. OK closes the dialog only when every row
 * has a non-blank remark.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.SetParamDlg;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.GridViewPlugin.RiskListOrder
{
    public class EditRiskViewModel : LDWindowViewModel
    {
        private RadGridView gridView;
        private ObservableCollection<RiskListInfo> _orderInfos;
        /// <summary>
        /// Created up front and never null, so Init can add rows to it directly.
        /// </summary>
        private ObservableCollection<RiskListInfo> selectedItems = new ObservableCollection<RiskListInfo>();

        public ObservableCollection<RiskListInfo> OrderInfos
        {
            get
            {
                return _orderInfos;
            }
            set
            {
                SetProperty(ref _orderInfos, value);
            }
        }

        public ObservableCollection<RiskListInfo> SelectedItems
        {
            get
            {
                return selectedItems;
            }

            set
            {
                SetProperty(ref selectedItems, value);
            }
        }

        /// <summary>
        /// When true, OnRemarkChanged copies one row's remark to all selected rows.
        /// </summary>
        private bool _isLinkModify;
        public bool IsLinkModify
        {
            get
            {
                return _isLinkModify;
            }

            set
            {
                SetProperty(ref _isLinkModify, value);
            }
        }

        #region 自定义列
        private ICommand customColumnsCommand;
        /// <summary>
        /// Like the other commands here, it is created on first read and then reused.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                return customColumnsCommand;
            }
        }
        /// <summary>
        /// Opens the column settings dialog under the same "EditRiskListView" key that
        /// SetRadGridView uses to restore the saved columns.
        /// </summary>
        private void DoCustomColumn()
        {
            var model = new GridParamDlgViewModel("EditRiskListView", gridView);
            ShowDialog<GridParamDlgView>(model);
        }
        #endregion

        #region 加载gridview字段 根据之前保存的记录
        /// <summary>
        /// Keeps the grid for the custom-column and export commands, then applies the column layout
        /// saved under "EditRiskListView".
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField("EditRiskListView", gridView);
        }
        #endregion

        #region 导出
        private ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                    _exportDataCommand = new DelegateCommand(ExportData);
                return _exportDataCommand;
            }
        }
        /// <summary>
        /// Exports the grid stored by SetRadGridView and passes this view model as the second
        /// argument.
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }
        #endregion

        private ICommand _okCommand;
        public ICommand OKCommand
        {
            get
            {
                if (_okCommand == null)
                    _okCommand = new DelegateCommand(DoOk);
                return _okCommand;
            }
        }

        /// <summary>
        /// A remark that is null, empty or only whitespace counts as missing. The first such row
        /// shows an alert and returns, so the dialog stays open. With no rows the loop does nothing
        /// and the dialog closes at once.
        /// </summary>
        private void DoOk()
        { 
            foreach (var item in OrderInfos)
            {
                if(string.IsNullOrEmpty(item.Risk_exempt_remark?.Trim()))
                {
                    Alert("风控授权备注不能为空,请重新输入！");
                    return;
                }
            }
            this.Close(true); 
        }


        /// <summary>
        /// Each row is copied rather than used directly, so edits stay on the copies. The handler
        /// is attached after construction, so the copy constructor's own remark assignment calls
        /// nothing here.
        /// </summary>
        public void Init(List<RiskListInfo> riskListModels)
        {
          var riskListInfo = new List<RiskListInfo>();
          foreach(var item in riskListModels)
          {
            var risk =  new RiskListInfo(item);
            risk.OnRemarkChanged += OnRemarkChanged;
            riskListInfo.Add(risk);
          }

            this.OrderInfos = new ObservableCollection<RiskListInfo>(riskListInfo);
            // All rows start selected, so with linked editing on, the first remark change reaches
            // every row.
            foreach (var item in OrderInfos)
            {
                this.SelectedItems.Add(item);
            }

        }

        /// <summary>
        /// Called by a row whose remark was set. Example: with IsLinkModify true and rows whose
        /// risk_exempt_id is 7, 8 and 9 all selected, typing "ok" in row 8 sets "ok" on rows 7, 8
        /// and 9. If row 8 is not selected, or linking is off, no other row changes.
        /// </summary>
        private void OnRemarkChanged(RiskListInfo model)
        {
            var firstSelect = SelectedItems.FirstOrDefault(c => c.risk_exempt_id == model.risk_exempt_id);
            if (this.IsLinkModify   && firstSelect != null)
            {
                foreach (var item in SelectedItems)
                {
                    // needTrigger is cleared around each write, so these assignments do not call
                    // back into this method once for every row.
                    item.needTrigger = false;
                    item.Risk_exempt_remark = model.Risk_exempt_remark;
                    item.needTrigger = true;
                }
            }
        }

    }

}
