/*
 * Maps an update phase to the subscriber that receives that phase's events.
 */
namespace GameUpdateService.Updaters.Lineage1
{
    internal interface IL1SubscribeProvider
    {
        IL1Subscriber GetSubscriber(L1UpdatePhase phase);
    }
}
