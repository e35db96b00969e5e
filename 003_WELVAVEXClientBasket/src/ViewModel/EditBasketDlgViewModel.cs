/*
 * Backs a dialog that either creates a basket (ActionType 0) or modifies an existing one
 * (ActionType 1). On save it copies the dialog fields into a request and sends it asynchronously.
 * The reply callback refreshes the shared basket data, rebuilds SelectedBasket from the dialog
 * values and closes the dialog with a true result; on a failed reply it shows an alert instead.
 * Each choice is a pair of radio booleans, and only the first of each pair is read: true becomes
 * code 1 and false becomes code 2. Every property change reruns the basket name validation and
 * re-queries the Save command. Save is enabled only while no validation error is stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using LDsdkDefineEx;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Data.Basket;


namespace WELVAVEX.Client.Basket.ViewModel
{
    public class EditBasketDlgViewModel : LDWindowViewModel, IDataErrorInfo
    {
        /// <summary>
        /// BasketModel
        /// </summary>
        private BasketModel _SelectedBasket;
        public BasketModel SelectedBasket
        {
            get
            {
                return this._SelectedBasket;
            }
            set
            {
                this.SetProperty(ref this._SelectedBasket, value, "SelectedBasket");
            }
        }

        /// <summary>
        /// 委托核查子界面回调
        /// </summary>
        public Action InitFocusAction;
        
        /// <summary>
        /// 标题
        /// </summary>
        string _WindowHeader = "新建篮子";

        /// <summary>
        /// The defaults are assigned before the PropertyChanged handler is attached, so they
        /// trigger no validation. The explicit Validate call at the end records the empty-name
        /// error, which keeps Save disabled until a name is entered.
        /// </summary>
        public EditBasketDlgViewModel()
        {
            //创建篮子
            this.ActionType = 0;

            //权重类型
            this.WeightType1 = true;
            // The second member of each pair is set as the complement of the first. Saving and
            // both callbacks read only the first member.
            this.WeightType2 = !this.WeightType1;

            //备用金
            this.ReplenishmentCash = 0;

            //篮子状态
            this.BasketStatus1 = true;
            this.BasketStatus2 = !this.BasketStatus1;

            //是否散户可见
            this.IsPublic1 = true;
            this.IsPublic2 = !this.IsPublic1;
            //保存
            this.SaveOrderCommand = new DelegateCommand<object>(this.Saving, this.CanSave);
            this.PropertyChanged += OnPropertyChanged;

            //validate
            Validate();
        }

        /// <summary>
        /// For an edit, the caller must set this before saving, because it is copied into the
        /// request. For a create, the add callback fills it from the first reply row.
        /// </summary>
        public UInt64 basket_id { get; set; }

        /// <summary>
        /// Only the modify request sends this value.
        /// </summary>
        public int compos_count { get; set; }
        /// <summary>
        /// 0 means create and 1 means modify. With any other value Saving builds and sends no
        /// request.
        /// </summary>
        public int ActionType { get; set; }

        /// <summary>
        /// The setter stores the text without raising PropertyChanged, so the header must be set
        /// before the view reads it.
        /// </summary>
        public string WindowHeader
        {
            get { return _WindowHeader; }
            set
            {
                _WindowHeader = value;

            }
        }

        /// <summary>
        /// 保存篮子设置
        /// </summary>
        /// <param name="obj">没用到的参数</param>
        private void Saving(object obj)
        {
            Operator opor = OperatorManager.Instance.GetOperatorInfo();

            // The create request carries the operator's company number and no basket id. The
            // modify request below carries basket_id and compos_count instead.
            if (this.ActionType == 0)
            {
                ReqFunctdsecuL_1_11DTO req = new ReqFunctdsecuL_1_11DTO(opor.CommonDTO);
                req.co_no = opor.CommonDTO.opor_co_no;
                req.basket_name = this.BasketName;
                // The basket status is sent as the string "1" or "2", while is_public and
                // weight_type are sent as the integers 1 or 2.
                req.basket_status = BasketStatus1 ? "1" : "2";
                req.is_public = IsPublic1 ? 1 : 2;
                req.weight_type = WeightType1 ? 1 : 2;
                req.cash_replace_amt = this.ReplenishmentCash;

                string errInfo;
                // When the send fails, IsBusy is cleared and the method returns. On success the
                // reply handler clears IsBusy later.
                if (!opor.TradeLogic.AsyncSend(req, out errInfo, req_AddOnReceviedCallBack, 5000))
                {
                    this.IsBusy = false;
                    return;
                }
            }
            else if (this.ActionType == 1)
            {
                ReqFunctdsecuL_1_12DTO req = new ReqFunctdsecuL_1_12DTO(opor.CommonDTO);

                req.basket_id = basket_id;
                req.basket_name = this.BasketName;
                req.weight_type = WeightType1 ? 1 : 2;
                req.is_public = IsPublic1 ? 1 : 2;
                req.compos_count = this.compos_count;
                req.basket_status = BasketStatus1 ? "1" : "2";
                req.cash_replace_amt = this.ReplenishmentCash;

                string errInfo;
                if (!opor.TradeLogic.AsyncSend(req, out errInfo, req_EditOnReceviedCallBack, 5000))
                {
                    this.IsBusy = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Runs when the reply arrives, on a thread chosen by the sender, which is why all UI work
        /// below is marshalled through the Dispatcher.
        /// </summary>
        private void req_AddOnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // Detaches itself from the request's event first, so a further signal on the same
            // request object does not run this handler again.
            req.OnReceviedCallBack -= req_AddOnReceviedCallBack;
            if (req.IsSuccess)
            {
                ((DictionaryDataCollection<ulong, BasketData>)BasketDC.Ins).Refresh();
                List<FunctdsecuL_1_11Model> results = TrdSecuPublic.GetFunctdsecuL_1_11Models(req, unpack);
                Operator opor = OperatorManager.Instance.GetOperatorInfo();
                // If the reply has no rows, basket_id and SelectedBasket keep their earlier
                // values, but the dialog still closes with true.
                if (results != null && results.Count > 0)
                {
                    basket_id = results[0].basket_id;
                    SelectedBasket = new BasketModel();
                    SelectedBasket.BasketId = basket_id;
                    SelectedBasket.BasketName = this.BasketName;
                    SelectedBasket.BasketStatus = BasketStatus1 ? "1" : "2";
                    SelectedBasket.ReplenishmentCash = this.ReplenishmentCash;
                    SelectedBasket.CompoCount = 0;
                    SelectedBasket.Ispublic = IsPublic1 ? 1 : 2;
                    SelectedBasket.IsSelected = false;
                    SelectedBasket.OporNo = opor.CommonDTO.opor_co_no;
                    SelectedBasket.WeightType = WeightType1 ? 1 : 2;
                }

                // BeginInvoke queues the close without blocking the reply thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Close(true);
                    this.IsBusy = false;
                }));
            }
            else
            {
                // Invoke, unlike BeginInvoke on the success path, waits until the alert code
                // finishes on the UI thread. IsBusy is cleared and the dialog stays open so the
                // user can retry.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Alert("添加失败：" + req.ErrorInfo + "\n原因：" + req.ErrorDeal);
                    this.IsBusy = false;
                }));
            }
        }

        /// <summary>
        /// Same flow as the add callback, except the basket id comes from the value set before
        /// saving rather than from the reply.
        /// </summary>
        private void req_EditOnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            req.OnReceviedCallBack -= req_EditOnReceviedCallBack;
            if (req.IsSuccess)
            {
                ((DictionaryDataCollection<ulong, BasketData>)BasketDC.Ins).Refresh();
                Operator opor = OperatorManager.Instance.GetOperatorInfo();
                SelectedBasket = new BasketModel();
                SelectedBasket.BasketId = basket_id;
                SelectedBasket.BasketName = this.BasketName;
                SelectedBasket.BasketStatus = BasketStatus1 ? "1" : "2";
                SelectedBasket.ReplenishmentCash = this.ReplenishmentCash;
                SelectedBasket.CompoCount = 0;
                SelectedBasket.Ispublic = IsPublic1 ? 1 : 2;
                SelectedBasket.IsSelected = false;
                SelectedBasket.OporNo = opor.CommonDTO.opor_co_no;
                SelectedBasket.WeightType = WeightType1 ? 1 : 2;

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Close(true);
                    this.IsBusy = false;
                }));
            }
            else
            {
                // The failure alert here includes ErrorInfo only, while the add path also appends
                // ErrorDeal.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Alert("修改失败:" + req.ErrorInfo);
                    this.IsBusy = false;
                }));
            }
        }

        /// <summary>
        /// 保存 - CanExecute
        /// </summary>
        private bool CanSave(object arg)
        {
            // BasketName is the only key Validate ever stores, so this is true exactly when the
            // name is non-blank and at most 32 characters long.
            return this.errors.Count == 0;
        }

        private ObservableCollection<DataCenter.BasketDataCenter.WeightType> weightTypes = new ObservableCollection<DataCenter.BasketDataCenter.WeightType>();

        public ObservableCollection<DataCenter.BasketDataCenter.WeightType> WeightTypes
        {
            get
            {
                return this.weightTypes;
            }
            set
            {
                this.SetProperty(ref this.weightTypes, value, "WeightTypes");
            }
        }

        private DataCenter.BasketDataCenter.WeightType selectedWeightType;

        public DataCenter.BasketDataCenter.WeightType SelectedWeightType
        {
            get { return this.selectedWeightType; }
            set { this.SetProperty(ref this.selectedWeightType, value, "SelectedWeightType"); }
        }

        /// <summary>
        /// 权重类型1
        /// </summary>
        private bool weightType1;
        public bool WeightType1
        {
            set
            {
                if (value != weightType1)
                {
                    this.SetProperty(ref this.weightType1, value, "WeightType1");
                }
            }

            get
            {
                return weightType1;
            }
        }

        /// <summary>
        /// 权重类型2
        /// </summary>
        private bool weightType2;
        public bool WeightType2
        {
            set
            {
                if (value != weightType2)
                {
                    this.SetProperty(ref this.weightType2, value, "WeightType2");
                }
            }

            get
            {
                return weightType2;
            }
        }

        /// <summary>
        /// 备用金
        /// </summary>
        private double _ReplenishmentCash;
        /// <summary>
        /// The value is sent as cash_replace_amt. The inequality guard means setting the same
        /// double again raises no notification.
        /// </summary>
        public double ReplenishmentCash
        {
            set
            {
                if (value != _ReplenishmentCash)
                {
                    this.SetProperty(ref this._ReplenishmentCash, value, "ReplenishmentCash");
                }
            }

            get
            {
                return _ReplenishmentCash;
            }
        }

        /// <summary>
        /// 篮子状态类型1
        /// </summary>
        private bool basketStatus1;
        public bool BasketStatus1
        {
            set
            {
                if (value != basketStatus1)
                {
                    this.SetProperty(ref this.basketStatus1, value, "BasketStatus1");
                }
            }

            get
            {
                return basketStatus1;
            }
        }

        /// <summary>
        /// 篮子状态类型2
        /// </summary>
        private bool basketStatus2;
        public bool BasketStatus2
        {
            set
            {
                if (value != basketStatus2)
                {
                    this.SetProperty(ref this.basketStatus2, value, "BasketStatus2");
                }
            }

            get
            {
                return basketStatus2;
            }
        }

        /// <summary>
        /// 可见类型1
        /// </summary>
        private bool isPublic1;
        public bool IsPublic1
        {
            set
            {
                if (value != isPublic1)
                {
                    this.SetProperty(ref this.isPublic1, value, "IsPublic1");
                }
            }

            get
            {
                return isPublic1;
            }
        }

        /// <summary>
        /// 可见类型2
        /// </summary>
        private bool isPublic2;
        public bool IsPublic2
        {
            set
            {
                if (value != isPublic2)
                {
                    this.SetProperty(ref this.isPublic2, value, "IsPublic2");
                }
            }

            get
            {
                return isPublic2;
            }
        }

        /// <summary>
        /// 保存-命令
        /// </summary>
        public DelegateCommand<object> SaveOrderCommand { get; private set; }

        /// <summary>
        /// 属性变化后重新校验
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs after every property change, including SelectedBasket and the radio flags.
            // Validation and the CanExecute refresh therefore follow each change.
            this.Validate();
            //命令责任人：通知UI变化
            this.SaveOrderCommand.RaiseCanExecuteChanged();
        }


        #region 判断输入是否合法
        string basketName;

        public string BasketName
        {
            get { return this.basketName; }
            set { this.SetProperty(ref this.basketName, value, "BasketName"); }
        }

        /// <summary>
        /// Returning null means there is never an object-level error; only per-property messages
        /// are reported through the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Maps a property name to its current error message. A key is present only while that
        /// property is invalid.
        /// </summary>
        private readonly IDictionary<string, string> errors = new Dictionary<string, string>();

        /// <summary>
        /// 绑定属性所需的检查机制
        /// </summary>
        public string this[string columnName]
        {
            // WPF calls this for each bound property that has validation enabled. Null means the
            // property is valid.
            get
            {
                if (errors.ContainsKey(columnName))
                {
                    return errors[columnName];
                }
                return null;
            }
            set
            {
                // Overwrites any earlier message for the same property.
                errors[columnName] = value;
            }
        }

        private void Validate()
        {
            // Checked in this order: a null, empty or whitespace-only name gives the first
            // message; a name of 33 characters gives the second; a name of exactly 32 characters
            // clears the error. Length counts UTF-16 units, so a Chinese character counts as one.
            if (string.IsNullOrWhiteSpace(this.BasketName))
            {
                this["BasketName"] = "篮子名称不能为空";
            }
            else if (this.BasketName.Length > 32)
            {
                this["BasketName"] = "篮子名称不能超过32个字符";
            }
            else
            {
                this.ClearError("BasketName");
            }
        }

        /// <summary>
        /// Leaves the dictionary unchanged when the key is absent.
        /// </summary>
        private void ClearError(string columnName)
        {
            if (errors.ContainsKey(columnName))
            {
                errors.Remove(columnName);
            }
        }
        #endregion
    }
}
