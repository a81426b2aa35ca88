/*
 * Size units ordered largest first, so EB is 0 and B is 6.
 */
using System;

namespace SollaTro.Core.Helper.Enum;

public enum UnitTypeEnum
{
    EB,
    PB,
    TB,
    GB,
    MB,
    KB,
    B,
}
