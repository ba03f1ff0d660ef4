/*
 * Result of trying an action: performed, not possible, or not relevant. Values are numbered from
 * 1.
 */
namespace Decked.Lib.Enums
{
    public enum Actions
    {
        WasPerformed = 1,
        CannotBePerformed = 2,
        NotApplicable = 3,
    }
    
}
