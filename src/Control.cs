/*
 * Lists the controller inputs. eMax equals 14, the count of the entries before it.
 */
namespace StickRun
{
    public enum Control
    {
        eUp = 0,
        eDown,
        eRight,
        eLeft,
        eStart,
        eBack,
        eActionA,
        eActionB,
        eActionX,
        eActionY,
        eRB,
        eLB,
        eLS,
        eRS,
        eMax
    }


}
