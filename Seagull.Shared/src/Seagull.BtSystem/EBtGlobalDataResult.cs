// Result of a global data operation. The SpGDF* procedures return these values in @success:
// a positive value is success, 0 means nothing was done (no such field, or held by another lock), negatives are errors.
namespace Seagull.BtSystem
{
    public enum EBtGlobalDataResult
    {
        DatabaseError = -6,
        UnknownError = -5,
        FieldExists = -4,
        FieldDoesNotExist = -3,
        ConnectionError = -2,
        ParameterError = -1,
        NoOp = 0,
        Success = 1
    }
}
