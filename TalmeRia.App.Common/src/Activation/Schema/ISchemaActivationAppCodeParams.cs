/*
 * Input to SchemaAppCodeActivator.Activate: a code and the corporate whose codes it is checked
 * against.
 */
namespace TalmeRia.App.Common.Activation.Schema
{
    public interface ISchemaActivationAppCodeParams
    {
        AppCode AppCode { get; }
        int CorporateId { get; }
    }
}
