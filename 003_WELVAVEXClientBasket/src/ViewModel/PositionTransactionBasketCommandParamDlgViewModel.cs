/*
 * Backs a dialog of command parameters stored in the CommandSetting configuration: the constructor
 * reads six values into base properties, and OKCommand writes them back, saves them, and closes
 * with true. after_confirm and after_clear are stored inverted relative to their properties.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;

namespace WELVAVEX.Client.Basket.ViewModel
{
	public class PositionTransactionBasketCommandParamDlgViewModel : BasketDlgParamModel
	{
		private ICommand _oKCommand;

		public ICommand OKCommand
		{
			get
			{
				if (this._oKCommand == null)
				{
					this._oKCommand = new DelegateCommand(DoSave);
				}
				return this._oKCommand;
			}
		}

		public PositionTransactionBasketCommandParamDlgViewModel()
		{
			// Inverted: a stored 0 (the default) makes DoCommandReAff true, and any non-zero value
			// makes it false.
			int configInt = ConfigCenter.Instance.GetConfigInt(ConfigType.CommandSetting, "after_confirm", 0);
			int doCommandReAff;
			if (configInt != 0)
			{
				doCommandReAff = 0;
			}
			else
			{
				doCommandReAff = 1;
			}
			base.DoCommandReAff = (byte)doCommandReAff != 0;
			// focus_type 1 (the default) focuses OK; any other value focuses Cancel.
			base.IsFocusOK = ConfigCenter.Instance.GetConfigInt(ConfigType.CommandSetting, "focus_type", 1) == 1;
			base.IsFocusCancel = !base.IsFocusOK;
			int configInt2 = ConfigCenter.Instance.GetConfigInt(ConfigType.CommandSetting, "after_clear", 0);
			int affterClearCommandQuantity;
			if (configInt2 != 0)
			{
				affterClearCommandQuantity = 0;
			}
			else
			{
				affterClearCommandQuantity = 1;
			}
			base.AffterClearCommandQuantity = (byte)affterClearCommandQuantity != 0;
			int configInt3 = ConfigCenter.Instance.GetConfigInt(ConfigType.CommandSetting, "show_type", 0);
			// The three integer settings are mapped through base helpers and written back through
			// each result's Value.
			base.OrderAmountDisplayModeInfo = GetOrderAmountDisplayModeInfoByValue(configInt3);
			int configInt4 = ConfigCenter.Instance.GetConfigInt(ConfigType.CommandSetting, "buy_price_type", 0);
			base.DefPriceForCommandInfo = GetDefPriceForCommandInfoValue(configInt4);
			int configInt5 = ConfigCenter.Instance.GetConfigInt(ConfigType.CommandSetting, "sell_amount_type", 0);
			base.DefQuantityForCommandInfo = GetDefQuantityForCommandInfoValue(configInt5);
		}

		private void DoSave()
		{
			// Writes the inverse, so reading it back restores the same property value.
			ConfigCenter.Instance.SetConfigInt(ConfigType.CommandSetting, "after_confirm", (!base.DoCommandReAff) ? 1 : 0);
			ConfigCenter.Instance.SetConfigInt(ConfigType.CommandSetting, "focus_type", base.IsFocusOK ? 1 : 0);
			ConfigCenter.Instance.SetConfigInt(ConfigType.CommandSetting, "after_clear", (!base.AffterClearCommandQuantity) ? 1 : 0);
			ConfigCenter.Instance.SetConfigInt(ConfigType.CommandSetting, "show_type", base.OrderAmountDisplayModeInfo.Value);
			ConfigCenter.Instance.SetConfigInt(ConfigType.CommandSetting, "buy_price_type", base.DefPriceForCommandInfo.Value);
			ConfigCenter.Instance.SetConfigInt(ConfigType.CommandSetting, "sell_amount_type", base.DefQuantityForCommandInfo.Value);
			// Saving happens before Close, so the dialog only closes after the configuration has
			// been persisted.
			ConfigCenter.Instance.SaveConfig(ConfigType.CommandSetting);
			Close(true);
		}
	}
}
