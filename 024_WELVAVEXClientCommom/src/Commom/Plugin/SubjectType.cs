/*
 * Declares the subject types; Etrade, the only member, is numbered 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Plugin
{
    public enum SubjectType
    {
        Etrade,
    }
}
