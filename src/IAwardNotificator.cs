/*
 * Service contract through which game code shows award notifications.
 */
namespace Game
{
    public interface IAwardNotificator
    {
        void ShowAward(Award award);
    }

    public interface IAwardNotificatorService
    {
        IAwardNotificator AwardNotification { get; }
    }
}
