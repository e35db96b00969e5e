using System;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// The operator context that every request carries to the trading server: who sends it, for
    /// which function and from which menu. The operator keeps one after signing in; each request
    /// takes a copy of it (ReqBaseDTO) with its own function code. Its settable members go into
    /// the request body by the tag rule of Connection.MessageMapping.
    /// </summary>
    public class CommonDTO
    {
        public int operator_no { get; set; }

        public int opor_co_no { get; set; }

        /// <summary>
        /// The password as the server checks it.
        /// </summary>
        public string opor_pwd { get; set; }

        /// <summary>
        /// The function id of the request, e.g. "tdsecuL.4.138".
        /// </summary>
        public string func_code { get; set; }

        public int menu_no { get; set; }

        public int opor_no
        {
            get { return operator_no; }
        }

        public int operator_company_no
        {
            get { return opor_co_no; }
        }

        public string function_code
        {
            get { return func_code; }
        }

        public CommonDTO Copy()
        {
            return (CommonDTO)MemberwiseClone();
        }
    }
}
