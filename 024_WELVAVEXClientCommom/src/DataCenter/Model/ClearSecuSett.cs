/*
 * Each method maps a reply message's rows to a list of one model type through
 * MessageMapping.Parse, so a caller gets the rows of a clearing reply as typed objects.
 */
namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// Reply parsers of the clearing queries (clsecuL): the rows of a reply as models.
    /// </summary>
    public partial class ClearSecuSett
    {
        /// <summary>
        /// The model type argument alone decides how Parse reads the rows of aMessage.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FuncclsecuL_3_204Model> GetFuncclsecuL_3_204Models(global::WELVAVEX.Client.DataCenter.Model.ReqFuncclsecuL_3_204DTO req, global::LDsdkDefineEx.LDFastMessageAdapter aMessage)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.Model.FuncclsecuL_3_204Model>(aMessage);
        }
        /// <summary>
        /// Takes its request as object, so any request type can be passed; the result depends on
        /// aMessage.
        /// </summary>
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.FuncclsecuL_3_4Model> GetFuncclsecuL_3_4Models(object req, global::LDsdkDefineEx.LDFastMessageAdapter aMessage)
        {
            return global::WELVAVEX.Client.Connection.MessageMapping.Parse<global::WELVAVEX.Client.DataCenter.Model.FuncclsecuL_3_4Model>(aMessage);
        }
    }
}
