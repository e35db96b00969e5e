/*
 * Builds a list of per-stock, per-account quantities for generating orders or instructions from
 * one of three sources: the chosen accounts' current holdings (plain or combo), the components of
 * a saved basket, or an imported Excel file. The constructor copies the init parameter and Init
 * loads the quantity-type choices, the holdings and the baskets. The view then hands over its
 * grids through one of the Set*RadGridView methods, because the Filiter* properties stay empty
 * until a grid is set. The calc commands build a shared SwitchParam in GetCalcParam and pass the
 * visible rows to SwitchTradeBaseModel. The OK command checks for zero quantities, records
 * ListType and closes, after which the caller reads GetList and GetCalcParam.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Models;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.GroupTrade;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Telerik.Windows.Controls;
using Spire.Xls;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.PanKou;
using CodeData = WELVAVEX.Client.DataCenter.Data.CodeData;
using PosiData = WELVAVEX.Client.DataCenter.Data.PosiData;
using Attribute = WELVAVEX.Client.Commom.Extensions.Attribute;
using System.IO;
using DC = WELVAVEX.Client.DataCenter.DC;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace TradeBase
{
	/// <summary>
	/// Dialog view model. Each source has its own row collection, its own quantity-type and
	/// allotment selectors, and its own volume input settings (value, unit, step, decimals,
	/// maximum). Choosing a quantity type resets that source's volume input.
	/// </summary>
	public class SwtichCreateBaseViewModel : LDWindowViewModel
	{
		/// <summary>
		/// Copied from SwitchInitParam.IsAccountGroup. When true, both allotment lists put "账户权重"
		/// (account weight) first, so it becomes the default selection.
		/// </summary>
		private bool IsAccountGroup;
		/// <summary>
		/// Raised by PosiCalc with 1 and by BasketCalc with 2 once the model has computed
		/// quantities. It is invoked without a subscriber check, so the view must attach a handler
		/// before either calc command runs.
		/// </summary>
		public event GridViewAggregateCaclHandler GridViewAggregateCaclEvent;

		public delegate void GridViewAggregateCaclHandler(int OperWay);

		/// <summary>
		/// Both IsComm and IsCommand take param.IsCommand in the constructor, and IsOrder is set to
		/// the opposite of IsComm there. Setting IsComm later does not update IsOrder.
		/// </summary>
		private bool _isComm = false;

		public bool IsComm
		{
			get
			{
				return _isComm;
			}
			set
			{
				SetProperty(ref _isComm, value, "IsComm");
			}
		}

		private bool _isOrder = false;

		public bool IsOrder
		{
			get
			{
				return _isOrder;
			}
			set
			{
				SetProperty(ref _isOrder, value, "IsOrder");
			}
		}

		/// <summary>
		/// Default button caption. Init replaces it with a buy- or sell-specific caption when the
		/// margin-trading layout is shown.
		/// </summary>
		private string _NomarlTitle = "生成";

		public string NomarlTitle
		{
			get
			{
				return _NomarlTitle;
			}
			set
			{
				SetProperty(ref _NomarlTitle, value, "NomarlTitle");
			}
		}

		/// <summary>
		/// Import caption, replaced by Init together with NomarlTitle.
		/// </summary>
		private string _NomalImportTitle = "导入";

		public string NomalImportTitle
		{
			get
			{
				return _NomalImportTitle;
			}
			set
			{
				SetProperty(ref _NomalImportTitle, value, "NomalImportTitle");
			}
		}

		private bool _IsCleanOtherPosi;

		public bool IsCleanOtherPosi
		{
			get
			{
				return _IsCleanOtherPosi;
			}
			set
			{
				SetProperty(ref _IsCleanOtherPosi, value, "IsCleanOtherPosi");
			}
		}

		/// <summary>
		/// Decides whether messages say "指令" (instruction) or "订单" (order). GetCalcParam copies it
		/// into calcParam.IsCommand.
		/// </summary>
		private bool _isCommand = false;

		public bool IsCommand
		{
			get
			{
				return _isCommand;
			}
			set
			{
				SetProperty(ref _isCommand, value, "IsCommand");
			}
		}

		/// <summary>
		/// Panel height for the holdings option area. Init raises it to 180 when IsShowRZRQ is
		/// turned on.
		/// </summary>
		private int _ByHoldHeight = 110;

		public int ByHoldHeight
		{
			get
			{
				return _ByHoldHeight;
			}
			set
			{
				SetProperty(ref _ByHoldHeight, value, "ByHoldHeight");
			}
		}

		/// <summary>
		/// Basket option area height. Init raises it to 200 together with ByHoldHeight.
		/// </summary>
		private int _ByBasketHeight = 160;

		public int ByBasketHeight
		{
			get
			{
				return _ByBasketHeight;
			}
			set
			{
				SetProperty(ref _ByBasketHeight, value, "ByBasketHeight");
			}
		}

		/// <summary>
		/// Turned on by Init only when some account has AssetAccoType 5 and no combo is selected
		/// for the client type. In target mode it makes GetCalcParam derive the directions from the
		/// IsSelect* flags, and in GetBasketComposInfos it keeps components the account does not
		/// hold.
		/// </summary>
		private bool _isShowRZRQ;

		public bool IsShowRZRQ
		{
			get
			{
				return _isShowRZRQ;
			}
			set
			{
				SetProperty(ref _isShowRZRQ, value, "IsShowRZRQ");
			}
		}

		/// <summary>
		/// The buy-side radio flags are read in priority order by GetCalcParam: normal buy gives 1,
		/// RZ buy gives 5, then IsSelectHQBuyEx true gives 25 and false gives 8.
		/// </summary>
		private bool _isSelectNomalBuy = true;

		public bool IsSelectNomalBuy
		{
			get
			{
				return _isSelectNomalBuy;
			}
			set
			{
				SetProperty(ref _isSelectNomalBuy, value, "IsSelectNomalBuy");
			}
		}

		private bool _isSelectRZBuy;

		public bool IsSelectRZBuy
		{
			get
			{
				return _isSelectRZBuy;
			}
			set
			{
				SetProperty(ref _isSelectRZBuy, value, "IsSelectRZBuy");
			}
		}

		private bool _isSelectHQBuy;

		public bool IsSelectHQBuy
		{
			get
			{
				return _isSelectHQBuy;
			}
			set
			{
				SetProperty(ref _isSelectHQBuy, value, "IsSelectHQBuy");
			}
		}

		/// <summary>
		/// The backing field for IsSelectHQBuyEx carries the name _isSelectRZBuyEx. It is separate
		/// from _isSelectRZBuy, which backs IsSelectRZBuy.
		/// </summary>
		private bool _isSelectRZBuyEx;

		public bool IsSelectHQBuyEx
		{
			get
			{
				return _isSelectRZBuyEx;
			}
			set
			{
				SetProperty(ref _isSelectRZBuyEx, value, "IsSelectHQBuyEx");
			}
		}

		/// <summary>
		/// The sell-side flags are read by GetCalcParam: normal sell gives 2, RQ sell gives 6, and
		/// any other choice gives 7.
		/// </summary>
		private bool _isSelectNomalSell = true;

		public bool IsSelectNomalSell
		{
			get
			{
				return _isSelectNomalSell;
			}
			set
			{
				SetProperty(ref _isSelectNomalSell, value, "IsSelectNomalSell");
			}
		}

		private bool _isSelectRQSell;

		public bool IsSelectRQSell
		{
			get
			{
				return _isSelectRQSell;
			}
			set
			{
				SetProperty(ref _isSelectRQSell, value, "IsSelectRQSell");
			}
		}

		/// <summary>
		/// GetCalcParam does not read this flag. The value 7 results whenever neither
		/// IsSelectNomalSell nor IsSelectRQSell is set.
		/// </summary>
		private bool _isSelectHKSell;

		public bool IsSelectHKSell
		{
			get
			{
				return _isSelectHKSell;
			}
			set
			{
				SetProperty(ref _isSelectHKSell, value, "IsSelectHKSell");
			}
		}

		/// <summary>
		/// Init sets it to 1 for BUY and 2 for SELL, and it stays 0 for other directions. It is
		/// stamped onto every loaded row's Dir.
		/// </summary>
		private int _orderDir = 0;

		/// <summary>
		/// Sum of the accounts' WeightRatio, computed once in Init and copied into each
		/// SwitchParam. It is 0 when there are no accounts.
		/// </summary>
		private double TotalAccountWeight;

		/// <summary>
		/// Performs the quantity calculations (CalcQty, CalcAccountQty) and turns an imported
		/// DataTable into rows.
		/// </summary>
		private SwitchTradeBaseModel Model = new SwitchTradeBaseModel();

		private ObservableCollection<CalcPositionInfo> positionInfos = new ObservableCollection<CalcPositionInfo>();

		public ObservableCollection<CalcPositionInfo> PositionInfos
		{
			get
			{
				return positionInfos;
			}
			set
			{
				SetProperty(ref positionInfos, value, "PositionInfos");
			}
		}

		/// <summary>
		/// Rows of PositionInfos that the holdings grid currently contains, so rows hidden by grid
		/// filtering drop out. It is an empty collection until SetRadGridView or SetGoalRadGridView
		/// supplies the grid. The query is lazy, so every enumeration re-checks the grid.
		/// </summary>
		public IEnumerable<CalcPositionInfo> FiliterPosiItems
		{
			get
			{
				if (positionGridView != null)
				{
					return from o in PositionInfos
						where positionGridView.Items.Contains(o)
						select o;
				}
				return new ObservableCollection<CalcPositionInfo>();
			}
		}

		/// <summary>
		/// The source last used: set by GetCalcParam and by PosiOk, BasketOk and FileOk, and read
		/// by GetList. Per-row ratio edits also set it to Posi through ParamCalcQty.
		/// </summary>
		private ListType ListType;

		private List<AccountItem> accounts;

		/// <summary>
		/// Created on first use and then reused. Each GetCalcParam call overwrites its fields and
		/// replaces its two dictionaries, so anything holding the object sees the latest
		/// calculation's settings.
		/// </summary>
		private SwitchParam calcParam;

		private ConfigType _configType;

		private ClientType _clientType;

		private int _dir;

		/// <summary>
		/// DataTable read from the last imported workbook. It is passed to the model and kept until
		/// the next import.
		/// </summary>
		private DataTable _dt;

		private ICommand isPosiAllSelectedCommand;

		private bool isPosiAllSelected;

		/// <summary>
		/// Optional callback forwarded from PosiSelectedChanged after the select-all flag has been
		/// updated.
		/// </summary>
		private System.Action<object, bool> OnPosiSelectedChanged;

		private bool _isShowPosiAllotType;

		private ObservableCollection<OrderQtyTypeInfo> _posiAllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();

		private OrderQtyTypeInfo _posiAllotTypeInfo;

		private ObservableCollection<OrderQtyTypeInfo> _posiQtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();

		private OrderQtyTypeInfo _posiQtyTypeInfo;

		private double volume_posi;

		private string volumeUnit_posi;

		/// <summary>
		/// Initial holdings input: step 100 and maximum 100. OnPosiQtyTypeChanged overwrites these
		/// as soon as a quantity type is selected.
		/// </summary>
		private double volumeStepValue_posi = 100.0;

		private int volumeDecimal_posi;

		private double? volumeMaxnum_posi = 100.0;

		/// <summary>
		/// Mirrors whether the selected basket has WeightType 1. UnWightType always holds the
		/// opposite value because the WightType setter updates it.
		/// </summary>
		private bool wightType;

		private bool unwightType;

		private ObservableCollection<BasketModel> basketInfos = new ObservableCollection<BasketModel>();

		private ObservableCollection<CalcPositionInfo> basketComposInfos = new ObservableCollection<CalcPositionInfo>();

		private BasketModel _BasketInfo;

		private CalcPositionInfo basketComposInfo;

		private bool _isShowBasketAllotType;

		private ObservableCollection<OrderQtyTypeInfo> _basketAllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();

		private OrderQtyTypeInfo _basketAllotTypeInfo;

		private ObservableCollection<OrderQtyTypeInfo> _baskQtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();

		private OrderQtyTypeInfo _baskQtyTypeInfo;

		private double volume_basket;

		/// <summary>
		/// Initial basket input settings: unit "个", step 1, maximum 9999999. OnBasketQtyTypeChanged
		/// replaces them on the first selection.
		/// </summary>
		private string volumeUnit_basket = "个";

		private double volumeStepValue_basket = 1.0;

		private int volumeDecimal_basket;

		private double? volumeMaxnum_basket = 9999999.0;

		public ObservableCollection<BasketModel> BasketInfos
		{
			get
			{
				return basketInfos;
			}
			set
			{
				SetProperty(ref basketInfos, value, "BasketInfos");
			}
		}

		/// <summary>
		/// Basket selected in the view. On a real change to a non-null basket, the setter reloads
		/// the components and derives WightType from WeightType == 1. It then rebuilds the basket
		/// quantity types, and that step depends on WightType already being set: the basket-count
		/// entry (1 or 1019) is offered only for weight type 1. Setting null stores the value and
		/// leaves the component list as it was.
		/// </summary>
		public BasketModel BasketInfo
		{
			get
			{
				return _BasketInfo;
			}
			set
			{
				bool ischanged = SetProperty(ref _BasketInfo, value, "BasketInfo");
				if (value != null && ischanged)
				{
					GetBasketComposInfos();
					if (BasketInfo.WeightType == 1)
					{
						WightType = true;
					}
					else
					{
						WightType = false;
					}
					BasketQtyTypesInit();
				}
			}
		}

		public ObservableCollection<CalcPositionInfo> BasketComposInfos
		{
			get
			{
				return basketComposInfos;
			}
			set
			{
				SetProperty(ref basketComposInfos, value, "BasketComposInfos");
			}
		}

		/// <summary>
		/// Visible basket-grid rows of BasketComposInfos. It is empty until the basket grid is set.
		/// </summary>
		public IEnumerable<CalcPositionInfo> FiliterBasketItems
		{
			get
			{
				if (basketGridView != null)
				{
					return from o in BasketComposInfos
						where basketGridView.Items.Contains(o)
						select o;
				}
				return new ObservableCollection<CalcPositionInfo>();
			}
		}

		public CalcPositionInfo BasketComposInfo
		{
			get
			{
				return basketComposInfo;
			}
			set
			{
				SetProperty(ref basketComposInfo, value, "BasketComposInfo");
			}
		}

		public bool IsShowBasketAllotType
		{
			get
			{
				return _isShowBasketAllotType;
			}
			set
			{
				SetProperty(ref _isShowBasketAllotType, value, "IsShowBasketAllotType");
			}
		}

		public ObservableCollection<OrderQtyTypeInfo> BasketAllotTypeInfos
		{
			get
			{
				return _basketAllotTypeInfos;
			}
			set
			{
				SetProperty(ref _basketAllotTypeInfos, value, "BasketAllotTypeInfos");
			}
		}

		public OrderQtyTypeInfo BasketAllotTypeInfo
		{
			get
			{
				return _basketAllotTypeInfo;
			}
			set
			{
				SetProperty(ref _basketAllotTypeInfo, value, "BasketAllotTypeInfo");
			}
		}

		public ObservableCollection<OrderQtyTypeInfo> BaskQtyTypeInfos
		{
			get
			{
				return _baskQtyTypeInfos;
			}
			set
			{
				SetProperty(ref _baskQtyTypeInfos, value, "BaskQtyTypeInfos");
			}
		}

		/// <summary>
		/// Changing the basket quantity type resets the basket volume input through
		/// OnBasketQtyTypeChanged.
		/// </summary>
		public OrderQtyTypeInfo BaskQtyTypeInfo
		{
			get
			{
				return _baskQtyTypeInfo;
			}
			set
			{
				bool ischanged = SetProperty(ref _baskQtyTypeInfo, value, "BaskQtyTypeInfo");
				OnBasketQtyTypeChanged(ischanged, value);
			}
		}

		/// <summary>
		/// Acts only when the basket quantity type is 27 (产品调整资产比例). It resolves the product number
		/// of every visible basket row, selected or not, through the account cache, and skips rows
		/// whose account or product is not found. A product appears once per row, so the list can
		/// hold repeats. The verification call is queued on the dispatcher, not run inline.
		/// </summary>
		public void BasketVerifyChangeConfig()
		{
			List<CalcPositionInfo> list = BasketComposInfos.Intersect(FiliterBasketItems).ToList();
			if (BaskQtyTypeInfo == null || BaskQtyTypeInfo.Qty_type != 27 || list == null)
			{
				return;
			}
			List<int> pdNos = new List<int>();
			foreach (CalcPositionInfo item in list)
			{
				AccountData accountData = DC.AccountDC.Ins.FastFindFirst(new AccountKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No));
				if (accountData != null && accountData.Product != null)
				{
					pdNos.Add(accountData.Product.No);
				}
			}
			base.Dispatcher.BeginInvoke((System.Action)delegate
			{
				DC.ProductAssetChangeDC.Ins.VerifyChangeConfig(pdNos);
			});
		}

		/// <summary>
		/// Ignores unchanged or null selections. The allotment selector is shown only for 20 (绝对金额)
		/// and 21.
		/// </summary>
		private void OnBasketQtyTypeChanged(bool ischanged, OrderQtyTypeInfo value)
		{
			if (!ischanged || value == null)
			{
				return;
			}
			if (value.Qty_type == 20 || value.Qty_type == 21)
			{
				IsShowBasketAllotType = true;
			}
			else
			{
				IsShowBasketAllotType = false;
			}
			// Each branch zeroes the volume and sets unit, step, decimals and maximum. Every code
			// that BasketQtyTypesInit offers matches one of the three groups, so no selection
			// keeps stale settings. Example: choosing 2 (单账户金额) gives unit 万元, step 1, 0 decimals,
			// maximum 99999999999.
			switch (value.Qty_type)
			{
			// Count-based types: unit "个" (pieces), whole numbers only.
			case 1:
			case 1019:
				Volume_basket = 0.0;
				VolumeUnit_basket = "个";
				VolumeStepValue_basket = 1.0;
				VolumeDecimal_basket = 0;
				VolumeMaxnum_basket = 99999999L;
				break;
			case 2:
			case 20:
				Volume_basket = 0.0;
				VolumeUnit_basket = "万元";
				VolumeStepValue_basket = 1.0;
				VolumeDecimal_basket = 0;
				VolumeMaxnum_basket = 99999999999L;
				break;
			// Percentage types: step 0.01, two decimals, capped at 100.
			case 3:
			case 4:
			case 9:
			case 10:
			case 11:
			case 18:
			case 23:
			case 24:
			case 25:
			case 26:
			case 27:
			case 1003:
			case 1009:
			case 1010:
			case 1011:
			case 1018:
			case 1020:
			case 1021:
			case 1022:
			case 1023:
			case 1024:
				Volume_basket = 0.0;
				VolumeUnit_basket = "%";
				VolumeStepValue_basket = 0.01;
				VolumeDecimal_basket = 2;
				VolumeMaxnum_basket = 100L;
				break;
			}
			// Re-checks asset-change configuration after every effective type change, which
			// matters only when the new type is 27.
			BasketVerifyChangeConfig();
		}

		public double Volume_basket
		{
			get
			{
				return volume_basket;
			}
			set
			{
				SetProperty(ref volume_basket, value, "Volume_basket");
			}
		}

		public string VolumeUnit_basket
		{
			get
			{
				return volumeUnit_basket;
			}
			set
			{
				SetProperty(ref volumeUnit_basket, value, "VolumeUnit_basket");
			}
		}

		public double VolumeStepValue_basket
		{
			get
			{
				return volumeStepValue_basket;
			}
			set
			{
				SetProperty(ref volumeStepValue_basket, value, "VolumeStepValue_basket");
			}
		}

		public int VolumeDecimal_basket
		{
			get
			{
				return volumeDecimal_basket;
			}
			set
			{
				SetProperty(ref volumeDecimal_basket, value, "VolumeDecimal_basket");
			}
		}

		/// <summary>
		/// A null maximum is stored as 0 rather than null, so the bound numeric input always
		/// receives a value.
		/// </summary>
		public double? VolumeMaxnum_basket
		{
			get
			{
				return volumeMaxnum_basket;
			}
			set
			{
				if (!value.HasValue)
				{
					value = 0.0;
				}
				SetProperty(ref volumeMaxnum_basket, value, "VolumeMaxnum_basket");
			}
		}

		private ObservableCollection<CalcPositionInfo> _fileInfos = new ObservableCollection<CalcPositionInfo>();

		private CalcPositionInfo _fileInfo;

		private string _FileName;

		private string positionGridName;

		private string basketGridName;

		private string outGridName;

		private RadGridView positionGridView;

		private RadGridView basketGridView;

		private RadGridView outGridView;

		private ICommand holdCalcCommand;

		private ICommand basketCalcCommand;

		private ICommand _ImportCommand;

		private ICommand _CreatTempletCommand;

		private ICommand _oKCommand;

		private ICommand positionCustomColumnsCommand;

		private ICommand positionExportDataCommand;

		private ICommand basketCustomColumnsCommand;

		private ICommand basketExportDataCommand;

		private ICommand outCustomColumnsCommand;

		private ICommand outExportDataCommand;

		public ObservableCollection<CalcPositionInfo> FileInfos
		{
			get
			{
				return _fileInfos;
			}
			set
			{
				SetProperty(ref _fileInfos, value, "FileInfos");
			}
		}

		/// <summary>
		/// Visible rows of the import grid. It is empty until SetRadGridView or
		/// SetImportRadGridView supplies the grid.
		/// </summary>
		public IEnumerable<CalcPositionInfo> FiliterFileItems
		{
			get
			{
				if (outGridView != null)
				{
					return from o in FileInfos
						where outGridView.Items.Contains(o)
						select o;
				}
				return new ObservableCollection<CalcPositionInfo>();
			}
		}

		public CalcPositionInfo FileInfo
		{
			get
			{
				return _fileInfo;
			}
			set
			{
				SetProperty(ref _fileInfo, value, "FileInfo");
			}
		}

		public string FileName
		{
			get
			{
				return _FileName;
			}
			set
			{
				SetProperty(ref _FileName, value, "FileName");
			}
		}

		/// <summary>
		/// With a null param, accounts stay null and _dir stays 0, yet Init still runs. In that
		/// case nothing is loaded except the baskets and the type lists.
		/// </summary>
		public SwtichCreateBaseViewModel(SwitchInitParam param)
		{
			if (param != null)
			{
				_clientType = param.ClientType;
				_configType = param.ConfigType;
				IsCommand = param.IsCommand;
				accounts = param.Accounts;
				_dir = param.Dir;
				IsComm = param.IsCommand;
				IsOrder = !IsComm;
				IsAccountGroup = param.IsAccountGroup;
			}
			Init();
		}

		/// <summary>
		/// Order matters. The RZRQ layout and _orderDir are decided before the type lists are
		/// built, the type lists are built before any rows load, and combo holdings replace plain
		/// holdings when a combo is selected for this client type.
		/// </summary>
		public void Init()
		{
			// Example: accounts with WeightRatio 1, 2 and 3 give TotalAccountWeight 6.
			TotalAccountWeight = ((accounts == null) ? 0.0 : accounts.Sum((AccountItem p) => p.WeightRatio));
			if (accounts != null && accounts.FirstOrDefault((AccountItem p) => p.AssetAccoType == 5) != null && SwitchSelectedDataCenter.GetInstance().GetComboInfoData(_clientType) == null)
			{
				IsShowRZRQ = true;
				ByHoldHeight = 180;
				ByBasketHeight = 200;
				// Inside the RZRQ branch only the captions differ by direction. The _orderDir
				// assignment is repeated below so it is set whether or not the layout changes.
				if (_dir == Direction.BUY)
				{
					_orderDir = 1;
					NomarlTitle = "普通买入生成";
					NomalImportTitle = "普通买入导入";
				}
				else if (_dir == Direction.SELL)
				{
					_orderDir = 2;
					NomarlTitle = "普通卖出生成";
					NomalImportTitle = "普通卖出导入";
				}
			}
			// TARGET and any other direction leave _orderDir at 0.
			if (_dir == Direction.BUY)
			{
				_orderDir = 1;
			}
			else if (_dir == Direction.SELL)
			{
				_orderDir = 2;
			}
			// Each Init call builds fresh selector lists, and selecting the first entry fires the
			// change handlers, so the volume inputs are reset too.
			PosiQtyTypesInit();
			BasketQtyTypesInit();
			AllotTypesInit();
			if (SwitchSelectedDataCenter.GetInstance().GetComboInfoData(_clientType) != null)
			{
				LoadComboPosition(SwitchSelectedDataCenter.GetInstance().GetComboInfoData(_clientType).ComboCode);
			}
			else
			{
				LoadPosition();
			}
			LoadBaskets();
		}

		/// <summary>
		/// Stores the three grids and their layout names, then lets GridFieldManager set up each
		/// grid's fields under its name. Until this runs, the Filiter* properties return nothing,
		/// and Verification treats the lists as empty.
		/// </summary>
		public void SetRadGridView(string positionViewName, string basketViewName, string outViewName, RadGridView positionGrid, RadGridView basketGrid, RadGridView outGrid)
		{
			positionGridName = positionViewName;
			basketGridName = basketViewName;
			outGridName = outViewName;
			positionGridView = positionGrid;
			basketGridView = basketGrid;
			outGridView = outGrid;
			GridFieldManager.InitGridField(positionGridName, positionGridView);
			GridFieldManager.InitGridField(basketGridName, basketGridView);
			GridFieldManager.InitGridField(outGridName, outGridView);
		}

		/// <summary>
		/// Used when there is no import grid, so FiliterFileItems stays empty.
		/// </summary>
		public void SetGoalRadGridView(string positionViewName, string basketViewName, RadGridView positionGrid, RadGridView basketGrid)
		{
			positionGridName = positionViewName;
			basketGridName = basketViewName;
			positionGridView = positionGrid;
			basketGridView = basketGrid;
			GridFieldManager.InitGridField(positionGridName, positionGridView);
			GridFieldManager.InitGridField(basketGridName, basketGridView);
		}

		/// <summary>
		/// Sets only the import grid. The holdings and basket lists stay empty through their
		/// Filiter* properties.
		/// </summary>
		public void SetImportRadGridView(string outViewName, RadGridView outGrid)
		{
			outGridName = outViewName;
			outGridView = outGrid;
			GridFieldManager.InitGridField(outGridName, outGridView);
		}

		/// <summary>
		/// TARGET direction gets only the target-ratio codes (100x). Other directions get the
		/// direct codes, and 6 (单账户预留金额比例) appears only for BUY. Example: a SELL dialog without
		/// strategy 27 lists 11 entries and selects 4 (持仓比例) first, which sets the input to % with
		/// a maximum of 99999999999.
		/// </summary>
		public void PosiQtyTypesInit()
		{
			List<OrderQtyTypeInfo> list = new List<OrderQtyTypeInfo>();
			if (_dir == Direction.TARGET)
			{
				list.Add(new OrderQtyTypeInfo("单票目标净值比例", 1003));
				list.Add(new OrderQtyTypeInfo("单票目标交易组昨日估值净值比例", 1009));
				list.Add(new OrderQtyTypeInfo("单票目标产品净值比例", 1011));
				list.Add(new OrderQtyTypeInfo("单票目标产品昨日净值比例", 1018));
				list.Add(new OrderQtyTypeInfo("单票目标产品昨日估值净值比例", 1010));
				list.Add(new OrderQtyTypeInfo("单票目标成本占比", 1025));
			}
			else
			{
				list.Add(new OrderQtyTypeInfo("持仓比例", 4));
				list.Add(new OrderQtyTypeInfo("单账户金额", 2));
				list.Add(new OrderQtyTypeInfo("绝对数量", 21));
				list.Add(new OrderQtyTypeInfo("绝对金额", 20));
				if (_dir == Direction.BUY)
				{
					list.Add(new OrderQtyTypeInfo("单账户预留金额比例", 6));
				}
				list.Add(new OrderQtyTypeInfo("单票净值比例", 3));
				list.Add(new OrderQtyTypeInfo("单票交易组昨日估值净值比例", 9));
				list.Add(new OrderQtyTypeInfo("产品净值比例", 11));
				list.Add(new OrderQtyTypeInfo("产品昨日净值比例", 18));
				list.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", 10));
				list.Add(new OrderQtyTypeInfo("单票期初可用比例", 26));
			}
			// Code 27 is appended only outside target mode and only when the system strategy list
			// contains 27.
			if (_dir != Direction.TARGET && SystemFunctionCenter.Instance.TradeStrategySetList.Any((int o) => o == 27))
			{
				list.Add(new OrderQtyTypeInfo("产品调整资产比例", 27));
			}
			PosiQtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(list);
			// Selecting the first entry runs OnPosiQtyTypeChanged, which also rebuilds the
			// holdings allotment list.
			PosiQtyTypeInfo = PosiQtyTypeInfos.FirstOrDefault();
		}

		/// <summary>
		/// Allotment choices for baskets, built once in Init. The first entry is selected, so
		/// account groups default to account weight and others default to equal split.
		/// </summary>
		private void AllotTypesInit()
		{
			List<OrderQtyTypeInfo> list = new List<OrderQtyTypeInfo>();
			if (IsAccountGroup)
			{
				list.Add(new OrderQtyTypeInfo("账户权重", 2));
			}
			list.Add(new OrderQtyTypeInfo("平均分配", 1));
			list.Add(new OrderQtyTypeInfo("净值权重", 3));
			BasketAllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(list);
			BasketAllotTypeInfo = BasketAllotTypeInfos.FirstOrDefault();
		}

		/// <summary>
		/// Rebuilt on every holdings quantity-type change, so the allotment choice resets to the
		/// first entry. Type 11 (产品净值比例) gets its own list of 无 (9), 平均分配 (1) and 市值权重 (4). Other
		/// types get the same list as the basket.
		/// </summary>
		private void PosiAllotTypesInit()
		{
			List<OrderQtyTypeInfo> list = new List<OrderQtyTypeInfo>();
			if (PosiQtyTypeInfo != null && PosiQtyTypeInfo.Qty_type == 11)
			{
				list.Add(new OrderQtyTypeInfo("无", 9));
				list.Add(new OrderQtyTypeInfo("平均分配", 1));
				list.Add(new OrderQtyTypeInfo("市值权重", 4));
			}
			else
			{
				if (IsAccountGroup)
				{
					list.Add(new OrderQtyTypeInfo("账户权重", 2));
				}
				list.Add(new OrderQtyTypeInfo("平均分配", 1));
				list.Add(new OrderQtyTypeInfo("净值权重", 3));
			}
			PosiAllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(list);
			PosiAllotTypeInfo = PosiAllotTypeInfos.FirstOrDefault();
		}

		/// <summary>
		/// Depends on WightType. During Init no basket is chosen, so WightType is false and the
		/// count entry (1 or 1019) is left out until a weight-type-1 basket is selected.
		/// </summary>
		public void BasketQtyTypesInit()
		{
			List<OrderQtyTypeInfo> list = new List<OrderQtyTypeInfo>();
			if (_dir == Direction.TARGET)
			{
				list.Add(new OrderQtyTypeInfo("目标净值比例", 1003));
				list.Add(new OrderQtyTypeInfo("目标交易组昨日估值净值比例", 1009));
				list.Add(new OrderQtyTypeInfo("目标产品净值比例", 1011));
				list.Add(new OrderQtyTypeInfo("目标产品昨日净值比例", 1018));
				list.Add(new OrderQtyTypeInfo("目标产品昨日估值净值比例", 1010));
				if (WightType)
				{
					list.Add(new OrderQtyTypeInfo("目标篮子数量", 1019));
				}
				list.Add(new OrderQtyTypeInfo("单票目标净值比例", 1024));
				list.Add(new OrderQtyTypeInfo("单票目标交易组昨日估值净值比例", 1020));
				list.Add(new OrderQtyTypeInfo("单票目标产品净值比例", 1021));
				list.Add(new OrderQtyTypeInfo("单票目标产品昨日净值比例", 1022));
				list.Add(new OrderQtyTypeInfo("单票目标产品昨日估值净值比例", 1023));
			}
			else
			{
				if (WightType)
				{
					list.Add(new OrderQtyTypeInfo("单账户篮子个数", 1));
				}
				list.Add(new OrderQtyTypeInfo("单账户金额", 2));
				list.Add(new OrderQtyTypeInfo("绝对金额", 20));
				list.Add(new OrderQtyTypeInfo("持仓比例", 4));
				list.Add(new OrderQtyTypeInfo("交易组净值比例", 3));
				list.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
				list.Add(new OrderQtyTypeInfo("产品净值比例", 11));
				list.Add(new OrderQtyTypeInfo("产品昨日净值比例", 18));
				list.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", 10));
				list.Add(new OrderQtyTypeInfo("单票净值比例", 23));
				list.Add(new OrderQtyTypeInfo("单票交易组昨日估值净值比例", 24));
				list.Add(new OrderQtyTypeInfo("单票期初可用比例", 26));
			}
			// Same strategy-27 gate as the holdings list.
			if (_dir != Direction.TARGET && SystemFunctionCenter.Instance.TradeStrategySetList.Any((int o) => o == 27))
			{
				list.Add(new OrderQtyTypeInfo("产品调整资产比例", 27));
			}
			BaskQtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(list);
			BaskQtyTypeInfo = BaskQtyTypeInfos.FirstOrDefault();
		}

		/// <summary>
		/// Does nothing without accounts. For each account it takes visible stock holdings whose
		/// exchange group, product and asset account all match. It excludes rows lacking code info,
		/// stock type 27 and exchange 5. Each row gets the account's weight, discount coefficient,
		/// NAV and the order direction. Prices are filled before the collection is swapped in as a
		/// whole.
		/// </summary>
		protected void LoadPosition()
		{
			if (accounts == null || accounts.Count == 0)
			{
				return;
			}
			List<CalcPositionInfo> list = new List<CalcPositionInfo>();
			foreach (AccountItem account in accounts)
			{
				IList<StockPosiData> posis = DC.PosiDC.Ins.StockPosi.FindAll((StockPosiData p) => p.Account != null && p.Account.ExchGroup.No == account.ExchGroupNo && p.Account.Product.No == account.PdNo && p.Account.AssetAccount.No == account.AssetAccoNo && p.IsShow && p.Code != null && p.Code.CodeInfo != null && p.Code.CodeInfo.StockType != 27 && p.Code.CodeInfo.ExchangeNo != 5);
				if (posis == null)
				{
					continue;
				}
				foreach (StockPosiData i in posis)
				{
					CalcPositionInfo calcPositionInfo = new CalcPositionInfo(i);
					calcPositionInfo.AccountWeight = account.WeightRatio;
					calcPositionInfo.DiscountCoeffi = account.DiscountCoeffi;
					calcPositionInfo.NAV = account.Nav;
					calcPositionInfo.Dir = _orderDir;
					// The row's ratio edits call back here. The second handler slot goes to
					// OnTargetHoldEvaluNavRatioChanged, the four other ratio slots go to
					// OnTargetHoldNavRatioChanged, and the last slot reports selection changes.
					calcPositionInfo.SetHandler(OnTargetHoldNavRatioChanged, OnTargetHoldEvaluNavRatioChanged, OnTargetHoldNavRatioChanged, OnTargetHoldNavRatioChanged, OnTargetHoldNavRatioChanged, PosiSelectedChanged);
					list.Add(calcPositionInfo);
				}
			}
			UpdatePosiQuto(list);
			PositionInfos = new ObservableCollection<CalcPositionInfo>(list);
		}

		/// <summary>
		/// Two passes. First, each row takes its cached last quote. Codes with no cached quote are
		/// gathered and fetched in one synchronous request, and then every row is matched again
		/// against the result. Price is NewPrice / PriceUnit; for example, NewPrice 123400 with
		/// PriceUnit 10000 gives 12.34. Each priced row then recomputes its holding values through
		/// NewUpdateHolding.
		/// </summary>
		private void UpdatePosiQuto(List<CalcPositionInfo> infos)
		{
			List<SubQuotationCode> list = new List<SubQuotationCode>();
			foreach (CalcPositionInfo info in infos)
			{
				QuotationData lastQuotation = QuotationDataCenter.Instance.GetLastQuotation(info.StockCodeNo, info.Exchange_no, info.StockCode);
				if (lastQuotation != null)
				{
					info.Last_price = (double)lastQuotation.stockData.NewPrice / (double)lastQuotation.stockData.PriceUnit;
					info.NewUpdateHolding();
				}
				else
				{
					list.Add(new SubQuotationCode
					{
						Code = info.StockCode,
						ExchangeNo = info.Exchange_no,
						StockCodeNo = info.StockCodeNo
					});
				}
			}
			// When every row was in the cache, no request is sent.
			if (list.Count <= 0)
			{
				return;
			}
			List<QuotationData> quotations = QuotationDataCenter.Instance.SyncRequestStockQuotation(list);
			if (quotations == null || quotations.Count <= 0 || infos == null)
			{
				return;
			}
			foreach (CalcPositionInfo info in infos)
			{
				// Exchanges 3 and 4 are matched on the code string, and all others on stockCodeNo.
				// Rows with no match keep their current price.
				QuotationData quotationData = ((info.Exchange_no == 3 || info.Exchange_no == 4) ? quotations.FirstOrDefault((QuotationData p) => p.Code == info.StockCode) : quotations.FirstOrDefault((QuotationData p) => p.stockCodeNo == info.StockCodeNo));
				if (quotationData != null)
				{
					info.Last_price = (double)quotationData.stockData.NewPrice / (double)quotationData.stockData.PriceUnit;
					info.NewUpdateHolding();
				}
			}
		}

		/// <summary>
		/// Same as LoadPosition, but the source is the positions of the given combo code, filtered
		/// per account with the same conditions.
		/// </summary>
		private void LoadComboPosition(string comboCode)
		{
			if (accounts == null || accounts.Count == 0)
			{
				return;
			}
			List<CalcPositionInfo> list = new List<CalcPositionInfo>();
			List<CombPosiData> comboPosis = DC.PosiDC.Ins.CombPosi.GetComboPosis(comboCode);
			foreach (AccountItem account in accounts)
			{
				List<CombPosiData> posis = comboPosis.FindAll((CombPosiData p) => p.Account != null && p.Account.ExchGroup.No == account.ExchGroupNo && p.Account.Product.No == account.PdNo && p.Account.AssetAccount.No == account.AssetAccoNo && p.IsShow && p.Code != null && p.Code.CodeInfo != null && p.Code.CodeInfo.StockType != 27 && p.Code.CodeInfo.ExchangeNo != 5);
				if (posis == null)
				{
					continue;
				}
				foreach (CombPosiData i in posis)
				{
					CalcPositionInfo calcPositionInfo = new CalcPositionInfo(i);
					calcPositionInfo.AccountWeight = account.WeightRatio;
					calcPositionInfo.DiscountCoeffi = account.DiscountCoeffi;
					calcPositionInfo.NAV = account.Nav;
					calcPositionInfo.Dir = _orderDir;
					calcPositionInfo.SetHandler(OnTargetHoldNavRatioChanged, OnTargetHoldEvaluNavRatioChanged, OnTargetHoldNavRatioChanged, OnTargetHoldNavRatioChanged, OnTargetHoldNavRatioChanged, PosiSelectedChanged);
					list.Add(calcPositionInfo);
				}
			}
			UpdatePosiQuto(list);
			PositionInfos = new ObservableCollection<CalcPositionInfo>(list);
		}

		/// <summary>
		/// Keeps baskets with status "1" that are public (IsPublic 1), or private (IsPublic 2) and
		/// owned by the current operator. The collection is assigned through BeginInvoke, so
		/// BasketInfos is still empty when Init returns.
		/// </summary>
		protected void LoadBaskets()
		{
			List<BasketModel> infos = new List<BasketModel>();
			foreach (BasketData item in DC.BasketDC.Ins.FindAll((BasketData p) => p.Status == "1" && (p.IsPublic == 1 || (p.IsPublic == 2 && p.OporNo == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))))
			{
				infos.Add(new BasketModel(item));
			}
			base.Dispatcher.BeginInvoke((System.Action)delegate
			{
				BasketInfos = new ObservableCollection<BasketModel>(infos);
			});
		}

		/// <summary>
		/// The list is cleared synchronously and refilled later on the dispatcher, so right after a
		/// basket change the grid is empty for a moment. Each basket component produces one row per
		/// account. Components are skipped when their code is missing or when their stock type is
		/// 26, 27 or 28.
		/// </summary>
		private void GetBasketComposInfos()
		{
			BasketComposInfos = new ObservableCollection<CalcPositionInfo>();
			if (accounts == null || accounts.Count == 0 || BasketInfo == null)
			{
				return;
			}
			List<CalcPositionInfo> tmpList = new List<CalcPositionInfo>();
			// Every account pass assigns either a row built from a holding or a new blank row
			// before use, so rows never share an instance.
			CalcPositionInfo pStockPosi = null;
			BasketData basketData = DC.BasketDC.Ins.FastFindFirst(BasketInfo.BasketId);
			// An unknown basket or one with no components leaves the list empty and only logs.
			if (basketData == null || basketData.ComposCount == 0)
			{
				LogHelper.Logger.Debug("load basket count =0");
				return;
			}
			foreach (BasketComponent item in basketData.GetComs().ToList())
			{
				CodeData codeData = DC.CodeDC.Ins.FastFindFirst(item.StockCodeNo);
				int composQty = item.ComposQty;
				// A component whose code has StopStatus "2" is replaced by its ReplStockCodeNo
				// code. If that lookup fails, the component is skipped by the next check.
				if (codeData != null && codeData.CodeInfo != null && codeData.CodeInfo.StopStatus == "2")
				{
					codeData = DC.CodeDC.Ins.FastFindFirst(item.ReplStockCodeNo);
				}
				if (codeData == null || codeData.CodeInfo == null || codeData.CodeInfo.StockType == 26 || codeData.CodeInfo.StockType == 27 || codeData.CodeInfo.StockType == 28)
				{
					continue;
				}
				foreach (AccountItem pStockAccount in accounts)
				{
					bool hasPosi = false;
					// With a combo selected, the holding is looked up in that combo. Otherwise a
					// plain holding counts only when IsShow is set.
					if (SwitchSelectedDataCenter.GetInstance().GetComboInfoData(_clientType) != null)
					{
						CombPosiData pData = DC.PosiDC.Ins.CombPosi.GetComboPosi(SwitchSelectedDataCenter.GetInstance().GetComboInfoData(_clientType).ComboCode, codeData.CodeInfo.CodeNo, pStockAccount.PdNo, pStockAccount.ExchGroupNo, pStockAccount.AssetAccoNo);
						if (pData != null)
						{
							pStockPosi = new CalcPositionInfo(pData);
							hasPosi = true;
						}
					}
					else
					{
						StockPosiData stockPosiData = DC.PosiDC.Ins.StockPosi.FastFindFirst(pStockAccount.PdNo, pStockAccount.AssetAccoNo, pStockAccount.ExchGroupNo, codeData.CodeInfo.CodeNo);
						if (stockPosiData != null && stockPosiData.IsShow)
						{
							pStockPosi = new CalcPositionInfo(stockPosiData);
							hasPosi = true;
						}
					}
					// An account that does not hold the stock gets no row unless the RZRQ layout
					// is on or the direction is BUY or TARGET. So a plain sell list contains only
					// held stocks.
					if (!hasPosi && !IsShowRZRQ && _dir != Direction.BUY && _dir != Direction.TARGET)
					{
						continue;
					}
					// Blank rows start with the code's stock type and minimum unit. Both are
					// overwritten below together with the other code fields.
					if (!hasPosi)
					{
						pStockPosi = new CalcPositionInfo();
						pStockPosi.Stock_type = codeData.CodeInfo.StockType;
						pStockPosi.Min_Qty = codeData.CodeInfo.MinUnit;
					}
					QuotationData lastQuotation = QuotationDataCenter.Instance.GetLastQuotation(codeData.CodeInfo.CodeNo, codeData.CodeInfo.ExchangeNo, codeData.CodeInfo.StockCode);
					// A price is fetched only when the row has none (below 1e-6). The cached quote
					// is used first, and a synchronous request is made otherwise. When the latest
					// price is 0, the previous close is used; for example, PrevClose 98000 with
					// PriceUnit 10000 gives 9.8.
					if (pStockPosi.Last_price < 1E-06)
					{
						if (lastQuotation == null)
						{
							lastQuotation = QuotationDataCenter.Instance.SyncRequestStockQuotation(codeData.CodeInfo.ExchangeNo, codeData.CodeInfo.StockCode);
						}
						if (lastQuotation != null)
						{
							pStockPosi.Last_price = ((lastQuotation.stockData.NewPrice == 0) ? ((double)lastQuotation.stockData.PrevClose / (double)lastQuotation.stockData.PriceUnit) : ((double)lastQuotation.stockData.NewPrice / (double)lastQuotation.stockData.PriceUnit));
						}
					}
					pStockPosi.NAV = pStockAccount.Nav;
					pStockPosi.AccountWeight = pStockAccount.WeightRatio;
					pStockPosi.DiscountCoeffi = pStockAccount.DiscountCoeffi;
					pStockPosi.AssetAccoType = pStockAccount.AssetAccoType;
					pStockPosi.Product_No = pStockAccount.PdNo;
					pStockPosi.Product_Name = pStockAccount.ProductName;
					pStockPosi.AssetAccoNo = pStockAccount.AssetAccoNo;
					pStockPosi.AssetAccoType = pStockAccount.AssetAccoType;
					pStockPosi.Asset_account_name = pStockAccount.AssetAccountName;
					pStockPosi.Exch_group_No = pStockAccount.ExchGroupNo;
					pStockPosi.Exch_group_name = pStockAccount.ExchGroupName;
					pStockPosi.Exchange_no = codeData.CodeInfo.ExchangeNo;
					pStockPosi.StockCode = codeData.CodeInfo.StockCode;
					pStockPosi.StockName = codeData.CodeInfo.StockName;
					pStockPosi.StockCodeNo = codeData.CodeInfo.CodeNo;
					pStockPosi.step_price = codeData.CodeInfo.StepPrice;
					pStockPosi.Stock_type = codeData.CodeInfo.StockType;
					// A zero minimum unit falls back to 100, and a zero MinQty gives KCBMin_Qty a
					// fallback of 200.
					pStockPosi.Min_Qty = ((codeData.CodeInfo.MinUnit != 0) ? codeData.CodeInfo.MinUnit : 100);
					pStockPosi.KCBMin_Qty = ((codeData.CodeInfo.MinQty != 0.0) ? ((int)codeData.CodeInfo.MinQty) : 200);
					// FileQty carries the component quantity and ComposRatio the component ratio.
					// FillToDicAccountSumValue sums one or the other depending on the basket's
					// WeightType.
					pStockPosi.FileQty = composQty;
					pStockPosi.ComposRatio = item.ComposRatio;
					pStockPosi.AssetChange = DC.ProductAssetChangeDC.Ins.GetChangeDescByProductNo(pStockPosi.Product_No);
					pStockPosi.Dir = _orderDir;
					tmpList.Add(pStockPosi);
				}
			}
			base.Dispatcher.BeginInvoke((System.Action)delegate
			{
				BasketComposInfos = new ObservableCollection<CalcPositionInfo>(tmpList);
			});
		}

		public ICommand HoldCalcCommand
		{
			get
			{
				if (holdCalcCommand == null)
				{
					holdCalcCommand = new DelegateCommand<string>(PosiCalc);
				}
				return holdCalcCommand;
			}
		}

		/// <summary>
		/// The optional argument is a direction code. It changes only the firstDir passed to
		/// GetCalcParam and the margin checks, because calcParam.Dir always takes _dir. Example:
		/// _dir BUY with "5" gives PositiveDir 5 and NegativeDir 0.
		/// </summary>
		private void PosiCalc(string dirstr)
		{
			int dir = _dir;
			if (!string.IsNullOrWhiteSpace(dirstr))
			{
				dir = Convert.ToInt32(dirstr);
			}
			// Returns without calculating when there are no accounts or no visible rows.
			if (!Verification(TradeBase.ListType.Posi))
			{
				return;
			}
			GetCalcParam(TradeBase.ListType.Posi, dir);
			// Only rows that are both visible and ticked are calculated, and their count is stored
			// as PosiCount.
			List<CalcPositionInfo> list = (from p in PositionInfos.Intersect(FiliterPosiItems)
				where p.IsSelect
				select p).ToList();
			calcParam.PosiCount = list.Count;
			// Direction 5 (margin buy, 融资买入) and 6 (short sell, 融券卖出) do not support the four
			// beginning-available-ratio policies, and the user is alerted.
			if (dir == 5 && (calcParam.CreatePolicy == CreatePolicy.BeginRatio || calcParam.CreatePolicy == CreatePolicy.SingleBeginRatio || calcParam.CreatePolicy == CreatePolicy.BasketBeginRatio || calcParam.CreatePolicy == CreatePolicy.BasketSingleBeginRatio))
			{
				Alert("融资买入不支持期初可用比例计算");
			}
			else if (dir == 6 && (calcParam.CreatePolicy == CreatePolicy.BeginRatio || calcParam.CreatePolicy == CreatePolicy.SingleBeginRatio || calcParam.CreatePolicy == CreatePolicy.BasketBeginRatio || calcParam.CreatePolicy == CreatePolicy.BasketSingleBeginRatio))
			{
				Alert("融券卖出不支持期初可用比例计算");
			}
			// Ensures the asset-change configuration is verified for the selected products before
			// quantities are computed, in case the type is 27.
			PosiVerifyChangeConfig();
			Model.CalcQty(calcParam, ref list);
			this.GridViewAggregateCaclEvent(1);
		}

		public ICommand BasketCalcCommand
		{
			get
			{
				if (basketCalcCommand == null)
				{
					basketCalcCommand = new DelegateCommand<string>(BasketCalc);
				}
				return basketCalcCommand;
			}
		}

		/// <summary>
		/// Same as PosiCalc, but over every visible basket row; selection ticks are not considered.
		/// </summary>
		private void BasketCalc(string dirstr)
		{
			int dir = _dir;
			if (!string.IsNullOrWhiteSpace(dirstr))
			{
				dir = Convert.ToInt32(dirstr);
			}
			Verification(TradeBase.ListType.Basket);
			GetCalcParam(TradeBase.ListType.Basket, dir);
			List<CalcPositionInfo> list = BasketComposInfos.Intersect(FiliterBasketItems).ToList();
			if (dir == 5 && (calcParam.CreatePolicy == CreatePolicy.BeginRatio || calcParam.CreatePolicy == CreatePolicy.SingleBeginRatio || calcParam.CreatePolicy == CreatePolicy.BasketBeginRatio || calcParam.CreatePolicy == CreatePolicy.BasketSingleBeginRatio))
			{
				Alert("融资买入不支持期初可用比例计算");
			}
			else if (dir == 6 && (calcParam.CreatePolicy == CreatePolicy.BeginRatio || calcParam.CreatePolicy == CreatePolicy.SingleBeginRatio || calcParam.CreatePolicy == CreatePolicy.BasketBeginRatio || calcParam.CreatePolicy == CreatePolicy.BasketSingleBeginRatio))
			{
				Alert("融券卖出不支持期初可用比例计算");
			}
			BasketVerifyChangeConfig();
			Model.CalcQty(calcParam, ref list);
			this.GridViewAggregateCaclEvent(2);
		}

		public ICommand ImportCommand
		{
			get
			{
				if (_ImportCommand == null)
				{
					_ImportCommand = new DelegateCommand<string>(DoImport);
				}
				return _ImportCommand;
			}
		}

		public ICommand CreatTempletCommand
		{
			get
			{
				if (_CreatTempletCommand == null)
				{
					_CreatTempletCommand = new DelegateCommand(DoCreatTemplet);
				}
				return _CreatTempletCommand;
			}
		}

		/// <summary>
		/// templetFlag is 1 when no accounts are chosen, so CreateExcelTemplet can produce a
		/// different layout. The dialog starts in the saved "outport_path" folder when that folder
		/// still exists. CreateExcelTemplet returns either a path or one of ExcelHelper's
		/// FailedResult or CancelResult markers. On success the folder is saved back as the next
		/// starting point. Cancel shows nothing.
		/// </summary>
		private void DoCreatTemplet()
		{
			int templetFlag = 0;
			if (accounts == null || accounts.Count() == 0)
			{
				templetFlag = 1;
			}
			string path = "";
			string configStr = ConfigCenter.Instance.GetConfigStr(_configType, "outport_path");
			if (Directory.Exists(configStr))
			{
				path = configStr;
			}
			string createResult = ExcelHelper.FailedResult;
			using (ExcelHelper excelHelper = new ExcelHelper("导入模版"))
			{
				try
				{
					createResult = excelHelper.CreateExcelTemplet(path, templetFlag);
				}
				catch (Exception ex)
				{
					Alert(ex.Message);
				}
				if (createResult != ExcelHelper.FailedResult && createResult != ExcelHelper.CancelResult)
				{
					base.Dispatcher.BeginInvoke((System.Action)delegate
					{
						Alert("模版生成成功");
					});
					string directoryName = Path.GetDirectoryName(createResult);
					if (directoryName != string.Empty || directoryName != null)
					{
						SavePathtoServer(directoryName, false);
					}
				}
				else if (ExcelHelper.FailedResult == createResult)
				{
					base.Dispatcher.BeginInvoke((System.Action)delegate
					{
						Alert("模版生成失败");
					});
				}
			}
		}

		/// <summary>
		/// Writes to "import_path" or "outport_path" and persists the configuration at once, so the
		/// next dialog opens in the same folder.
		/// </summary>
		private void SavePathtoServer(string Path, bool IsImport)
		{
			if (IsImport)
			{
				ConfigCenter.Instance.SetConfigStr(_configType, "import_path", Path);
			}
			else
			{
				ConfigCenter.Instance.SetConfigStr(_configType, "outport_path", Path);
			}
			ConfigCenter.Instance.SaveConfig(_configType);
		}

		/// <summary>
		/// Verification always passes for File, since accounts are not required and there is no row
		/// check. With no argument the direction is 0, so GetCalcParam gives PositiveDir 0 and
		/// NegativeDir 0 for BUY, and 0 on both sides for other non-target directions. GetCalcParam
		/// reads BaskQtyTypeInfo.Name_type for any non-Posi list, so a basket quantity type must be
		/// selected. IsBusy is cleared by the finally block on every exit.
		/// </summary>
		private void DoImport(string dirstr)
		{
			if (!Verification(TradeBase.ListType.File))
			{
				return;
			}
			int dir = 0;
			if (!string.IsNullOrWhiteSpace(dirstr))
			{
				dir = Convert.ToInt32(dirstr);
			}
			GetCalcParam(TradeBase.ListType.File, dir);
			try
			{
				base.IsBusy = true;
				string path = "";
				// The file dialog opens in the saved import folder when it still exists, and
				// otherwise in the system default.
				string configStr = ConfigCenter.Instance.GetConfigStr(_configType, "import_path");
				if (Directory.Exists(configStr))
				{
					path = configStr;
				}
				string fileName = "";
				System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
				openFileDialog.Filter = "Excel Files (*.xls,*.xlsm,*.xlsx)|*.xls;*xlsm;*xlsx";
				openFileDialog.InitialDirectory = path;
				openFileDialog.Multiselect = false;
				if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
				{
					base.IsBusy = false;
					return;
				}
				// Existing imported rows are replaced only after the user confirms. A declined or
				// dismissed prompt keeps them.
				if (FileInfos.Count() > 0 && !base.Confirm("是否覆盖？").GetValueOrDefault())
				{
					return;
				}
				// Cleared before reading, so a failed read leaves the import list empty.
				FileInfos.Clear();
				fileName = openFileDialog.FileName;
				Path.GetExtension(fileName);
				FileName = fileName;
				LogHelper.Logger.Debug("调仓导入:" + fileName);
				using (ExcelHelper excelHelper = new ExcelHelper(fileName))
				{
					try
					{
						// The first sheet must be named "Sheet1". When reading fails, the import
						// stops after the alert.
						_dt = excelHelper.ExcelToDataTable("Sheet1", blnFirstColumn: true);
					}
					catch (Exception ex)
					{
						base.IsBusy = false;
						Alert("文件导入失败，请检查导入格式是否和模版一致");
						LogHelper.Logger.Debug("调仓指令买卖清单导入:" + ex);
						return;
					}
				}
				// The folder of the chosen file is saved as the next import folder even if the
				// model later reports errors.
				string directoryName = Path.GetDirectoryName(FileName);
				if (directoryName != string.Empty || directoryName != null)
				{
					SavePathtoServer(directoryName, true);
				}
				string errorMsg = "";
				// The model reports problems through errorMsg, which is shown asynchronously. Any
				// returned list still replaces FileInfos, so partial results are kept.
				List<CalcPositionInfo> list = Model.GenerationFileImportList(calcParam, accounts, _dt, ref errorMsg, dir);
				if (!string.IsNullOrWhiteSpace(errorMsg))
				{
					base.Dispatcher.BeginInvoke((System.Action)delegate
					{
						Alert(errorMsg);
					});
				}
				if (list != null)
				{
					FileInfos = new ObservableCollection<CalcPositionInfo>(list);
				}
			}
			finally
			{
				base.IsBusy = false;
			}
		}

		/// <summary>
		/// Accounts are required for holdings and baskets, not for files. Holdings and baskets also
		/// need at least one visible row; ticks are not checked here. The empty-list message uses
		/// "指令" or "订单" according to IsCommand.
		/// </summary>
		private bool Verification(ListType listType)
		{
			if ((accounts == null || accounts.Count == 0) && listType != TradeBase.ListType.File)
			{
				Alert("请先选择账户");
				return false;
			}
			if (listType == TradeBase.ListType.Posi)
			{
				if (PositionInfos.Intersect(FiliterPosiItems) == null || PositionInfos.Intersect(FiliterPosiItems).Count() == 0)
				{
					if (IsCommand)
					{
						Alert("可生成指令数量为0，请选择其他生成方式");
					}
					else
					{
						Alert("可生成订单数量为0，请选择其他生成方式");
					}
					return false;
				}
			}
			else if (listType == TradeBase.ListType.Basket && (BasketComposInfos.Intersect(FiliterBasketItems) == null || BasketComposInfos.Intersect(FiliterBasketItems).Count() == 0))
			{
				if (IsCommand)
				{
					Alert("可生成指令数量为0，请选择其他生成方式");
				}
				else
				{
					Alert("可生成订单数量为0，请选择其他生成方式");
				}
				return false;
			}
			return true;
		}

		public ICommand PositionCustomColumnsCommand
		{
			get
			{
				if (positionCustomColumnsCommand == null)
				{
					positionCustomColumnsCommand = new DelegateCommand(DoPositionCustomColumn);
				}
				return positionCustomColumnsCommand;
			}
		}

		/// <summary>
		/// Opens the column-settings dialog for the holdings grid under its stored layout name.
		/// </summary>
		private void DoPositionCustomColumn()
		{
			GridParamDlgViewModel viewModel = new GridParamDlgViewModel(positionGridName, positionGridView);
			ShowDialog<GridParamDlgView>(viewModel);
		}

		public ICommand PositionExportDataCommand
		{
			get
			{
				if (positionExportDataCommand == null)
				{
					positionExportDataCommand = new DelegateCommand(PositionExportData);
				}
				return positionExportDataCommand;
			}
		}

		/// <summary>
		/// Exports whatever the holdings grid shows, through the shared export helper.
		/// </summary>
		private void PositionExportData()
		{
			new GridViewExportHelper().Export(positionGridView, this);
		}

		public ICommand BasketCustomColumnsCommand
		{
			get
			{
				if (basketCustomColumnsCommand == null)
				{
					basketCustomColumnsCommand = new DelegateCommand(DoBasketCustomColumn);
				}
				return basketCustomColumnsCommand;
			}
		}

		/// <summary>
		/// Column settings for the basket grid.
		/// </summary>
		private void DoBasketCustomColumn()
		{
			GridParamDlgViewModel viewModel = new GridParamDlgViewModel(basketGridName, basketGridView);
			ShowDialog<GridParamDlgView>(viewModel);
		}

		public ICommand BasketExportDataCommand
		{
			get
			{
				if (basketExportDataCommand == null)
				{
					basketExportDataCommand = new DelegateCommand(BasketExportData);
				}
				return basketExportDataCommand;
			}
		}

		/// <summary>
		/// Exports the basket grid.
		/// </summary>
		private void BasketExportData()
		{
			new GridViewExportHelper().Export(basketGridView, this);
		}

		public ICommand OutCustomColumnsCommand
		{
			get
			{
				if (outCustomColumnsCommand == null)
				{
					outCustomColumnsCommand = new DelegateCommand(DoOutCustomColumn);
				}
				return outCustomColumnsCommand;
			}
		}

		/// <summary>
		/// Column settings for the import grid.
		/// </summary>
		private void DoOutCustomColumn()
		{
			GridParamDlgViewModel viewModel = new GridParamDlgViewModel(outGridName, outGridView);
			ShowDialog<GridParamDlgView>(viewModel);
		}

		public ICommand OutExportDataCommand
		{
			get
			{
				if (outExportDataCommand == null)
				{
					outExportDataCommand = new DelegateCommand(OutExportData);
				}
				return outExportDataCommand;
			}
		}

		/// <summary>
		/// Exports the import grid.
		/// </summary>
		private void OutExportData()
		{
			new GridViewExportHelper().Export(outGridView, this);
		}

		public ICommand OKCommand
		{
			get
			{
				if (_oKCommand == null)
				{
					_oKCommand = new DelegateCommand<string>(DoOk);
				}
				return _oKCommand;
			}
		}

		/// <summary>
		/// "1" means holdings, "2" basket and "3" file. Without accounts, and for anything but a
		/// file, the prompt closes the dialog with true if the user confirms, even though nothing
		/// was generated. Unrecognised values do nothing.
		/// </summary>
		private void DoOk(string ListType)
		{
			if ((accounts == null || accounts.Count == 0) && ListType != "3")
			{
				if (base.Confirm("请先选择账户").GetValueOrDefault())
				{
					base.Close(true);
				}
				return;
			}
			switch (ListType)
			{
			case "1":
				PosiOk();
				break;
			case "2":
				BasketOk();
				break;
			case "3":
				FileOk();
				break;
			}
		}

		/// <summary>
		/// Counts visible ticked rows and those with quantity below 1e-6. Example: 10 ticked with 3
		/// zero asks "选中10条记录，7条…，3条…". With no zero rows, the second check sums CalcQty over every
		/// visible row, ticked or not, and asks again when the total is below 1e-6. A null Confirm
		/// result counts as no.
		/// </summary>
		private void PosiOk()
		{
			ListType = TradeBase.ListType.Posi;
			bool? confirmed = true;
			int count = PositionInfos.Intersect(FiliterPosiItems).Count((CalcPositionInfo p) => p.IsSelect);
			int zeroCount = PositionInfos.Intersect(FiliterPosiItems).Where((CalcPositionInfo p) => p.CalcQty < 1E-06 && p.IsSelect).Count();
			if (zeroCount > 0)
			{
				string message = $"选中{count:N0}条记录，{count - zeroCount:N0}条记录生成数量大于0，{zeroCount:N0}条记录生成数量为0，是否继续生成？";
				confirmed = base.Confirm(message);
			}
			else if (zeroCount == 0 && PositionInfos.Intersect(FiliterPosiItems).Sum((CalcPositionInfo p) => p.CalcQty) < 1E-06)
			{
				string kind = (IsCommand ? "指令" : "订单");
				confirmed = base.Confirm("生成的" + kind + "数量为0，是否继续生成");
			}
			if (confirmed.GetValueOrDefault())
			{
				base.Close(true);
			}
		}

		/// <summary>
		/// Basket version: counts every visible component row, because basket rows have no tick
		/// filter.
		/// </summary>
		private void BasketOk()
		{
			ListType = TradeBase.ListType.Basket;
			bool? confirmed = true;
			int count = BasketComposInfos.Intersect(FiliterBasketItems).Count();
			int zeroCount = BasketComposInfos.Intersect(FiliterBasketItems).Where((CalcPositionInfo p) => p.CalcQty < 1E-06).Count();
			if (zeroCount > 0)
			{
				string message = $"选中篮子共{count:N0}条记录，{count - zeroCount:N0}条记录生成数量大于0，{zeroCount:N0}条记录生成数量为0，是否继续生成？";
				confirmed = base.Confirm(message);
			}
			else if (zeroCount == 0 && BasketComposInfos.Intersect(FiliterBasketItems).Sum((CalcPositionInfo p) => p.CalcQty) < 1E-06)
			{
				string kind = (IsCommand ? "指令" : "订单");
				confirmed = base.Confirm("生成的" + kind + "数量为0，是否继续生成");
			}
			if (confirmed.GetValueOrDefault())
			{
				base.Close(true);
			}
		}

		/// <summary>
		/// File version over the visible import rows, with its own "导入" wording.
		/// </summary>
		private void FileOk()
		{
			ListType = TradeBase.ListType.File;
			bool? confirmed = true;
			int count = FileInfos.Intersect(FiliterFileItems).Count();
			int zeroCount = FileInfos.Intersect(FiliterFileItems).Where((CalcPositionInfo p) => p.CalcQty < 1E-06).Count();
			if (zeroCount > 0)
			{
				string message = $"导入{count:N0}条记录，{count - zeroCount:N0}条记录生成数量大于0，{zeroCount:N0}条记录生成数量为0，是否继续生成？";
				confirmed = base.Confirm(message);
			}
			else if (zeroCount == 0 && FileInfos.Intersect(FiliterFileItems).Sum((CalcPositionInfo p) => p.CalcQty) < 1E-06)
			{
				string kind = (IsCommand ? "指令" : "订单");
				confirmed = base.Confirm("生成的" + kind + "数量为0，是否继续生成");
			}
			if (confirmed.GetValueOrDefault())
			{
				base.Close(true);
			}
		}

		/// <summary>
		/// Applies the same row rules as the OK methods: file and basket take every visible row,
		/// holdings take only the visible ticked rows. For any other ListType it returns null.
		/// </summary>
		public List<CalcPositionInfo> GetList()
		{
			List<CalcPositionInfo> result = null;
			switch (ListType)
			{
			case TradeBase.ListType.File:
				result = FileInfos.Intersect(FiliterFileItems).ToList();
				break;
			case TradeBase.ListType.Posi:
				result = (from p in PositionInfos.Intersect(FiliterPosiItems)
					where p.IsSelect
					select p).ToList();
				break;
			case TradeBase.ListType.Basket:
				result = BasketComposInfos.Intersect(FiliterBasketItems).ToList();
				break;
			}
			return result;
		}

		/// <summary>
		/// Null until a calculation, an import or a per-row ratio edit has built the parameters.
		/// </summary>
		public SwitchParam GetCalcParam()
		{
			return calcParam;
		}

		/// <summary>
		/// Rebuilds the shared calcParam from the current UI state. calcParam.Dir is always _dir,
		/// while firstDir fills only the active side in BUY or SELL mode. For File, qtyType and
		/// allotType stay 0, and the volume, name and unit come from the basket inputs.
		/// </summary>
		protected virtual void GetCalcParam(ListType listType, int firstDir)
		{
			int qtyType = 0;
			int allotType = 0;
			if (calcParam == null)
			{
				calcParam = new SwitchParam();
			}
			ListType = listType;
			calcParam.Dir = _dir;
			calcParam.TotalAccountWeight = TotalAccountWeight;
			calcParam.AccountCount = ((accounts == null) ? 0 : accounts.Count);
			calcParam.TotalAccountNav = ((accounts == null) ? 0.0 : accounts.Sum((AccountItem p) => p.Nav));
			calcParam.IsRzRq = IsShowRZRQ;
			// Target mode needs both a buy and a sell direction. Example: RZ buy and normal sell
			// selected give PositiveDir 5 and NegativeDir 2. Without RZRQ the pair is fixed at 1
			// and 2.
			if (calcParam.Dir == TradeBase.Direction.TARGET)
			{
				if (IsShowRZRQ)
				{
					int positiveDir = (IsSelectNomalBuy ? 1 : (IsSelectRZBuy ? 5 : ((!IsSelectHQBuyEx) ? 8 : 25)));
					int negativeDir = (IsSelectNomalSell ? 2 : ((!IsSelectRQSell) ? 7 : 6));
					calcParam.PositiveDir = positiveDir;
					calcParam.NegativeDir = negativeDir;
				}
				else
				{
					calcParam.PositiveDir = 1;
					calcParam.NegativeDir = 2;
				}
			}
			else if (calcParam.Dir == TradeBase.Direction.BUY)
			{
				calcParam.PositiveDir = firstDir;
				calcParam.NegativeDir = 0;
			}
			else
			{
				calcParam.PositiveDir = 0;
				calcParam.NegativeDir = firstDir;
			}
			if (listType == TradeBase.ListType.Posi)
			{
				qtyType = ((PosiQtyTypeInfo == null) ? 0 : PosiQtyTypeInfo.Qty_type);
				allotType = ((PosiAllotTypeInfo == null) ? 0 : PosiAllotTypeInfo.Qty_type);
			}
			else if (listType == TradeBase.ListType.Basket)
			{
				calcParam.BasketInfo = BasketInfo;
				qtyType = ((BaskQtyTypeInfo == null) ? 0 : BaskQtyTypeInfo.Qty_type);
				allotType = ((BasketAllotTypeInfo == null) ? 0 : BasketAllotTypeInfo.Qty_type);
			}
			calcParam.AllotTye = allotType;
			// The quantity-type code and the list type together decide the CreatePolicy used by
			// the model and by the margin checks in the calc commands.
			calcParam.CreatePolicy = SwitchParam.GetCreatePolicy(qtyType, listType);
			calcParam.IsCommand = IsCommand;
			calcParam.Volume = ((listType == TradeBase.ListType.Posi) ? Volume_posi : Volume_basket);
			// Requires the matching quantity type to be selected: PosiQtyTypeInfo for holdings,
			// and BaskQtyTypeInfo for baskets and files.
			calcParam.QtyTypeName = ((listType == TradeBase.ListType.Posi) ? PosiQtyTypeInfo.Name_type : BaskQtyTypeInfo.Name_type);
			calcParam.QtyTypeUnit = ((listType == TradeBase.ListType.Posi) ? VolumeUnit_posi : VolumeUnit_basket);
			calcParam.BasketName = ((listType == TradeBase.ListType.Basket) ? BasketInfo?.BasketName : null);
			// The allotment name is recorded only while its selector is visible, and is otherwise
			// null.
			if (listType == TradeBase.ListType.Posi && IsShowPosiAllotType)
			{
				calcParam.AllotType = PosiAllotTypeInfo.Name_type;
			}
			else if (listType == TradeBase.ListType.Basket && IsShowBasketAllotType)
			{
				calcParam.AllotType = BasketAllotTypeInfo.Name_type;
			}
			else
			{
				calcParam.AllotType = null;
			}
			// Fresh dictionaries on every call, so totals from a previous calculation never carry
			// over.
			calcParam.DicAccountSumValue = new Dictionary<int, double>();
			calcParam.DicAccountPosiCount = new Dictionary<string, int>();
			FillToDicAccountSumValue(listType, accounts);
		}

		/// <summary>
		/// Fills the per-account totals the model uses. For holdings it groups visible rows by
		/// AssetAccoNo and sums CalcHolding_amt of the ticked rows; an account with no ticked rows
		/// is still added, with 0. For baskets it sums either market value or ratio per account. It
		/// returns early for File, for no accounts, or for no basket.
		/// </summary>
		private void FillToDicAccountSumValue(ListType listType, List<AccountItem> accounts)
		{
			if (accounts == null || accounts.Count <= 0)
			{
				return;
			}
			if (listType == TradeBase.ListType.Posi)
			{
				foreach (IGrouping<int, CalcPositionInfo> item in from p in PositionInfos.Intersect(FiliterPosiItems)
					group p by p.AssetAccoNo)
				{
					double value = item.Where((CalcPositionInfo p) => p.IsSelect).Sum((CalcPositionInfo p) => p.CalcHolding_amt);
					// Grouping makes each AssetAccoNo unique, so Add cannot meet a duplicate key.
					calcParam.DicAccountSumValue.Add(item.FirstOrDefault().AssetAccoNo, value);
				}
				foreach (CalcPositionInfo posi in PositionInfos.Intersect(FiliterPosiItems))
				{
					if (!posi.IsSelect)
					{
						continue;
					}
					// Counts ticked rows per "AssetAccoNo-Exch_group_No" key. Example: rows
					// (101,1,ticked), (101,1,ticked) and (101,2,unticked) give {"101-1": 2}.
					if (calcParam.DicAccountPosiCount.ContainsKey(posi.AssetAccoNo + "-" + posi.Exch_group_No))
					{
						calcParam.DicAccountPosiCount[posi.AssetAccoNo + "-" + posi.Exch_group_No]++;
					}
					else
					{
						calcParam.DicAccountPosiCount[posi.AssetAccoNo + "-" + posi.Exch_group_No] = 1;
					}
				}
			}
			else
			{
				if (listType != TradeBase.ListType.Basket)
				{
					return;
				}
				calcParam.BasketInfo = BasketInfo;
				if (BasketInfo == null)
				{
					return;
				}
				foreach (IGrouping<int, CalcPositionInfo> item in from p in BasketComposInfos.Intersect(FiliterBasketItems)
					group p by p.AssetAccoNo)
				{
					// A WeightType 1 basket sums FileQty × CalcLastPrice per account; for example,
					// 200 @ 10 plus 100 @ 5 gives 2500. Other baskets sum ComposRatio.
					double value = ((BasketInfo.WeightType == 1) ? item.Sum((CalcPositionInfo p) => p.FileQty * p.CalcLastPrice) : item.Sum((CalcPositionInfo p) => p.ComposRatio));
					calcParam.DicAccountSumValue.Add(item.FirstOrDefault().AssetAccoNo, value);
				}
			}
		}

		/// <summary>
		/// Keeps the select-all box in step with the rows. Unticking any row clears it, and it is
		/// set again once every visible row is ticked.
		/// </summary>
		private void PosiSelectedChanged(object sender, bool isSelect)
		{
			if (IsPosiAllSelected && !isSelect)
			{
				IsPosiAllSelected = false;
			}
			else if (!IsPosiAllSelected && isSelect)
			{
				if (PositionInfos.Intersect(FiliterPosiItems).Count() == PositionInfos.Intersect(FiliterPosiItems).Where((CalcPositionInfo p) => p.IsSelect).Count())
				{
					IsPosiAllSelected = true;
				}
			}
			if (OnPosiSelectedChanged != null)
			{
				OnPosiSelectedChanged(sender, isSelect);
			}
		}

		public bool IsPosiAllSelected
		{
			get
			{
				return isPosiAllSelected;
			}
			set
			{
				SetProperty(ref isPosiAllSelected, value, "IsPosiAllSelected");
			}
		}

		public ICommand IsPosiAllSelectedCommand
		{
			get
			{
				if (isPosiAllSelectedCommand == null)
				{
					isPosiAllSelectedCommand = new DelegateCommand(ReSetPosiSelect);
				}
				return isPosiAllSelectedCommand;
			}
		}

		/// <summary>
		/// Applies the select-all state to every loaded holding, including rows hidden by grid
		/// filters, and then re-checks asset-change configuration for the new selection.
		/// </summary>
		private void ReSetPosiSelect()
		{
			if (IsPosiAllSelected)
			{
				foreach (CalcPositionInfo positionInfo in PositionInfos)
				{
					positionInfo.IsSelect = true;
				}
			}
			else
			{
				foreach (CalcPositionInfo positionInfo in PositionInfos)
				{
					positionInfo.IsSelect = false;
				}
			}
			PosiVerifyChangeConfig();
		}

		/// <summary>
		/// Both ratio handlers recalculate only the row that raised the change, using the edited
		/// ratio as the volume.
		/// </summary>
		private void OnTargetHoldNavRatioChanged(object sender, double ratio)
		{
			if (sender is CalcPositionInfo account)
			{
				ParamCalcQty(account, ratio);
			}
		}

		private void OnTargetHoldEvaluNavRatioChanged(object sender, double ratio)
		{
			if (sender is CalcPositionInfo account)
			{
				ParamCalcQty(account, ratio);
			}
		}

		/// <summary>
		/// Rebuilds calcParam for holdings, which also sets ListType to Posi, and then replaces
		/// Volume with the row's value. The next GetCalcParam call restores Volume from the input.
		/// </summary>
		private void ParamCalcQty(CalcPositionInfo account, double volume)
		{
			GetCalcParam(TradeBase.ListType.Posi, _dir);
			calcParam.Volume = volume;
			Model.CalcAccountQty(calcParam, account);
		}

		public bool IsShowPosiAllotType
		{
			get
			{
				return _isShowPosiAllotType;
			}
			set
			{
				SetProperty(ref _isShowPosiAllotType, value, "IsShowPosiAllotType");
			}
		}

		public ObservableCollection<OrderQtyTypeInfo> PosiAllotTypeInfos
		{
			get
			{
				return _posiAllotTypeInfos;
			}
			set
			{
				SetProperty(ref _posiAllotTypeInfos, value, "PosiAllotTypeInfos");
			}
		}

		public OrderQtyTypeInfo PosiAllotTypeInfo
		{
			get
			{
				return _posiAllotTypeInfo;
			}
			set
			{
				SetProperty(ref _posiAllotTypeInfo, value, "PosiAllotTypeInfo");
			}
		}

		public ObservableCollection<OrderQtyTypeInfo> PosiQtyTypeInfos
		{
			get
			{
				return _posiQtyTypeInfos;
			}
			set
			{
				SetProperty(ref _posiQtyTypeInfos, value, "PosiQtyTypeInfos");
			}
		}

		/// <summary>
		/// Changing the holdings quantity type rebuilds the allotment list and resets the volume
		/// input through OnPosiQtyTypeChanged.
		/// </summary>
		public OrderQtyTypeInfo PosiQtyTypeInfo
		{
			get
			{
				return _posiQtyTypeInfo;
			}
			set
			{
				bool ischanged = SetProperty(ref _posiQtyTypeInfo, value, "PosiQtyTypeInfo");
				OnPosiQtyTypeChanged(ischanged, value);
			}
		}

		/// <summary>
		/// Holdings variant of BasketVerifyChangeConfig. It uses only visible ticked rows and acts
		/// only for type 27.
		/// </summary>
		public void PosiVerifyChangeConfig()
		{
			List<CalcPositionInfo> list = (from p in PositionInfos.Intersect(FiliterPosiItems)
				where p.IsSelect
				select p).ToList();
			if (PosiQtyTypeInfo == null || PosiQtyTypeInfo.Qty_type != 27 || list == null)
			{
				return;
			}
			List<int> pdNos = new List<int>();
			foreach (CalcPositionInfo item in list)
			{
				AccountData accountData = DC.AccountDC.Ins.FastFindFirst(new AccountKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No));
				if (accountData != null && accountData.Product != null)
				{
					pdNos.Add(accountData.Product.No);
				}
			}
			base.Dispatcher.BeginInvoke((System.Action)delegate
			{
				DC.ProductAssetChangeDC.Ins.VerifyChangeConfig(pdNos);
			});
		}

		/// <summary>
		/// Ignores unchanged or null selections. The allotment list is rebuilt first, so its
		/// contents match the new type before the visibility flag changes. The selector shows for
		/// 20, 21 and 11.
		/// </summary>
		private void OnPosiQtyTypeChanged(bool ischanged, OrderQtyTypeInfo value)
		{
			if (!ischanged || value == null)
			{
				return;
			}
			PosiAllotTypesInit();
			if (value.Qty_type == 20 || value.Qty_type == 21 || value.Qty_type == 11)
			{
				IsShowPosiAllotType = true;
			}
			else
			{
				IsShowPosiAllotType = false;
			}
			// Every code that PosiQtyTypesInit offers falls into one of these groups.
			switch (value.Qty_type)
			{
			// Amount types: unit 万元, step 1, two decimals.
			case 2:
			case 20:
				Volume_posi = 0.0;
				VolumeUnit_posi = "万元";
				VolumeStepValue_posi = 1.0;
				VolumeDecimal_posi = 2;
				VolumeMaxnum_posi = 99999999999L;
				break;
			// Percentage types: step 0.01, two decimals, maximum 100. The exception is 4 (持仓比例),
			// whose maximum is 99999999999, so a holding ratio above 100% can be entered.
			case 3:
			case 4:
			case 6:
			case 9:
			case 10:
			case 11:
			case 18:
			case 25:
			case 26:
			case 27:
			case 1003:
			case 1009:
			case 1010:
			case 1011:
			case 1018:
			case 1025:
				Volume_posi = 0.0;
				VolumeUnit_posi = "%";
				VolumeStepValue_posi = 0.01;
				VolumeDecimal_posi = 2;
				if (value.Qty_type == 4)
				{
					VolumeMaxnum_posi = 99999999999L;
				}
				else
				{
					VolumeMaxnum_posi = 100L;
				}
				break;
			// Absolute share count: unit 股, step 100, whole numbers only.
			case 21:
				Volume_posi = 0.0;
				VolumeUnit_posi = "股";
				VolumeStepValue_posi = 100.0;
				VolumeDecimal_posi = 0;
				VolumeMaxnum_posi = 99999999999L;
				break;
			}
			PosiVerifyChangeConfig();
		}

		public double Volume_posi
		{
			get
			{
				return volume_posi;
			}
			set
			{
				SetProperty(ref volume_posi, value, "Volume_posi");
			}
		}

		public string VolumeUnit_posi
		{
			get
			{
				return volumeUnit_posi;
			}
			set
			{
				SetProperty(ref volumeUnit_posi, value, "VolumeUnit_posi");
			}
		}

		public double VolumeStepValue_posi
		{
			get
			{
				return volumeStepValue_posi;
			}
			set
			{
				SetProperty(ref volumeStepValue_posi, value, "VolumeStepValue_posi");
			}
		}

		public int VolumeDecimal_posi
		{
			get
			{
				return volumeDecimal_posi;
			}
			set
			{
				SetProperty(ref volumeDecimal_posi, value, "VolumeDecimal_posi");
			}
		}

		/// <summary>
		/// A null maximum is coerced to 0, as for the basket input.
		/// </summary>
		public double? VolumeMaxnum_posi
		{
			get
			{
				return volumeMaxnum_posi;
			}
			set
			{
				if (!value.HasValue)
				{
					value = 0.0;
				}
				SetProperty(ref volumeMaxnum_posi, value, "VolumeMaxnum_posi");
			}
		}

		/// <summary>
		/// Updating WightType always updates UnWightType to its negation, so the two bound flags
		/// never agree.
		/// </summary>
		public bool WightType
		{
			get
			{
				return wightType;
			}
			set
			{
				SetProperty(ref wightType, value, "WightType");
				UnWightType = !WightType;
			}
		}

		public bool UnWightType
		{
			get
			{
				return unwightType;
			}
			set
			{
				SetProperty(ref unwightType, value, "UnWightType");
			}
		}
	}
}
