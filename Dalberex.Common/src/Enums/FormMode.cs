/*
 * Form editing mode, numbered by declaration order: New 0, Edit 1, BulkEdit 2.
 */
namespace Dalberex.Common.Enums
{
    public enum FormMode
    {
        New,
        Edit,
        BulkEdit,
    }
}
