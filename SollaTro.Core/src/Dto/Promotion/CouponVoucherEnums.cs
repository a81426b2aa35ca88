/*
 * Enums for coupon and voucher status, type and usage, and for reference types.
 */
using System;

namespace SollaTro.Core.Dto.Promotion;

public enum CouponVoucherStatus
{
    Available,
    Used,
    Expired,
    Locked
}

public enum CouponVoucherType
{
    Coupon = 1,
    Voucher = 2
}

public enum CouponVoucherUsage
{
    Single,
    Unlimited
}

public enum ReferenceTypeEnum
{
    /// <summary>
    /// Survey below aliases this value, so both names map to 1.
    /// </summary>
    SurveyReward = 1,
    Others = 2,
    /// <summary>The survey dialog's spelling of SurveyReward.</summary>
    Survey = SurveyReward
}
