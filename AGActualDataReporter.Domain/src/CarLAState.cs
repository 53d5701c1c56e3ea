/*
 * Defines status codes: OK, Warn and Fail are 1 to 3, and NoData is 100.
 */
namespace AGActualDataReporter.Domain
{
    public enum CarLAState
    {
        NoData = 100,
        OK = 1,
        Warn = 2,
        Fail = 3
    }
}
