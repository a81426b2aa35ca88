/*
 * Sort expressions for extra-service records, all on alias A; UPDATED_AT maps to LAST_MODIFIED_AT.
 */
namespace SollaTro.Core.Constants.ExtraService
{
    public class ExtraServiceOrderByParam
    {
        public const string CREATED_AT = "A.CREATED_AT";
        public const string UPDATED_AT = "A.LAST_MODIFIED_AT";
        public const string ID = "A.ID";
        public const string STATUS = "A.STATUS";
    }
}
