/*
 * Keeps a list of baskets for the view and lets the user reload, add, edit, change the status of,
 * and delete them. Init sends an asynchronous query, and its callback filters the rows into
 * BasketActivateInfos and then replaces BasketInfos on the dispatcher. Deletion sends one request
 * per selected basket and tracks the replies with the shared count field: each send adds one, and
 * each reply or failed send takes one away under _lock. Work polls count and signals resetEvent
 * once it reaches zero, while DelBasket blocks on that event for up to ten seconds. Selection
 * changes and edits publish this view model through the event aggregator.
 */
using WELVAVEX.Client.Basket.View;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace WELVAVEX.Client.Basket.ViewModel
{
	public class ManagementOfBasketViewModel : LDViewModelBase
	{
		/// <summary>
		/// Starts unsignalled and is reset before each delete batch; Work sets it once every
		/// outstanding delete has been accounted for.
		/// </summary>
		private AutoResetEvent resetEvent = new AutoResetEvent(initialState: false);

		/// <summary>
		/// Keeps Work polling; cleared either when count reaches zero or when DelBasket times out.
		/// </summary>
		private bool isWork = true;

		private string errorInfo = string.Empty;

		/// <summary>
		/// Success and error messages for the current delete batch; both lists are replaced at the
		/// start of every batch, and their sizes decide how the batch ends.
		/// </summary>
		private List<string> delsuccess = new List<string>();

		private List<string> delerr = new List<string>();

		/// <summary>
		/// Tallies for the status-change batch; MoifyCount is the number of requests sent, and
		/// req_EditOnReceviedCallBack compares the other two against it.
		/// </summary>
		private int MoifyCount;

		private int SuccessCount;

		private int FailCount;

		private ICommand addBasketCommand;

		private List<BasketModel> deledBasketList;

		/// <summary>
		/// Number of delete requests still waiting for an answer in the current batch.
		/// </summary>
		private int count;

		/// <summary>
		/// Reused by every load: the callback clears and refills it, then copies it into a new
		/// BasketInfos collection.
		/// </summary>
		private List<BasketModel> basketActivateInfos = new List<BasketModel>();

		private ObservableCollection<BasketModel> basketInfos;

		private ObservableCollection<WeightTypeModel> weightTypes;

		private ObservableCollection<IsPublicModel> isPublic;

		private BasketModel _SelectedItem;

		private ObservableCollection<BasketModel> selectedItems = new ObservableCollection<BasketModel>();

		/// <summary>
		/// Static, so the delete counters of every instance share this one lock.
		/// </summary>
		private static object _lock = new Object();

		public DelegateCommand<object> RefreshCommand
		{
			get;
			private set;
		}

		public DelegateCommand<object> ModifyBasketCommand
		{
			get;
			private set;
		}

		public DelegateCommand<object> ModifyBasketStatusCommand
		{
			get;
			private set;
		}

		public DelegateCommand<object> DelBasketCommand
		{
			get;
			private set;
		}

		public ICommand AddBasketCommand
		{
			get
			{
				if (this.addBasketCommand == null)
				{
					this.addBasketCommand = new DelegateCommand(AddBasket);
				}
				return this.addBasketCommand;
			}
		}

		public ObservableCollection<BasketModel> BasketInfos
		{
			get
			{
				if (this.basketInfos == null)
				{
					this.basketInfos = new ObservableCollection<BasketModel>();
				}
				return this.basketInfos;
			}
			set
			{
				base.SetProperty(ref this.basketInfos, value, "BasketInfos");
			}
		}

		public List<BasketModel> BasketActivateInfos
		{
			get
			{
				return this.basketActivateInfos;
			}
			set
			{
				base.SetProperty(ref this.basketActivateInfos, value, "BasketActivateInfos");
			}
		}

		public ObservableCollection<WeightTypeModel> WeightTypes
		{
			get
			{
				if (this.weightTypes == null)
				{
					this.weightTypes = new ObservableCollection<WeightTypeModel>(WeightTypeModel.GetList());
				}
				return this.weightTypes;
			}
		}

		public ObservableCollection<IsPublicModel> IsPublics
		{
			get
			{
				if (this.isPublic == null)
				{
					this.isPublic = new ObservableCollection<IsPublicModel>(IsPublicModel.GetList());
				}
				return this.isPublic;
			}
		}

		public BasketModel SelectedItem
		{
			get
			{
				return this._SelectedItem;
			}
			set
			{
				base.SetProperty(ref this._SelectedItem, value, "SelectedItem");
				// Publishes on every assignment, including when SetProperty leaves the value
				// unchanged.
				DoSendAsync();
			}
		}

		public ObservableCollection<BasketModel> SelectedItems
		{
			get
			{
				if (this.selectedItems == null)
				{
					this.selectedItems = new ObservableCollection<BasketModel>();
				}
				return this.selectedItems;
			}
		}

		/// <summary>
		/// The PropertyChanged hook re-evaluates both commands' CanExecute after any property
		/// change; Init starts the first load.
		/// </summary>
		public ManagementOfBasketViewModel()
		{
			this.ModifyBasketCommand = new DelegateCommand<object>(ModifyBasket, CanModify);
			this.ModifyBasketStatusCommand = new DelegateCommand<object>(ModeifBasketStatus);
			base.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
			this.DelBasketCommand = new DelegateCommand<object>(DelBasket, CanDel);
			RefreshCommand = new DelegateCommand<object>(RefreshBasket);
			Init();
		}

		private bool CanDel(object arg)
		{
			return true;
		}

		private void RefreshBasket(object obj)
		{
			Init();
		}

		/// <summary>
		/// Opens the dialog in edit mode with paired flags, e.g. BasketStatus "1" gives
		/// BasketStatus1 true and BasketStatus2 false. On OK it copies the results back into the
		/// same SelectedItem object, taking ReplenishmentCash from the dialog view model rather
		/// than from SelectedBasket, and then publishes.
		/// </summary>
		private void ModifyBasket(object obj)
		{
			if (this.SelectedItem != null)
			{
				BasketModel basketModel = this.SelectedItem;
				EditBasketDlgViewModel viewModel = new EditBasketDlgViewModel();
				viewModel.ActionType = 1;
				viewModel.WindowHeader = "编辑篮子";
				viewModel.BasketName = basketModel.BasketName;
				viewModel.BasketStatus1 = ((basketModel.BasketStatus == "1") ? true : false);
				viewModel.BasketStatus2 = !viewModel.BasketStatus1;
				viewModel.IsPublic1 = ((basketModel.Ispublic == 1) ? true : false);
				viewModel.IsPublic2 = !viewModel.IsPublic1;
				viewModel.ReplenishmentCash = basketModel.ReplenishmentCash;
				viewModel.WeightType1 = ((basketModel.WeightType == 1) ? true : false);
				viewModel.WeightType2 = !viewModel.WeightType1;
				viewModel.basket_id = basketModel.BasketId;
				viewModel.compos_count = basketModel.CompoCount;
				bool? flag = base.ShowDialog<EditBasketDlgView>(viewModel);
				if (flag == true)
				{
					BasketModel checkedInfo = new BasketModel();
					SelectedItem.BasketName = viewModel.SelectedBasket.BasketName;
					SelectedItem.BasketStatus = viewModel.SelectedBasket.BasketStatus;
					SelectedItem.CompoCount = viewModel.SelectedBasket.CompoCount;
					SelectedItem.Ispublic = viewModel.SelectedBasket.Ispublic;
					SelectedItem.ReplenishmentCash = viewModel.ReplenishmentCash;
					SelectedItem.OporNo = viewModel.SelectedBasket.OporNo;
					SelectedItem.WeightType = viewModel.SelectedBasket.WeightType;
					DoSendAsync();
				}
			}
		}

		/// <summary>
		/// BeginInvoke runs the delegate off the calling thread, and InvokeUI moves the publish
		/// back onto the UI thread, so callers return without waiting for subscribers.
		/// </summary>
		private void DoSendAsync()
		{
			new Action(delegate
			{
				base.Dispatcher.InvokeUI(delegate
				{
					base.EventAggregator.GetEvent<PubSubEvent<ManagementOfBasketViewModel>>().Publish(this);
				}, "DoSendAsync");
			}).BeginInvoke(null, null);
		}

		/// <summary>
		/// In create mode (ActionType 0), an accepted basket goes to the top of the list, and
		/// assigning SelectedItem also publishes it.
		/// </summary>
		private void AddBasket()
		{
			EditBasketDlgViewModel viewModel = new EditBasketDlgViewModel();
			viewModel.ActionType = 0;
			bool? flag = base.ShowDialog<EditBasketDlgView>(viewModel);
			if (flag == true)
			{
				BasketModel checkedInfo = new BasketModel();
				checkedInfo.BasketId = viewModel.SelectedBasket.BasketId;
				checkedInfo.BasketName = viewModel.SelectedBasket.BasketName;
				checkedInfo.BasketStatus = viewModel.SelectedBasket.BasketStatus;
				checkedInfo.CompoCount = viewModel.SelectedBasket.CompoCount;
				checkedInfo.Ispublic = viewModel.SelectedBasket.Ispublic;
				checkedInfo.ReplenishmentCash = viewModel.ReplenishmentCash;
				checkedInfo.IsSelected = false;
				checkedInfo.OporNo = viewModel.SelectedBasket.OporNo;
				checkedInfo.WeightType = viewModel.SelectedBasket.WeightType;
				BasketInfos.Insert(0, checkedInfo);
				SelectedItem = checkedInfo;
			}
		}

		private bool CanModify(object arg)
		{
			return this.SelectedItem != null;
		}

		/// <summary>
		/// Polls every 10 ms until all replies are counted or isWork is cleared from outside.
		/// </summary>
		private void Work()
		{
			while (this.isWork)
			{
				if (this.count <= 0)
				{
					this.resetEvent.Set();
					this.isWork = false;
					break;
				}
				Thread.Sleep(10);
			}
		}

		private void DelBasket(object obj)
		{
			string message = "";
			// With nothing multi-selected, the single SelectedItem becomes the batch.
			if (SelectedItems != null && SelectedItems.Count == 0 && this.SelectedItem != null)
			{
				SelectedItems.Add(SelectedItem);
			}
			if (SelectedItems.Count == 0)
			{
				base.Alert("请选择要删除的项!");
				return;
			}
			bool? flag = base.Confirm("是否要删除!");
			if (flag.Value)
			{
				deledBasketList = new List<BasketModel>();
				resetEvent.Reset();
				isWork = true;
				count = 0;
				delsuccess = new List<string>();
				delerr = new List<string>();
				errorInfo = string.Empty;
				// Iterates over a copy, so changes to SelectedItems during sending do not disturb
				// the loop.
				List<BasketModel> sItemList = SelectedItems.ToList();
				foreach (BasketModel item in sItemList)
				{
					lock (_lock)
					{
						// Counted before sending, so the decrement made in Del on a send failure,
						// or in a callback, always has a matching increment.
						count++;
					}
					Del(item);
				}
			}
			else
			{
				return;
			}
			// Work starts only after all requests are issued. Example: 3 baskets with 1 failed
			// send gives count 3, then 2, then 0 after the two replies.
			Task.Run(delegate
			{
				Work();
			});
			// Blocks this thread for up to 10000 ms; on timeout it records errorInfo and stops
			// Work, and the outcome uses whatever replies have arrived so far.
			if (!resetEvent.WaitOne(10000))
			{
				errorInfo = "删除返回超时!";
				isWork = false;
			}
			message = "";
			// Example: 1 error and 2 successes gives the error header, one error line, and then
			// the success count.
			if (delerr.Count > 0)
			{
				message = "错误信息为:\n\r";
				foreach (string delerrItem in delerr)
				{
					message = message + delerrItem + "\n\r";
				}
			}
			if (delsuccess.Count > 0)
			{
				message += $"成功删除了 {delsuccess.Count} 条信息";
			}
			// If every selected basket was deleted, they are removed locally; on partial success
			// the whole list is reloaded from the server and the messages are shown. If no basket
			// was deleted, the list is left as it is and the errors are shown.
			if (delsuccess.Count == SelectedItems.Count)
			{
				// Removal is by reference, so it only affects objects that are in BasketInfos.
				List<BasketModel> sItemList2 = SelectedItems.ToList();
				foreach (BasketModel bm in sItemList2)
				{
					BasketInfos.Remove(bm);
				}
				DoSendAsync();
			}
			else if (delsuccess.Count < SelectedItems.Count && delsuccess.Count > 0)
			{
				Init();
				DoSendAsync();
				base.Alert(message);
			}
			else
			{
				// Covers the case of zero successes; errorInfo is non-empty only after a timeout.
				base.Alert((errorInfo + "\n\r" + message).Trim());
			}
			base.IsBusy = false;
		}

		/// <summary>
		/// StrTag carries the basket id so the callback can find the basket again. If AsyncSend
		/// returns false, no reply will come, so the error is recorded and count is decremented
		/// here.
		/// </summary>
		private void Del(BasketModel item)
		{
			Operator @operator = OperatorManager.Instance.GetOperatorInfo();
			ReqFunctdsecuL_1_13DTO dto = new ReqFunctdsecuL_1_13DTO(@operator.CommonDTO);
			dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
			dto.basket_id = item.BasketId;
			dto.StrTag = item.BasketId.ToString();
			string error = "";
			if (!@operator.TradeLogic.AsyncSend(dto, out error, req_OnDelReceviedCallBack, 5000))
			{
				lock (_lock)
				{
					delerr.Add("删除[" + item.BasketName + "]时发送失败!");
					count--;
				}
			}
		}

		private void req_OnDelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
		{
			// Unsubscribes itself from the request.
			req.OnReceviedCallBack -= req_OnDelReceviedCallBack;
			if (req.IsSuccess)
			{
				// A successful reply counts as a success only if a basket with the tagged id is
				// still in BasketInfos; otherwise it is recorded as an error.
				BasketModel bsm = BasketInfos.FirstOrDefault((BasketModel p) => p.BasketId.ToString() == req.StrTag);
				if (bsm != null)
				{
					lock (_lock)
					{
						delsuccess.Add(string.Format("删除成功!"));
						count--;
					}
				}
				else
				{
					delerr.Add(string.Format("删除异常!"));
					count--;
				}
			}
			else
			{
				lock (_lock)
				{
					delerr.Add(string.Format("删除失败!ErrorCode={0},ErrorInfo={1}", req.ErrorCode, req.ErrorInfo));
					count--;
				}
			}
		}

		/// <summary>
		/// Raising CanExecuteChanged here keeps ModifyBasketCommand disabled while SelectedItem is
		/// null.
		/// </summary>
		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ModifyBasketCommand.RaiseCanExecuteChanged();
			DelBasketCommand.RaiseCanExecuteChanged();
		}

		private void ModeifBasketStatus(object obj)
		{
			ChangBasketStatus();
		}

		/// <summary>
		/// Sends one ReqFunctdsecuL_1_12DTO per selected basket carrying that basket's current
		/// fields. It does not wait for replies; MoifyCount is set before sending so the callback
		/// knows when the batch is complete.
		/// </summary>
		private void ChangBasketStatus()
		{
			if (SelectedItems != null && SelectedItems.Count == 0 && this.SelectedItem != null)
			{
				SelectedItems.Add(SelectedItem);
			}
			if (SelectedItems != null && SelectedItems.Count != 0)
			{
				MoifyCount = SelectedItems.Count;
				SuccessCount = 0;
				FailCount = 0;
				foreach (BasketModel item in SelectedItems)
				{
					Operator @operator = OperatorManager.Instance.GetOperatorInfo();
					ReqFunctdsecuL_1_12DTO dto = new ReqFunctdsecuL_1_12DTO(@operator.CommonDTO);
					dto.basket_id = item.BasketId;
					dto.basket_name = item.BasketName;
					dto.weight_type = item.WeightType;
					dto.is_public = item.Ispublic;
					dto.compos_count = item.CompoCount;
					dto.basket_status = item.BasketStatus;
					string error = "";
					@operator.TradeLogic.AsyncSend(dto, out error, req_EditOnReceviedCallBack, 5000);
				}
			}
		}

		private void req_EditOnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
		{
			if (req.IsSuccess)
			{
				SuccessCount++;
			}
			else
			{
				FailCount++;
				MessageLogCenter.Instance.AddErrorMessage(req.ErrorDeal, 0, 0);
				LogHelper.Logger.Debug(req.ErrorInfo + req.ErrorDeal);
			}
			// The summary is written once, when the replies add up to MoifyCount; e.g. 3 sent, 2
			// succeeded and 1 failed triggers it on the third reply.
			if (SuccessCount + FailCount == MoifyCount)
			{
				MessageLogCenter.Instance.AddErrorMessage($"共{MoifyCount}条数据发送成功,{SuccessCount}条处理成功，{FailCount}条处理失败", 0, 1);
			}
		}

		/// <summary>
		/// Requests the basket list with row_count -1; the reply is handled by
		/// req_OnReceviedCallBack.
		/// </summary>
		public void Init()
		{
			Operator @operator = OperatorManager.Instance.GetOperatorInfo();
			ReqFunctdsecuL_1_14DTO dto = new ReqFunctdsecuL_1_14DTO(@operator.CommonDTO);
			dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
			dto.row_count = -1;
			string error = "";
			@operator.TradeLogic.AsyncSend(dto, out error, req_OnReceviedCallBack, 5000);
		}

		private void req_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
		{
			req.OnReceviedCallBack -= req_OnReceviedCallBack;
			if (req.IsSuccess)
			{
				List<FunctdsecuL_1_14Model> BasketList = TrdSecuPublic.GetFunctdsecuL_1_14Models(req, unpacker);
				Operator @operator = OperatorManager.Instance.GetOperatorInfo();
				BasketActivateInfos.Clear();
				foreach (FunctdsecuL_1_14Model item in BasketList)
				{
					// Keeps a row unless is_public is 2 and the row belongs to another operator;
					// e.g. is_public 2 with a different opor_no is skipped.
					if (item.is_public != 2 || item.opor_no == @operator.CommonDTO.operator_no)
					{
						BasketModel bm = new BasketModel();
						bm.BasketName = item.basket_name;
						bm.BasketId = item.basket_id;
						bm.BasketStatus = item.basket_status;
						bm.CompoCount = item.compos_count;
						bm.ReplenishmentCash = item.cash_replace_amt;
						bm.Ispublic = item.is_public;
						bm.OporNo = item.opor_no;
						bm.WeightType = item.weight_type;
						BasketActivateInfos.Add(bm);
					}
				}
				// A new collection is built and assigned on the dispatcher so SetProperty notifies
				// bindings of the new instance.
				base.Dispatcher.BeginInvoke(new Action(delegate
				{
					BasketInfos = new ObservableCollection<BasketModel>(BasketActivateInfos);
				}), "req_OnReceviedCallBack");
			}
		}
	}
}
