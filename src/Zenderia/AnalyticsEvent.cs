/*
 * The set of analytics event kinds: opening the demo plan, the register link, and the AR display
 * choices.
 */
namespace Zenderia {
    public enum AnalyticsEvent {
        OpenDemoPlan,
        RegisterLink,
        ARShowAll,
        ARShowActiveOnly,
        ARReset
    }
}
