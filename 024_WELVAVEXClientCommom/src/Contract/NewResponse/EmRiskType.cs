/*
 * Values follow declaration order: Algorithm 0, Command 1, Strategy 2.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public enum EmRiskType
    {
        Algorithm,
        Command,
        Strategy,
    }
}
