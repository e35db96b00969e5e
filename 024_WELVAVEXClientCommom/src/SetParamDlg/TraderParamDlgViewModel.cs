using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// Base of the order and command screens' settings dialogs: the screen's settings section
    /// (ConfigType) loaded as its template (SetupTemplateHelper.LoadTraderConfig: confirmations,
    /// clearing, the risk trial, quick quantities…) with the section's other keys that the screen
    /// reads itself (price mode, clearing of price and quantity, the quote price type, command
    /// copy, linked positions). OK saves them and closes the dialog with true, so that the screen
    /// reloads its settings; Cancel closes it with false and keeps nothing.
    /// </summary>
    public class TraderParamDlgViewModel : BindableBase
    {
        private bool priceModel;
        private bool isClearOrderPrice;
        private bool isFivePriceType;
        private int fivePriceType;
        private bool isClearNumParameter;
        private bool enableCommandCopy;
        private bool linkHold;

        /// <summary>
        /// The section's other keys as loaded.
        /// </summary>
        private readonly (bool PriceModel, bool IsClearOrderPrice, bool IsFivePriceType, int FivePriceType, bool IsClearNumParameter, bool EnableCommandCopy, bool LinkHold) loaded;

        public TraderParamDlgViewModel(ConfigType configType, bool priceModelDefault = true)
        {
            this.ConfigType = configType;
            this.Config = SetupTemplateHelper.LoadTraderConfig(null, configType);
            ConfigCenter config = ConfigCenter.Instance;
            this.priceModel = config.GetConfigBool(configType, "price_model", priceModelDefault);
            this.isClearOrderPrice = config.GetConfigBool(configType, "is_clear_order_price", false);
            this.isFivePriceType = config.GetConfigBool(configType, "is_five_price_type", false);
            this.fivePriceType = config.GetConfigInt(configType, "five_price_type", 0);
            this.isClearNumParameter = config.GetConfigBool(configType, "is_clear_num_parameter", false);
            this.enableCommandCopy = config.GetConfigBool(configType, "enable_command_copy", true);
            this.linkHold = config.GetConfigBool(configType, "link_hold", false);
            this.loaded = (this.priceModel, this.isClearOrderPrice, this.isFivePriceType, this.fivePriceType, this.isClearNumParameter, this.enableCommandCopy, this.linkHold);
        }

        /// <summary>
        /// The screen's settings section.
        /// </summary>
        public ConfigType ConfigType { get; private set; }

        /// <summary>
        /// The section's template: the dialog's check boxes and number boxes bind to its members.
        /// </summary>
        public SetupTemplateModel Config { get; private set; }

        /// <summary>
        /// price_model: the screen's price mode (command screens).
        /// </summary>
        public bool PriceModel
        {
            get { return this.priceModel; }
            set { this.SetProperty(ref this.priceModel, value); }
        }

        /// <summary>
        /// is_clear_order_price: a code change keeps the price typed (no quote price is taken).
        /// </summary>
        public bool IsClearOrderPrice
        {
            get { return this.isClearOrderPrice; }
            set { this.SetProperty(ref this.isClearOrderPrice, value); }
        }

        /// <summary>
        /// is_five_price_type: a code change takes the quote price of FivePriceType.
        /// </summary>
        public bool IsFivePriceType
        {
            get { return this.isFivePriceType; }
            set { this.SetProperty(ref this.isFivePriceType, value); }
        }

        public int FivePriceType
        {
            get { return this.fivePriceType; }
            set { this.SetProperty(ref this.fivePriceType, value); }
        }

        /// <summary>
        /// is_clear_num_parameter: a code change keeps the quantity typed.
        /// </summary>
        public bool IsClearNumParameter
        {
            get { return this.isClearNumParameter; }
            set { this.SetProperty(ref this.isClearNumParameter, value); }
        }

        /// <summary>
        /// enable_command_copy: a sent command is copied (command screens).
        /// </summary>
        public bool EnableCommandCopy
        {
            get { return this.enableCommandCopy; }
            set { this.SetProperty(ref this.enableCommandCopy, value); }
        }

        /// <summary>
        /// link_hold: the futures/spot and margin command screens link the position lists to
        /// the accounts chosen.
        /// </summary>
        public bool LinkHold
        {
            get { return this.linkHold; }
            set { this.SetProperty(ref this.linkHold, value); }
        }

        public DelegateCommand OKCommand
        {
            get { return new DelegateCommand(this.DoOK); }
        }

        public DelegateCommand CancelCommand
        {
            get { return new DelegateCommand(() => this.Close(false)); }
        }

        /// <summary>
        /// The answer the dialog closed with (null while open).
        /// </summary>
        public bool? DialogResult { get; private set; }

        /// <summary>
        /// Raised by Close: the view ends the dialog with this result.
        /// </summary>
        public event Action<bool> RequestClose;

        /// <summary>
        /// Saves the section and closes with true.
        /// </summary>
        public void DoOK()
        {
            this.Save();
            this.Close(true);
        }

        public void Close(bool result)
        {
            this.DialogResult = result;
            this.RequestClose?.Invoke(result);
        }

        /// <summary>
        /// The template's settings and the section's other keys into the user's settings.
        /// </summary>
        protected virtual void Save()
        {
            // Only the keys changed here are written: the screens read some of them with other
            // defaults than the dialog's.
            ConfigCenter config = ConfigCenter.Instance;
            if (this.PriceModel != this.loaded.PriceModel)
            {
                config.SetConfigBool(this.ConfigType, "price_model", this.PriceModel);
            }
            if (this.IsClearOrderPrice != this.loaded.IsClearOrderPrice)
            {
                config.SetConfigBool(this.ConfigType, "is_clear_order_price", this.IsClearOrderPrice);
            }
            if (this.IsFivePriceType != this.loaded.IsFivePriceType)
            {
                config.SetConfigBool(this.ConfigType, "is_five_price_type", this.IsFivePriceType);
            }
            if (this.FivePriceType != this.loaded.FivePriceType)
            {
                config.SetConfigInt(this.ConfigType, "five_price_type", this.FivePriceType);
            }
            if (this.IsClearNumParameter != this.loaded.IsClearNumParameter)
            {
                config.SetConfigBool(this.ConfigType, "is_clear_num_parameter", this.IsClearNumParameter);
            }
            if (this.EnableCommandCopy != this.loaded.EnableCommandCopy)
            {
                config.SetConfigBool(this.ConfigType, "enable_command_copy", this.EnableCommandCopy);
            }
            if (this.LinkHold != this.loaded.LinkHold)
            {
                config.SetConfigBool(this.ConfigType, "link_hold", this.LinkHold);
            }
            // SaveTraderConfig writes the file with the keys above.
            SetupTemplateHelper.SaveTraderConfig(this.Config, this.ConfigType);
        }
    }
}
