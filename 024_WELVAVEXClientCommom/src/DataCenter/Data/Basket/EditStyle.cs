
namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    /// <summary>
    /// What has become of a basket constituent row in the constituent screen since it was loaded:
    /// unchanged, added, changed or deleted (saving sends the rows that are not idle). No code
    /// states numbers for them: they are only told apart.
    /// </summary>
    public partial class EditStyle
    {
        public static int idle { get; set; } = 0;
        public static int add { get; set; } = 1;
        public static int update { get; set; } = 2;
        public static int delete { get; set; } = 3;
    }
}
