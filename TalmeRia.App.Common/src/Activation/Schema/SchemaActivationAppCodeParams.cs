/*
 * Immutable holder of a code and a corporate id for the activator; a null code is accepted here
 * and reaches Activate as it is.
 */
namespace TalmeRia.App.Common.Activation.Schema
{
    public class SchemaActivationAppCodeParams : ISchemaActivationAppCodeParams
    {
        public SchemaActivationAppCodeParams(AppCode appCode, int corporateId)
        {
            AppCode = appCode;
            CorporateId = corporateId;
        }

        public AppCode AppCode { get; }
        public int CorporateId { get; }
    }
}
