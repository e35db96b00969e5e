using System;

namespace WELVAVEX.Client.PanKou
{
    /// <summary>
    /// The order screens' quote panel: a clicked level's volume comes with its price.
    /// </summary>
    public class PanKouStockHang : PanKouPanel
    {
        /// <summary>
        /// The clicked level: its side (true for a buy level), volume, volume summed from the
        /// best level down to it, and price.
        /// </summary>
        public event Action<bool, int, int, double> VolumeSelected;

        protected override void OnVolumeClicked(bool isBuy, int volume, int sumVolume, double price)
        {
            this.VolumeSelected?.Invoke(isBuy, volume, sumVolume, price);
        }
    }

    /// <summary>
    /// The quote panel of the Hong Kong connect screens.
    /// </summary>
    public class PanKouStockHangHK : PanKouStockHang
    {
    }

    /// <summary>
    /// The quote panel of the futures screens.
    /// </summary>
    public class PanKouStockHangFutu : PanKouStockHang
    {
    }

    /// <summary>
    /// The command screens' quote panel: a clicked level's volume comes without its price.
    /// </summary>
    public class CommandPanKouHang : PanKouPanel
    {
        /// <summary>
        /// The clicked level: its side (true for a buy level), volume, and volume summed from the
        /// best level down to it.
        /// </summary>
        public event Action<bool, int, int> VolumeSelected;

        protected override void OnVolumeClicked(bool isBuy, int volume, int sumVolume, double price)
        {
            this.VolumeSelected?.Invoke(isBuy, volume, sumVolume);
        }
    }

    /// <summary>
    /// The futures command screens' quote panel.
    /// </summary>
    public class CommandPanKouHangFutu : CommandPanKouHang
    {
    }
}
