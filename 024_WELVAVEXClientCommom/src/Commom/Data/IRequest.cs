using System;

namespace WELVAVEX.Client.Commom.Data
{
    /// <summary>
    /// A request (a ReqBaseDTO) whose reply CommServiceHelper hands back as T.
    /// </summary>
    public interface IRequest<T>
    {
    }
}
