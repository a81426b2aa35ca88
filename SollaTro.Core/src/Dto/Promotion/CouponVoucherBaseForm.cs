
/*
 * Adds nothing to BaseDtoWithAttributeValidate; both showcase forms derive from it.
 */
namespace SollaTro.Core.Dto.Promotion
{
    public class CouponVoucherBaseForm : BaseDtoWithAttributeValidate
    {
        public CouponVoucherBaseForm()
        {

        }
    }
}
