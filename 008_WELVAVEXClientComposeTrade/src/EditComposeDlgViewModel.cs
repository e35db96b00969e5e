/*
 * View model for a dialog that creates or edits a stock combination. The constructor picks add or
 * edit mode and the window header, seeds SelectedInfo and the public/private flags, and binds
 * SaveOrderCommand to Saving. Saving checks the name and code, then sends an add or edit request
 * asynchronously through the operator's TradeLogic. The matching callback then either closes the
 * dialog or shows the returned error, with both done on the UI thread through Dispatcher.
 */
using System;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;


namespace WELVAVEX.Client.ComposeTrade
{
    public class EditComposeDlgViewModel : LDWindowViewModel
    {
        /// <summary>
        /// opertype defaults to _Add; only _Add and _Edit set a header, so any other value keeps
        /// the field's initial header text.
        /// </summary>
        public EditComposeDlgViewModel(StockGroupUnitModel selectedinfo, OperType opertype = OperType._Add)
        {
            this.OperType = opertype;
            switch (OperType)
            {
                
                case OperType._Add:
                    WindowHeader = "组合新建";
                    break;
                case OperType._Edit:
                    WindowHeader = "组合修改";
                    // Only edit mode changes IsMod, from its initial true to false; add mode
                    // leaves it true.
                    this.IsMod = false;
                    break;
            }
            // A given model goes by ref with the backing field to CopyTProperty, bypassing the
            // SelectedInfo setter; with none, a new model that is public with an empty name is
            // used.
            if (selectedinfo != null)
                ClassHelper<StockGroupUnitModel>.CopyTProperty(selectedinfo, ref _SelectedInfo);
            else
                SelectedInfo = new StockGroupUnitModel() { IsPublic = 1, CombName = "" };
            // Only IsPublic == 1 counts as public, so a stored 2 opens the dialog as private;
            // IsPrivate is set as the inverse here only, since neither setter updates the other.
            IsPublic = SelectedInfo.IsPublic == 1;
            IsPrivate = !IsPublic;
            SaveOrderCommand = new DelegateCommand<object>(Saving);
        }

        private StockGroupUnitModel _SelectedInfo = new StockGroupUnitModel();
        public StockGroupUnitModel SelectedInfo
        {
            get
            {
                return _SelectedInfo;
            }
            set
            {
                this.SetProperty(ref this._SelectedInfo, value, "SelectedInfo");
            }
        }

        private OperType OperType { get; set; }

        private string _WindowHeader = "新建组合";
        public string WindowHeader
        {
            get
            {
                return _WindowHeader;
            }
            set
            {
                this.SetProperty(ref this._WindowHeader, value, "WindowHeader");
            }
        }

        private bool _IsMod = true;
        public bool IsMod
        {
            get
            {
                return _IsMod;
            }
            set
            {
                this.SetProperty(ref this._IsMod, value, "IsMod");
            }
        }

        private void Saving(object obj)
        {
            // The operator info supplies the common request header, the company number and the
            // TradeLogic that sends the request.
            var op = OperatorManager.Instance.GetOperatorInfo();
            string sErr;
            switch (OperType)
            {
                case OperType._Add:
                    // Add needs both name and code; null or "" fails, and this check comes first
                    // so the Length reads below never see null.
                    if ((string.IsNullOrEmpty(SelectedInfo.CombName) || string.IsNullOrEmpty(SelectedInfo.ComboCode)))
                    {
                        this.Alert("编号或名称不能为空!");
                        return;
                    }
                    // Each field allows at most 12 characters: a 12-character code passes, a
                    // 13-character code is rejected.
                    if (SelectedInfo.CombName.Length > 12 || SelectedInfo.ComboCode.Length > 12)
                    {
                        this.Alert("编号或名称长度不能超过12个字符!");
                        return;
                    }


                    var req = new ReqFunctdsecuL_1_31DTO(op.CommonDTO);
                    req.co_no = op.CommonDTO.opor_co_no;
                    req.comb_name = SelectedInfo.CombName;
                    req.combo_code = SelectedInfo.ComboCode;
                    // Encodes visibility as 1 for public and 2 for private, e.g. IsPublic false
                    // sends 2.
                    req.is_public = IsPublic ? 1 : 2;
                    // When the send fails at once no callback follows, so the busy state is
                    // cleared here; on success the callback clears it.
                    if (!op.TradeLogic.AsyncSend(req, out sErr, req_AddOnReceviedCallBack))
                        this.IsBusy = false;
                    break;
                case OperType._Edit:
                    // Edit checks only the name for emptiness; the record is picked by RowId, sent
                    // as combo_id.
                    if (string.IsNullOrEmpty(SelectedInfo.CombName))
                    {
                        this.Alert("名称不能为空!");
                        return;
                    }
                    if (SelectedInfo.CombName.Length > 12 || SelectedInfo.ComboCode.Length > 12)
                    {
                        this.Alert("名称长度不能超过12个字符!");
                        return;
                    }

                    var req1 = new ReqFunctdsecuL_1_32DTO(op.CommonDTO);
                    req1.combo_id = SelectedInfo.RowId;
                    req1.combo_code = SelectedInfo.ComboCode;
                    req1.comb_name = SelectedInfo.CombName;
                    req1.is_public = IsPublic ? 1 : 2;
                    if (!op.TradeLogic.AsyncSend(req1, out sErr, req_EditOnReceviedCallBack))
                        this.IsBusy = false;
                    break;
            }
        }

        /// <summary>
        /// 添加请求返回
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpack"></param>
        private void req_AddOnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // Detaching the handler from the request means later raises of its event no longer
            // reach this method.
            req.OnReceviedCallBack -= req_AddOnReceviedCallBack;
            if (req.IsSuccess)
            {
                // On success BeginInvoke queues the close and busy reset on the UI thread without
                // making the callback wait.
                Dispatcher.BeginInvoke(new Action(() =>
                {

                    this.Close(true);
                    this.IsBusy = false;
                }));
            }
            else
            {
                // On failure Invoke makes the callback wait until the alert call on the UI thread
                // returns, and the dialog stays open.
                Dispatcher.Invoke(new Action(() =>
                {
                    this.Alert("添加失败：" + req.ErrorInfo);
                    this.IsBusy = false;
                }));
            }
        }

        /// <summary>
        /// 修改请求返回
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpack"></param>
        private void req_EditOnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // Follows the add callback, but for the edit request and with its own message.
            req.OnReceviedCallBack -= req_EditOnReceviedCallBack;
            if (req.IsSuccess)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {

                    this.Close(true);
                    this.IsBusy = false;
                }));

            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    this.Alert("修改失败:" + req.ErrorInfo);
                    this.IsBusy = false;
                }));

            }

        }

        private bool isPublic;
        /// <summary>
        /// Saving reads only IsPublic to build is_public; IsPrivate is kept for binding.
        /// </summary>
        public bool IsPublic
        {
            get
            {
                return isPublic;
            }
            set
            {
                this.SetProperty(ref this.isPublic, value, "IsPublic");
            }
        }

        private bool isPrivate;
        public bool IsPrivate
        {
            get
            {
                return isPrivate;
            }
            set
            {
                this.SetProperty(ref this.isPrivate, value, "IsPrivate");
            }
        }

        /// <summary>
        /// Set once in the constructor to run Saving, which ignores the command parameter.
        /// </summary>
        public DelegateCommand<object> SaveOrderCommand { get; private set; }

    }
}
