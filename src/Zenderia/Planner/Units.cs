/*
 * Unit starts at 1, so a default 0 matches no named unit.
 */
namespace Zenderia.Planner
{
    public enum Unit
    {
        InchFeet = 1,
        MM = 2,
        CM = 3
    }

    public enum UnitFormatType
    {
        No = 0,
        Long = 1,
        Short = 2
    }
}
